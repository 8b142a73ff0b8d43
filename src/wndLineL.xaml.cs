/*
 * Edit dialog for a line. It binds to a lazily created TrasyLEditVM, and the OK button runs Test.
 * Test gathers every failed check into one message box and keeps the window open if any check
 * failed. The caller reads OK after the window closes to know whether the values passed.
 */
using MarkerDatabase.Models;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for wndLineL.xaml
    /// </summary>
    public partial class wndLineL : Window
    {
        /// <summary>
        /// The view model is created on first read, so the constructor's later direct uses of pvm
        /// already see an instance.
        /// </summary>
        public ViewModels.TrasyLEditVM pVM           // knižnica param, aby som nemusel robiť singletonbin
        {
            get
            {
                if (pvm == null)
                {
                    pvm = new ViewModels.TrasyLEditVM();
                }
                return pvm;
            }
        }
        private ViewModels.TrasyLEditVM pvm = null;
        
        public wndLineL()
        {
            InitializeComponent();
            this.DataContext = pVM;
            OK = false;
            // When VsetkyPolozky is false, the second tab (index 1) opens first, and Test also
            // skips its duplicate checks.
            if (!pvm.VsetkyPolozky)
                tabControl1.SelectedIndex = 1;
        }
        public bool OK;
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (Test()) {
                OK = true;
                Close();
            }
        }
        private bool Test()
        {
            string sT = "";
            if (string.IsNullOrEmpty(pVM.aktProj?.name)) sT = sT + "\nProject name is required";
            if (string.IsNullOrEmpty(pVM.aktLL.tracename)) sT = sT + "\nLine name is required";
            if (string.IsNullOrEmpty(pVM.aktLL.description)) sT = sT + "\nLine description is required.";

            if (pVM.VsetkyPolozky)
            {
                // SingleOrDefault throws if the list already holds two lines with this name, so
                // this check assumes names are unique.
                TrasaLocal stl = App.VmTrasyL.lTrasyL.SingleOrDefault(tl => tl.tracename == pVM.aktLL.tracename);
                if (stl != null)
                {
                    sT = sT + "Line name already exists in local database.";
                }
                TrasaCloud vt = App.VmTrasyC.lTrasyC.SingleOrDefault(tc => tc.tracename == pVM.aktLL.tracename);
                if (vt != null)
                {
                    sT = sT + "Line name already exists in cloud database.";
                }
                // A Guid.Empty puid marks a project that was typed in rather than picked, so its
                // name must not match any saved project. A null aktProj gives null here, not
                // Guid.Empty, so the check is skipped.
                if (pVM.aktProj?.puid == Guid.Empty)
                {
                    int iPocet = pvm.ListProjects.Count(pp => pp.name == pVM.aktProj.name && pp.puid != Guid.Empty);
                    if (iPocet > 0)
                    {
                        sT += "Project name already exists, can't create new, please select existing.";
                    }
                }
            }
            if (string.IsNullOrEmpty(sT))
                return true;
            else
            {
                MessageBox.Show(this, sT);
                return false;
            }
        }

        private void cbLineType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void cbCableType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void cbProjects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
