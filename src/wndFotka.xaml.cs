/*
 * Shows an image file in a window. The caller sets fileName to an absolute path before showing the
 * window. The Loaded handler then turns it into a bitmap and shows it in imgFotka.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Data.OleDb;

namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for wndFotka.xaml
    /// </summary>
    public partial class wndFotka : Window
    {
        /// <summary>
        /// This must be an absolute path or URI, because it is read only once, when the window
        /// loads.
        /// </summary>
        public string fileName { get; set; }

        public wndFotka()
        {
            InitializeComponent();
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                BitmapImage bi3 = new BitmapImage();
                                
                // UriSource must be assigned between BeginInit and EndInit for the bitmap to load
                // from it.
                bi3.BeginInit();
                // A null or relative fileName throws here; the catch below swallows it and leaves
                // the image empty.
                bi3.UriSource = new Uri(fileName, UriKind.Absolute);
                bi3.EndInit();

                imgFotka.Source = bi3;
            }
            catch (System.Exception)
            {
            }

        }



    }
}
