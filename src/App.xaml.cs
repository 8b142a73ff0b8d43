using System.Configuration;
using System.Windows;
using MarkerDatabase.ViewModels;

namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for App.xaml. Every member is static: the main window, the pages that
    /// register themselves and the view models are reached through App by the whole program.
    /// </summary>
    public partial class App : Application
    {
        #region Okno a stranky
        public static MainWindow mWindow;
        public static PageLinesL pLinesL;
        public static PageMarkersL pMarkersL;
        public static PageMapa pMapa;
        public static PageSuboryL pSuboryL;
        public static PageMarkersSML smlPage;
        #endregion

        #region Databaza a server
        /// <summary>
        /// Set by LocalData.CreateDB.
        /// </summary>
        public static string dbPath;
        /// <summary>
        /// Base address of the cloud server without a trailing slash, from the server setting in
        /// App.config.
        /// </summary>
        public static string server = ConfigurationManager.AppSettings["server"];
        #endregion

        #region ViewModels
        public static ParametreVm VmParametre = new ParametreVm();
        public static TrasyLVm VmTrasyL = new TrasyLVm();
        public static TrasyCVm VmTrasyC = new TrasyCVm();
        public static MarkeryLVm VmMarkeryL = new MarkeryLVm();
        public static MarkeryCVm VmMarkeryC = new MarkeryCVm();
        public static MarkerySML VmMarkerySML = new MarkerySML();
        public static SuboryLVm VmSuboryL = new SuboryLVm();
        public static SuboryCVm VmSuboryC = new SuboryCVm();
        #endregion

        static App()
        {
            // PDFsharp 6 finds the fonts of the printed line (Verdana) among the Windows fonts
            // only when told to.
            PdfSharp.Fonts.GlobalFontSettings.UseWindowsFontsUnderWindows = true;
        }

        /// <summary>
        /// Opens the local database, creating it only when it does not exist yet.
        /// </summary>
        public static void InitDB()
        {
            LocalData.CreateDB(false);
        }
    }
}
