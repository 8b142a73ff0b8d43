/*
 * Shows the window whose layout is declared in its XAML markup; the class adds no behaviour of its
 * own beyond building that layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Microsoft.Maps.MapControl.WPF;
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Data.SqlClient;
using Xceed.Wpf.Toolkit;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Path = System.IO.Path;
using File = System.IO.File;
using System.Timers;
using System.IO;


namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {

        
      






        public Window1()
        {
            // This creates the elements declared in the markup, so it must run before any named
            // element is touched.
            InitializeComponent();            
            
        }


    }
}
