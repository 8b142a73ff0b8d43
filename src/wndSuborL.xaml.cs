/*
 * Edit dialog for a file entry, bound to a lazily created SuborLEditVM. The browse button puts a
 * chosen path into newFile, and the OK button closes the window with OK true only after Test
 * passes.
 */
using MarkerDatabase.Models;
using System.Collections.Generic;
using System.Windows;

namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for wndSuborL.xaml
    /// </summary>
    public partial class wndSuborL : Window
    {
        /// <summary>
        /// Must be set before the dialog is shown; when it is true, Test also requires a file name.
        /// </summary>
        public bool pridanie = false; // pridanie noveho suboru
        public ViewModels.SuborLEditVM pVM           // knižnica param, aby som nemusel robiť singletonbin
        {
            get
            {
                if (pvm == null)
                {
                    pvm = new ViewModels.SuborLEditVM();
                }
                return pvm;
            }
        }
        private ViewModels.SuborLEditVM pvm = null;
        public wndSuborL()
        {
            InitializeComponent();
            this.DataContext = pVM;
            OK = false;
        }
        public bool OK;
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (Test())
            {
                OK = true;
                Close();
            }
        }
        private bool Test()
        {
            string sT = "";
            // Plain assignment is enough here because this is the first check; the file-name
            // message is appended after it with a leading newline.
            if (string.IsNullOrEmpty(pVM.aktSub.popis)) sT = "description is required";
            if (pridanie)
                if (string.IsNullOrEmpty(pVM.newFile))sT = sT + "\n file name is required";
            if (string.IsNullOrEmpty(sT))
                return true;
            else
            {
                MessageBox.Show(this, sT);
                return false;
            }
        }
        private void bBrowseFile_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            bool? result = openFileDialog.ShowDialog();
            // A cancelled dialog returns false or null, which leaves newFile unchanged.
            if (result.GetValueOrDefault())
            {
                pVM.newFile = openFileDialog.FileName;
            }
        }

    }
}
