/*
 * Shows two grids of Subor records backed by App.VmSuboryL: dgVOL for the line selected in
 * App.VmTrasyL and dgVOM for the marker selected in App.VmMarkeryL. On load, and through
 * RefreshLine or RefreshMarker while the page is registered in App.pSuboryL, the page copies the
 * selection's id and name into the view model and reloads the matching list. Add and edit open
 * wndSuborL and, on OK, copy any chosen file to App_Data\Subory\<prepoj>\<prepojid> under a name
 * that does not collide. They then insert or update the record through LocalData and reload the
 * grid. Delete removes the stored file first and then the record, and a LocalData result of 0
 * counts as failure throughout.
 */
using MarkerDatabase.Models;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for PageSuboryL.xaml
    /// </summary>
    public partial class PageSuboryL : Page
    {
        public PageSuboryL()
        {
            InitializeComponent();
            this.DataContext = App.VmSuboryL;
            // Registers the page so code holding App.pSuboryL can call RefreshLine or
            // RefreshMarker; Page_Unloaded sets it back to null.
            App.pSuboryL = this;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Each list reloads only when its source selection exists; otherwise prepojidL or
            // prepojidM keep their earlier values, and later adds use those values.
            if (App.VmTrasyL.cTrasaL != null)
            {
                App.VmSuboryL.prepojidL = App.VmTrasyL.cTrasaL.tuid;
                App.VmSuboryL.LineName = App.VmTrasyL.cTrasaL.tracename;
                App.VmSuboryL.LoadDataL();
            }
            if (App.VmMarkeryL.cMarkerL != null)
            {
                App.VmSuboryL.prepojidM = App.VmMarkeryL.cMarkerL.muid;
                App.VmSuboryL.MarkerID = App.VmMarkeryL.cMarkerL.markerid;
                App.VmSuboryL.LoadDataM();
            }
            // Both grid selections are reset on every load, after the lists have been reloaded.
            App.VmSuboryL.cSuborLL = null;
            App.VmSuboryL.cSuborLM = null;
        }

        private void dgVOL_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = dgVOL.SelectedItem as Subor;
            if (item != null)
            {
                // The path comes straight from the view model; nothing is copied before the viewer
                // opens.
                string path = App.VmSuboryL.GetFileName(item);
                wndFotka w2 = new wndFotka();
                w2.fileName = path;
                w2.Owner = App.mWindow;
                w2.ShowDialog();
            }
        }

        private void dgVOM_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = dgVOM.SelectedItem as Subor;
            if (item != null)
            {
                string path = App.VmSuboryL.GetFileName(item);
                wndFotka w2 = new wndFotka();
                w2.fileName = path;
                w2.Owner = App.mWindow;
                w2.ShowDialog();
            }
        }

        private void bClose_Click(object sender, RoutedEventArgs e)
        {
            // Leaves this page by asking the main window to go to its start page.
            App.mWindow.NavigateStart();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            App.pSuboryL = null;
        }

        /// <summary>
        /// Repeats the line part of Page_Loaded with values given by the caller; Items.Refresh
        /// makes the grid re-read its items after LoadDataL.
        /// </summary>
        public void RefreshLine(Guid tuid, string lineName)
        {
            App.VmSuboryL.prepojidL = tuid;
            App.VmSuboryL.LineName = lineName;
            App.VmSuboryL.LoadDataL();
            dgVOL.Items.Refresh();
        }

        public void RefreshMarker(Guid muid, string markerId)
        {
            App.VmSuboryL.prepojidM = muid;
            App.VmSuboryL.MarkerID = markerId;
            App.VmSuboryL.LoadDataM();
            dgVOM.Items.Refresh();
        }

        private void bAddSuborL_Click(object sender, RoutedEventArgs e)
        {
            // Without a selected line, adding does nothing; the new record is tied to prepojidL as
            // set by Page_Loaded or RefreshLine.
            if (App.VmTrasyL.cTrasaL == null) return;
            wndSuborL w2 = new wndSuborL();
            w2.pVM.aktSub = new Subor();
            // "LINE" becomes a folder segment under App_Data\Subory, so the delete handler can
            // rebuild the same path later.
            w2.pVM.aktSub.prepoj = "LINE";
            w2.pVM.aktSub.prepojid = App.VmSuboryL.prepojidL;
            w2.pridanie = true;
            w2.Owner = App.mWindow;
            w2.ShowDialog();
            
            if (w2.OK)
            {
                // The record is saved even when no file was chosen or the chosen path no longer
                // exists; fileName and zmena then keep whatever the dialog left in them.
                if(!String.IsNullOrEmpty(w2.pVM.newFile) && File.Exists(w2.pVM.newFile))
                {
                    // uloz subor do adresara aplikacie ak je Subor zadany...
                    string nSub = Path.GetFileName(w2.pVM.newFile);

                    // Example: prepoj "LINE" with a non-empty prepojid and a chosen photo.jpg
                    // gives BaseDirectory\App_Data\Subory\LINE\<prepojid>\photo.jpg; with
                    // Guid.Empty the id folder is left out.
                    string rootSub = AppDomain.CurrentDomain.BaseDirectory;
                    rootSub = Path.Combine(rootSub, "App_Data\\Subory");
                    rootSub = Path.Combine(rootSub, w2.pVM.aktSub.prepoj);
                    if (w2.pVM.aktSub.prepojid != Guid.Empty)
                    {
                       rootSub = Path.Combine(rootSub, w2.pVM.aktSub.prepojid.ToString());
                    }
                    if (!Directory.Exists(rootSub))
                    {
                        Directory.CreateDirectory(rootSub);
                    }

                    string rootNewFile = Path.Combine(rootSub, nSub);
                    // Picks photo(1).jpg, photo(2).jpg and so on if the name is taken, so the
                    // overwrite flag on the copy only matters once the counter reaches its limit.
                    rootNewFile = GetFileNameWithCounter(rootSub, rootNewFile);
                    File.Copy(w2.pVM.newFile, rootNewFile, true);
                    // Only the bare file name is stored; the folder is always rebuilt from prepoj
                    // and prepojid.
                    w2.pVM.aktSub.fileName = Path.GetFileName(rootNewFile);
                    w2.pVM.aktSub.zmena = DateTime.Now;

                }
                // A result of 0 counts as failure, and the grid is then not reloaded.
                long IDelement = LocalData.InsertSubor(w2.pVM.aktSub);
                if (IDelement == 0)
                    MessageBox.Show("fileinfo save failed.");
                else {
                    App.VmSuboryL.LoadDataL();
                    dgVOL.Items.Refresh();
                }
            }
        }

        private void bEditSuborL_Click(object sender, RoutedEventArgs e)
        {
            var item = dgVOL.SelectedItem as Subor;
            if (item != null)
            {
                wndSuborL w2 = new wndSuborL();
                // The dialog is given the selected object itself rather than a copy, because Subor
                // is a reference type, as the as cast requires.
                w2.pVM.aktSub = item;
                w2.pridanie = false;
                w2.Owner = App.mWindow;
                w2.ShowDialog();
                if (w2.OK)
                {
                    if (!String.IsNullOrEmpty(w2.pVM.newFile) && File.Exists(w2.pVM.newFile))
                    {
                        // uloz subor do adresara aplikacie ak je Subor zadany...
                        string nSub = Path.GetFileName(w2.pVM.newFile);

                        string rootSub = AppDomain.CurrentDomain.BaseDirectory;
                        rootSub = Path.Combine(rootSub, "App_Data\\Subory");
                        rootSub = Path.Combine(rootSub, w2.pVM.aktSub.prepoj);
                        if (w2.pVM.aktSub.prepojid != Guid.Empty)
                        {
                            rootSub = Path.Combine(rootSub, w2.pVM.aktSub.prepojid.ToString());
                        }
                        if (!Directory.Exists(rootSub))
                        {
                            Directory.CreateDirectory(rootSub);
                        }

                        string rootNewFile = Path.Combine(rootSub, nSub);
                        rootNewFile = GetFileNameWithCounter(rootSub, rootNewFile);
                        File.Copy(w2.pVM.newFile, rootNewFile, true);
                        w2.pVM.aktSub.fileName = Path.GetFileName(rootNewFile);
                        w2.pVM.aktSub.zmena = DateTime.Now;
                    }
                    // Same copy and naming steps as in add; the result of UpdateSubor is checked
                    // against 0 in the same way.
                    long IDelement = LocalData.UpdateSubor(w2.pVM.aktSub);
                    if (IDelement == 0)
                        MessageBox.Show("fileinfo save failed.");
                    else {
                        App.VmSuboryL.LoadDataL();
                        dgVOL.Items.Refresh();
                    }

                }

            }

        }

        private void bDeleteSuborL_Click(object sender, RoutedEventArgs e)
        {
            var item = dgVOL.SelectedItem as Subor;
            if (item != null)
            {
                // Nothing is removed unless the user answers Yes.
                if (MessageBox.Show("Delete File " + item.fileName +
                        " ?", "Delete File", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                {
                    // Rebuilds the path the add and edit handlers used from prepoj, prepojid and
                    // fileName, so it points at the stored copy.
                    string rootSub = AppDomain.CurrentDomain.BaseDirectory;
                    rootSub = Path.Combine(rootSub, "App_Data\\Subory");
                    rootSub = Path.Combine(rootSub, item.prepoj);
                    if (item.prepojid != Guid.Empty)
                    {
                        rootSub = Path.Combine(rootSub, item.prepojid.ToString());
                    }
                    string rootPath = Path.Combine(rootSub, item.fileName);
                    // A missing stored file is skipped, and the record is still deleted.
                    if (File.Exists(rootPath))
                    {
                        File.Delete(rootPath);
                    }

                    // The file is already gone by this point, so a failed record delete leaves a
                    // record with no file.
                    long IDelement = LocalData.DeleteSubor(item);
                    if (IDelement == 0)
                        MessageBox.Show("fileinfo delete failed.");
                    else {
                        App.VmSuboryL.LoadDataL();
                        dgVOL.Items.Refresh();
                    }
                }

            }
        }

        /// <summary>
        /// Same steps as bAddSuborL_Click, but tied to the selected marker through "MARKER" and
        /// prepojidM, and reloading dgVOM.
        /// </summary>
        private void bAddSuborM_Click(object sender, RoutedEventArgs e)
        {
            if (App.VmMarkeryL.cMarkerL == null) return;
            wndSuborL w2 = new wndSuborL();
            w2.pVM.aktSub = new Subor();
            w2.pVM.aktSub.prepoj = "MARKER";
            w2.pVM.aktSub.prepojid = App.VmSuboryL.prepojidM;
            w2.pridanie = true;
            w2.Owner = App.mWindow;
            w2.ShowDialog();
            if (w2.OK)
            {
                if (!String.IsNullOrEmpty(w2.pVM.newFile) && File.Exists(w2.pVM.newFile))
                {
                    // uloz subor do adresara aplikacie ak je Subor zadany...
                    string nSub = Path.GetFileName(w2.pVM.newFile);

                    string rootSub = AppDomain.CurrentDomain.BaseDirectory;
                    rootSub = Path.Combine(rootSub, "App_Data\\Subory");
                    rootSub = Path.Combine(rootSub, w2.pVM.aktSub.prepoj);
                    if (w2.pVM.aktSub.prepojid != Guid.Empty)
                    {
                        rootSub = Path.Combine(rootSub, w2.pVM.aktSub.prepojid.ToString());
                    }
                    if (!Directory.Exists(rootSub))
                    {
                        Directory.CreateDirectory(rootSub);
                    }

                    string rootNewFile = Path.Combine(rootSub, nSub);
                    rootNewFile = GetFileNameWithCounter(rootSub, rootNewFile);
                    File.Copy(w2.pVM.newFile, rootNewFile, true);
                    w2.pVM.aktSub.fileName = Path.GetFileName(rootNewFile);
                    w2.pVM.aktSub.zmena = DateTime.Now;
                }

                long IDelement = LocalData.InsertSubor(w2.pVM.aktSub);
                if (IDelement == 0)
                    MessageBox.Show("fileinfo save failed.");
                else {
                    App.VmSuboryL.LoadDataM();
                    dgVOM.Items.Refresh();
                }
            }
        }

        /// <summary>
        /// Marker counterpart of bEditSuborL_Click; the stored path uses the item's own prepoj and
        /// prepojid.
        /// </summary>
        private void bEditSuborM_Click(object sender, RoutedEventArgs e)
        {
            var item = dgVOM.SelectedItem as Subor;
            if (item != null)
            {
                wndSuborL w2 = new wndSuborL();
                w2.pVM.aktSub = item;
                w2.pridanie = false;
                w2.Owner = App.mWindow;
                w2.ShowDialog();
                if (w2.OK)
                {
                    if (!String.IsNullOrEmpty(w2.pVM.newFile) && File.Exists(w2.pVM.newFile))
                    {
                        // uloz subor do adresara aplikacie ak je Subor zadany...
                        string nSub = Path.GetFileName(w2.pVM.newFile);

                        string rootSub = AppDomain.CurrentDomain.BaseDirectory;
                        rootSub = Path.Combine(rootSub, "App_Data\\Subory");
                        rootSub = Path.Combine(rootSub, w2.pVM.aktSub.prepoj);
                        if (w2.pVM.aktSub.prepojid != Guid.Empty)
                        {
                            rootSub = Path.Combine(rootSub, w2.pVM.aktSub.prepojid.ToString());
                        }
                        if (!Directory.Exists(rootSub))
                        {
                            Directory.CreateDirectory(rootSub);
                        }

                        string rootNewFile = Path.Combine(rootSub, nSub);
                        rootNewFile = GetFileNameWithCounter(rootSub, rootNewFile);

                        File.Copy(w2.pVM.newFile, rootNewFile, true);
                        w2.pVM.aktSub.fileName = Path.GetFileName(rootNewFile);
                        w2.pVM.aktSub.zmena = DateTime.Now;

                    }
                    long IDelement = LocalData.UpdateSubor(w2.pVM.aktSub);
                    if (IDelement == 0)
                        MessageBox.Show("fileinfo save failed.");
                    else {
                        App.VmSuboryL.LoadDataM();
                        dgVOM.Items.Refresh();
                    }
                }

            }

        }

        /// <summary>
        /// Marker counterpart of bDeleteSuborL_Click, reloading dgVOM after the record is removed.
        /// </summary>
        private void bDeleteSuborM_Click(object sender, RoutedEventArgs e)
        {
            var item = dgVOM.SelectedItem as Subor;
            if (item != null)
            {
                if (MessageBox.Show("Delete File " + item.fileName +
                        " ?", "Delete File", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                {
                    string rootSub = AppDomain.CurrentDomain.BaseDirectory;
                    rootSub = Path.Combine(rootSub, "App_Data\\Subory");
                    rootSub = Path.Combine(rootSub, item.prepoj);
                    if (item.prepojid != Guid.Empty)
                    {
                        rootSub = Path.Combine(rootSub, item.prepojid.ToString());
                    }
                    string rootPath = Path.Combine(rootSub, item.fileName);
                    if (File.Exists(rootPath))
                    {
                        File.Delete(rootPath);
                    }

                    long IDelement = LocalData.DeleteSubor(item);
                    if (IDelement == 0)
                        MessageBox.Show("fileinfo delete failed.");
                    else {
                        App.VmSuboryL.LoadDataM();
                        dgVOM.Items.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first free name in folder cesta: the given name, then name(1), name(2)…,
        /// with each suffix built from the original name. With photo.jpg and photo(1).jpg present
        /// it returns photo(2).jpg. After 1000 tries it returns photo(1000).jpg even if that file
        /// exists.
        /// </summary>
        private string GetFileNameWithCounter(string cesta, string fileName)
        {
            int counter = 0;
            string newName = "";
            string fullName = fileName;
            while (File.Exists(fullName) && counter < 1000)
            {
                counter++;
                newName = System.IO.Path.GetFileNameWithoutExtension(fileName) + "(" + counter.ToString() + ")" +
                        System.IO.Path.GetExtension(fileName);
                fullName = System.IO.Path.Combine(cesta, newName);
            }
            return fullName;
        }

    }
}
