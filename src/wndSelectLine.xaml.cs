/*
 * Picker for a local line. The combo box lists the tracename values of App.VmTrasyL.lTrasyL in
 * list order, so its index equals the list index. After a true DialogResult the caller reads
 * selectedLineName and selectedLineIndex; after false it reads newLine to tell New from Cancel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for wndSelectLine.xaml
    /// </summary>
    public partial class wndSelectLine : Window
    {
        public string selectedLineName { get; set; }
        public int selectedLineIndex { get; set; }
        public bool newLine { get; set; }

        public wndSelectLine()
        {
            InitializeComponent();
            for (int i = 0; i < App.VmTrasyL.lTrasyL.Count(); i++)
            {
                cbLines.Items.Add(App.VmTrasyL.lTrasyL[i].tracename);
            }
        }
        /// <summary>
        /// Matches by tuid, not by name. A null tl2 or no match leaves the selection unchanged, and
        /// if several lines share the tuid, the last one wins.
        /// </summary>
        public void SelectLine(Models.TrasaLocal2 tl2)
        {
            for (int i = 0; i < App.VmTrasyL.lTrasyL.Count(); i++)
            {
                if (tl2 != null)
                    if (tl2.tuid == App.VmTrasyL.lTrasyL[i].tuid)
                    {
                        cbLines.SelectedIndex = i;
                    }
            }
        }

        private void bSave_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the click is ignored and the window stays open.
            if (cbLines.SelectedValue == null)
                return;
            selectedLineName = cbLines.SelectedValue.ToString();
            selectedLineIndex = cbLines.SelectedIndex;
            this.DialogResult = true;
            this.Close();
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            newLine = false;
            selectedLineName = "";
            selectedLineIndex = 0;
            this.DialogResult = false;
            this.Close();
        }

        private void bNew_Click(object sender, RoutedEventArgs e)
        {
            newLine = true;
            selectedLineName = "";
            selectedLineIndex = 0;
            this.DialogResult = false;
            this.Close();
        }
    }
}
