/*
 * Start page that shows the running assembly's version number.
 */
using System.Windows.Controls;
using System.Reflection;
using System.Windows;

namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for PageStart.xaml
    /// </summary>
    public partial class PageStart : Page
    {
        #region Vytvorenie stranky

        public PageStart()
        {
            InitializeComponent();
            tbVerzia.Text = "version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        #endregion
    }


}
