using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MarkerDatabase.ViewModels;
using MarkerDatabase.Models;
using Xceed.Wpf.Toolkit;


namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for PageMarkersC.xaml
    /// </summary>
    public partial class PageMarkersC : Page
    {
        /// <summary>
        /// The DataContext is the shared App.VmMarkeryC, so loaded cloud markers outlive this page
        /// instance.
        /// </summary>
        public PageMarkersC()
        {
            InitializeComponent();
            DataContext = App.VmMarkeryC;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.VmTrasyC.cTrasaC != null)
            {
                // Cloud markers are reloaded only when nothing is loaded yet or the route's tuid
                // differs.
                if (!App.VmMarkeryC.IsDataLoaded || App.VmMarkeryC.tuid != App.VmTrasyC.cTrasaC.tuid)
                {
                    //neviem ci toto je dobre
                    App.VmMarkeryC.tuid = App.VmTrasyC.cTrasaC.tuid;
                    // LoadDataCloud takes no route argument, so the tuid and name are set on the
                    // view model before it runs.
                    App.VmMarkeryC.nazovTrasy = App.VmTrasyC.cTrasaC.tracename;
                    App.VmMarkeryC.LoadDataCloud();
                }
            }
        }

        /// <summary>
        /// Shows the cloud files of the double-clicked marker in the centre frame.
        /// </summary>
        private void dgVO_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MarkerCloud mc = dgVO.SelectedItem as MarkerCloud;
            if (mc != null)
            {
                App.VmSuboryC.prepoj = "MARKER";
                App.VmSuboryC.prepojid = mc.muid;
                App.VmSuboryC.LoadDataCloud();
                App.mWindow.contentFrame.NavigationService.Navigate(new Uri("PageSuboryC.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// In the upper frame, where the line double-click opened this page, goes back to the cloud
        /// lines.
        /// </summary>
        private void bBack2CL_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        private async void bKoppirujC2L_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bFindMarker_Click(object sender, RoutedEventArgs e)
        {
        }

        private void dgVO_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
