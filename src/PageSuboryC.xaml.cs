/*
 * Binds the page to the shared App.VmSuboryC view model and clears its cSuborC selection on every
 * load. A double-click on a dgVO row awaits SaveFile2Local for that mySubor2Info and shows the
 * returned path in a modal wndFotka owned by App.mWindow.
 */
using MarkerDatabase.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for PageSuboryC.xaml
    /// </summary>
    public partial class PageSuboryC : Page
    {
        public PageSuboryC()
        {
            InitializeComponent();
            this.DataContext = App.VmSuboryC;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            App.VmSuboryC.cSuborC = null;
        }

        private async void dgVO_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            // A double-click with no row selected, or on an item of another type, gives null here
            // and nothing opens.
            var item = dgVO.SelectedItem as mySubor2Info;
            if (item != null)
            {
                string path = await App.VmSuboryC.SaveFile2Local(item, true);
                wndFotka w2 = new wndFotka();
                w2.fileName = path;
                w2.Owner = App.mWindow;
                w2.ShowDialog();
            }

        }

    }
}
