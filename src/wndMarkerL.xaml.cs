/*
 * Edit dialog for a marker, bound to a lazily created MarkerLEditVM. The OK button closes it with
 * OK true only after Test finds rownumber and markerid filled; otherwise Test lists the missing
 * ones and the window stays open.
 */
using MarkerDatabase.Models;
using System.Windows;
using System.Windows.Controls;

namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for wndMarkerL.xaml
    /// </summary>
    public partial class wndMarkerL : Window
    {
        /// <summary>
        /// The view model is built on first access, so the constructor's DataContext assignment is
        /// what creates it.
        /// </summary>
        public ViewModels.MarkerLEditVM pVM           // knižnica param, aby som nemusel robiť singletonbin
        {
            get
            {
                if (pvm == null)
                {
                    pvm = new ViewModels.MarkerLEditVM();
                }
                return pvm;
            }
        }
        private ViewModels.MarkerLEditVM pvm = null;

        public wndMarkerL()
        {
            InitializeComponent();
            this.DataContext = pVM;
            OK = false;
            // The hemisphere and depth-unit choices are added in code, so each of these combo
            // boxes holds exactly these two items.
            cbGpsSZ.Items.Add("N");
            cbGpsSZ.Items.Add("S");
            cbGpsDZ.Items.Add("E");
            cbGpsDZ.Items.Add("W");
            cbDepth2.Items.Add("m");
            cbDepth2.Items.Add("ft");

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
            // Each missing field adds a message that starts with a newline; an empty sT means
            // every check passed.
            if (string.IsNullOrEmpty(pVM.aktML.rownumber)) sT= sT + "\nrownumber is required";
            if (string.IsNullOrEmpty(pVM.aktML.markerid)) sT= sT + "\nmarkerid is required";

            if (string.IsNullOrEmpty(sT))
                return true;
            else
            {
                MessageBox.Show(this, sT);
                return false;
            }
        }


    }
}
