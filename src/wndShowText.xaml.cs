/*
 * Shows a text message in a window. The caller sets hlasenie before the window is shown, and the
 * Loaded handler copies it into txtSprava.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data.OleDb;

namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for wndShowText.xaml
    /// </summary>
    public partial class wndShowText : Window
    {
        public string hlasenie { get; set; }

        public wndShowText()
        {
            InitializeComponent();
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // This runs only once, at load, so later changes to hlasenie do not reach the text
                // box.
                txtSprava.Text = hlasenie;
            }
            catch (System.Exception)
            {
            }

        }



    }
}
