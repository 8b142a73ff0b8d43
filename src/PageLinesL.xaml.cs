/*
 * Shows local projects and their lines in a tree bound to App.VmTrasyL, and lets the user add,
 * edit, delete, find, upload, print and show lines on the map. Selecting a tree item passes the
 * line to App.VmTrasyL.ZmenTrasu, recolours markers through App.pMarkersL, and then acts on
 * whichever page the main window's frame shows: it draws and centres the map, or refreshes the
 * files page. Both the item losing and the item gaining selection are written back through
 * LocalData. All shared state lives in static App fields (view models, App.pMapa, App.pSuboryL,
 * App.pMarkersL, App.mWindow), so the handlers need those fields to be set before they run.
 */
using MarkerDatabase.Models;
using MarkerDatabase.ViewModels;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Xceed.Wpf.Toolkit;
using MessageBox = System.Windows.MessageBox;

namespace MarkerDatabase
{
    public partial class PageLinesL : Page
    {
        public PageLinesL()
        {
            InitializeComponent();

            // The page binds to the shared line view model and registers itself in the static
            // App.pLinesL field. It does not keep its own copy of the data.
            DataContext = App.VmTrasyL;
            App.pLinesL = this;
            trvProjects.ItemsSource = App.VmTrasyL.lProjekty;

            // Double-click opens the line editor. Selection changes drive the map, the markers
            // page and the files page.
            trvProjects.MouseDoubleClick += treView_MouseDoubleClick;

            trvProjects.SelectedItemChanged += TrvProjects_SelectedItemChanged;
        }
        /// <summary>
        /// The frame's CurrentSource decides what follows. The start page is matched with Contains,
        /// while the map and files pages are matched by exact string equality.
        /// </summary>
        private void TrvProjects_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TrasaLocal2 l = trvProjects.SelectedItem as TrasaLocal2;
            if (l != null)
            {
                App.VmTrasyL.ZmenTrasu(l);

                App.pMarkersL.ZmenFarbu(l.mapBackground);
                if (App.mWindow.contentFrame.CurrentSource.ToString().Contains("PageStart.xaml"))
                {
                    // A line that is hidden or has a transparent colour gets a random visible
                    // colour and is marked shown before the map opens. Without this, the map would
                    // be centred on a line it does not draw.
                    if (l.mapColor == Colors.Transparent || !l.showMap)
                    {
                        l.mapColor = GetRandomColor();
                        l.showMap = true;
                    }
                    App.mWindow.NavigateMap();
                    if (App.pMapa != null) App.pMapa.CenterMap(l);
                }
                else if (App.mWindow.contentFrame.CurrentSource.ToString() == "PageMapa.xaml")
                {
                    if (l.mapColor == Colors.Transparent || !l.showMap)
                    {
                        l.mapColor = GetRandomColor();
                        l.showMap = true;
                        // The line is redrawn only when its colour was just assigned. A line that
                        // is already visible is only centred.
                        if (App.pMapa != null) App.pMapa.PrekresliTrasu(l, l.mapBackground);
                    }
                    if (App.pMapa != null) App.pMapa.CenterMap(l);
                }
                else if (App.mWindow.contentFrame.CurrentSource.ToString() == "PageSuboryL.xaml")
                {
                    if (App.pSuboryL != null)
                    {
                        // The files page is pointed at the selected line, and its marker part is
                        // reset with Guid.Empty and an empty name.
                        App.pSuboryL.RefreshLine(l.tuid, l.tracename);
                        App.pSuboryL.RefreshMarker(Guid.Empty, "");
                    }
                } 
            }
            else
            {
                Project p2 = trvProjects.SelectedItem as Project;

                // A project or an empty selection clears the current line. The files page is then
                // reset for both line and marker.
                App.VmTrasyL.ZmenTrasu(null);
                if (App.mWindow.contentFrame.CurrentSource.ToString() == "PageSuboryL.xaml")
                {
                    if (App.pSuboryL != null)
                    {
                        App.pSuboryL.RefreshLine(Guid.Empty, "");
                        App.pSuboryL.RefreshMarker(Guid.Empty, "");
                    }
                }
            }
            // The old value is saved as a project or a line, whichever it is, so whatever flags it
            // carries at this moment are stored through LocalData.
            Project oldValue = e.OldValue as Project;
            if (oldValue != null)
            {
                LocalData.UpdateProjekt(oldValue);
            }
            else
            {
                TrasaLocal2 trasa = e.OldValue as TrasaLocal2;
                if (trasa != null)
                {
                    LocalData.UpdateTrasa(trasa);
                }
            }
            Project newValue = e.NewValue as Project;
            if (newValue != null)
            {
                LocalData.UpdateProjekt(newValue);
            }
            else
            {
                TrasaLocal2 curT = e.NewValue as TrasaLocal2;
                if (curT != null)
                {
                    LocalData.UpdateTrasa(curT);

                    // The parent project is found by puid in the loaded list and expanded. Its
                    // expanded state is then saved, so the tree reopens with the line visible.
                    Project p = App.VmTrasyL.lProjekty.FirstOrDefault(p => p.puid == curT.puid);
                    p.IsExpanded = true;
                    LocalData.UpdateProjekt(p);
                }
            }
        }

        private void treView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only clicks whose source is a FrameworkElement are resolved to a tree row.
            // Double-clicking a project row finds no TrasaLocal2 and does nothing.
            if (e.OriginalSource is FrameworkElement)
            {
                TreeViewItem item = GetSelectedItem((FrameworkElement)e.OriginalSource, trvProjects);

                if (item != null)
                {
                    TrasaLocal2 line = item.DataContext as TrasaLocal2;
                    if (line != null)
                    {
                        EditLine(line);
                    }
                }
            }
        }

        /// <summary>
        /// The origin (0,0) of the clicked element is translated into tree coordinates and
        /// hit-tested there, not at the mouse position. The method then walks up the visual tree to
        /// the first TreeViewItem and returns null if there is none.
        /// </summary>
        TreeViewItem GetSelectedItem(UIElement sender, UIElement objTreeViewControl)
        {
            Point point = sender.TranslatePoint(new Point(0, 0), objTreeViewControl);
            DependencyObject dependencyObject = objTreeViewControl.InputHitTest(point) as DependencyObject;

            while (dependencyObject != null)
            {
                if (dependencyObject is TreeViewItem)
                {
                    break;
                }
                else
                {
                    dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
                }
            }

            return dependencyObject as TreeViewItem;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Data is loaded from local storage only on the first load, as tracked by
            // IsDataLoaded. Later loads just rebind.
            if (!App.VmTrasyL.IsDataLoaded)
            {
                App.VmTrasyL.LoadDataLocal();
            }
            RefreshList();
        }

        public void RefreshList()
        {
            // ItemsSource is reassigned rather than refreshed, so the tree picks up the current
            // lProjekty instance even after LoadDataLocal has replaced it.
            trvProjects.ItemsSource = App.VmTrasyL.lProjekty;
        }


        private void bShowMap_Click(object sender, RoutedEventArgs e)
        {
            TrasaLocal2 item = trvProjects.SelectedItem as TrasaLocal2;
            if (item != null)
            {
                // A hidden line is shown in Firebrick here, not a random colour. The list change
                // is then raised so that bindings on lProjekty update.
                if (item.mapColor == Colors.Transparent || !item.showMap)
                {
                    item.mapColor = Colors.Firebrick;
                    item.showMap = true;

                    App.pMarkersL.ZmenFarbu(item.mapBackground);
                    App.VmTrasyL.NotifyPropertyChanged("lProjekty");
                }
                App.mWindow.NavigateMap();
            }
        }

        /// <summary>
        /// Returns the selected project. When a line is selected instead, it returns the project
        /// that LocalData holds for the line's puid. When nothing is selected, it returns null.
        /// </summary>
        public Project VybratyProject()
        {
            Project p = trvProjects.SelectedItem as Project;
            if (p == null)
            {
                TrasaLocal2 l = trvProjects.SelectedItem as TrasaLocal2;
                if (l != null)
                {
                    p = LocalData.GetProjekt(l.puid);
                }
            }
            return p;
        }

        public TrasaLocal2 VybrataTrasa()
        {
            TrasaLocal2 l = trvProjects.SelectedItem as TrasaLocal2;

            return l;
        }

        private void bAddLine_Click(object sender, RoutedEventArgs e)
        {
            // The project preselected in the dialog is the current tree selection and may be null.
            Project prt = VybratyProject();

            string[] listLineTypes = { "Energy cables", "Telecommunication cables", "Water pipelines", "Sewage pipelines", "Gas pipelines", "Oil pipelines", "CATV", "Nonpotable water pipelines" };
            string[] listCableTypes = { "Optic microtube", "Optic HDPE", "Metallic twisted", "Metallic coaxial", "High voltage", "Low voltage" };

            wndLineL w = new wndLineL();
            w.pVM.ListLineType = new ObservableCollection<string>(listLineTypes);
            w.pVM.ListCableType = new ObservableCollection<string>(listCableTypes);

            List<Project> listProj = new List<Project>();
            // This placeholder entry, with an empty puid, lets the user ask for a new project. The
            // code further down recognises it by Guid.Empty.
            Project pAdd = new()
            {
                name = "...NEW...",
                puid = Guid.Empty,
                desc = "new project",
                admin = App.VmParametre.User.email
            };
            listProj.Add(pAdd);
            listProj.AddRange(LocalData.GetProjekty());
            // Cloud projects are added only if no entry has the same name. Matching is by name,
            // not puid, and local projects may share a name, so the first match counts.
            foreach (ProjectCloud pc in App.VmTrasyC.lProjektyC)
            {
                Project pl = listProj.FirstOrDefault(p => p.name == pc.name);
                if (pl == null)
                {
                    pl = new Project(pc);
                    listProj.Add(pl);
                }
            }
            w.pVM.ListProjects = new ObservableCollection<Project>(listProj);
            w.pVM.aktProj = prt;
            // The new line belongs to the current user in every owner and admin field and gets a
            // new tuid before the dialog opens.
            w.pVM.aktLL = new TrasaLocal();
            w.pVM.aktLL.localowner = App.VmParametre.User.email;
            w.pVM.aktLL.adminemail = App.VmParametre.User.email;
            w.pVM.aktLL.lineadmin = App.VmParametre.User.username;
            w.pVM.aktLL.tuid = Guid.NewGuid();
            // VsetkyPolozky is true here, while editing sets it to false.
            w.pVM.VsetkyPolozky = true;
            w.Owner = App.mWindow;
            w.ShowDialog();
            // Nothing is saved unless the dialog returned OK and a project is chosen.
            if (w.OK && w.pVM.aktProj != null)
            {
                // Choosing the placeholder creates a real project. It gets a new puid and takes
                // the line's name if its name is blank or still "...NEW...". For example, a line
                // named "Main Street" creates the project "Main Street". The line is tied to the
                // project only if the insert returned an id above 0.
                if (w.pVM.aktProj.puid == Guid.Empty)
                {
                    w.pVM.aktProj.puid = Guid.NewGuid();
                    if (string.IsNullOrEmpty(w.pVM.aktProj.name) || w.pVM.aktProj.name == "...NEW...") 
                            w.pVM.aktProj.name = w.pVM.aktLL.tracename;
                    long lProjID = LocalData.InsertProjekt(w.pVM.aktProj);
                    if (lProjID > 0) w.pVM.aktLL.puid = w.pVM.aktProj.puid;
                }
                else if (w.pVM.aktProj.localid == 0)
                {
                    long lProjID = LocalData.InsertProjekt(w.pVM.aktProj);
                    if (lProjID > 0) w.pVM.aktLL.puid = w.pVM.aktProj.puid;
                }
                else
                {
                    w.pVM.aktLL.puid = w.pVM.aktProj.puid;
                }

                // If a project insert returned 0 or less, puid stays Guid.Empty and the line is
                // not saved.
                if (w.pVM.aktLL.puid != Guid.Empty)
                {
                    w.pVM.aktLL.IsSelected = true;
                    w.pVM.aktLL.modifiedby= App.VmParametre.User.email;
                    w.pVM.aktLL.lastmodify = DateTime.Now.ToUniversalTime();
                    // InsertTrasa returning 0 means the save failed. Otherwise the data is
                    // reloaded, the parent project is expanded by puid, and the tree is rebound.
                    long il = LocalData.InsertTrasa(w.pVM.aktLL);
                    if (il == 0) MessageBox.Show("Line save failed.");
                    else
                    {
                        App.VmTrasyL.LoadDataLocal();

                        Project p = App.VmTrasyL.lProjekty.FirstOrDefault(p => p.puid == w.pVM.aktLL.puid);
                        p.IsExpanded = true;

                        RefreshList();
                    }
                }
            }
        }

        private void bDeleteLine_Click(object sender, RoutedEventArgs e)
        {
            TrasaLocal2 item = trvProjects.SelectedItem as TrasaLocal2;
            if (item != null)
            {
                // Only the line's localowner may delete it. This check differs from EditLine,
                // which checks adminemail and editors.
                if (item.localowner == App.VmParametre.User.email)
                {
                    if (MessageBox.Show("Delete Line " + item.tracename + " ?", "Delete Line",
                                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // Children are removed before the line. First the files of each marker go,
                        // then the markers, then the line's own files, and finally the line
                        // itself.
                        List<MarkerLocal> lml = LocalData.GetMarkery(item.localid);
                        foreach (MarkerLocal ml in lml)
                        {
                            LocalData.DeleteSubory(ml.muid);
                        }
                        LocalData.DeleteMarkers(item.localid);

                        LocalData.DeleteSubory(item.tuid);

                        LocalData.DeleteTrasa(item);
                        // After deletion the data is reloaded, the current line is cleared and the
                        // frame returns to PageStart. No page is left showing the removed line.
                        App.VmTrasyL.LoadDataLocal();
                        App.VmTrasyL.ZmenTrasu(null);
                        RefreshList();

                        App.mWindow.contentFrame.NavigationService.Navigate(new Uri("PageStart.xaml", UriKind.Relative));
                    }
                }
                else
                {
                    MessageBox.Show("You don't have access to delete this line.");
                }


            }
            else
            {
                Project project = trvProjects.SelectedItem as Project;
                if (project != null)
                {
                    // A project with lines is refused before the admin check. Its lines must be
                    // deleted one by one first.
                    if (project.trasy.Count > 0)
                    {
                        MessageBox.Show("It is not possible to delete this Project.\nPlease delete all Lines in this project first.");
                        return;
                    }

                    if (project.admin == App.VmParametre.User.email)
                    {
                        if (MessageBox.Show("Delete Project " + project.name + " ?", "Delete Project",
                                                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            LocalData.DeleteProjekt(project);
                            App.VmTrasyL.LoadDataLocal();
                            App.VmTrasyL.ZmenTrasu(null);
                            RefreshList();

                            App.mWindow.contentFrame.NavigationService.Navigate(new Uri("PageStart.xaml", UriKind.Relative));
                        }
                    }
                    else
                    {
                        MessageBox.Show("You don't have access to delete this Project.");
                    }
                }
            }
        }

        /// <summary>
        /// Accepts any TrasaLocal. The callers pass the selected TrasaLocal2.
        /// </summary>
        private void EditLine(TrasaLocal item)
        {
            if (item != null)
            {
                // Editing is allowed to the line's adminemail or to any address listed in editors.
                if (item.adminemail == App.VmParametre.User.email || item.editors.Contains(App.VmParametre.User.email))
                {
                    string[] listLineTypes = { "Energy cables", "Telecommunication cables", "Water pipelines", "Sewage pipelines", "Gas pipelines", "Oil pipelines", "CATV" , "Nonpotable water pipelines" };
                    string[] listCableTypes = { "Optic microtube", "Optic HDPE", "Metallic twisted", "Metallic coaxial", "High voltage", "Low voltage" };

                    wndLineL w = new wndLineL();
                    w.pVM.ListLineType = new ObservableCollection<string>(listLineTypes);
                    w.pVM.ListCableType = new ObservableCollection<string>(listCableTypes);

                    // The dialog works on a new TrasaLocal built from the item. The project shown
                    // is taken from the current tree selection.
                    w.pVM.aktLL = new TrasaLocal(item);

                    w.pVM.VsetkyPolozky = false;

                    Project p = VybratyProject();
                    w.pVM.aktProj = p;
                    w.Owner = App.mWindow;
                    w.ShowDialog();
                    if (w.OK)
                    {
                        w.pVM.aktLL.modifiedby = App.VmParametre.User.email;
                        w.pVM.aktLL.lastmodify = DateTime.Now.ToUniversalTime();
                        // UpdateTrasa returning 0 means failure. On success the local data is
                        // reloaded and the tree is rebound.
                        long il = LocalData.UpdateTrasa(w.pVM.aktLL);
                        if (il == 0) MessageBox.Show("Line save failed.");
                        else
                        {
                            App.VmTrasyL.LoadDataLocal();

                            RefreshList();
                        }
                    }
                }
                else
                {
                    MessageBox.Show("You don't have access to edit this line.");
                }
            }
        }

        private void bEditLine_Click(object sender, RoutedEventArgs e)
        {
            TrasaLocal2 item = trvProjects.SelectedItem as TrasaLocal2;
            if (item != null)
            {
                EditLine(item);
            }
        }

        /// <summary>
        /// The matching cloud line is looked up by tuid in the loaded cloud list. If one exists,
        /// the user sees both modification times in local time and can cancel.
        /// </summary>
        public async void UploadLine()
        {
            TrasaLocal2 item = trvProjects.SelectedItem as TrasaLocal2;
            if (item != null) 
            {
                if (MessageBox.Show("Upload Line " + item.tracename + " to cloud server ?", "Upload Line",
                                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    TrasaCloud2 tc2 = App.VmTrasyC.lTrasyC.SingleOrDefault(tc => tc.tuid == item.tuid);
                    bool dalej = true;
                    if (tc2 != null)
                    {
                        // A missing lastmodify is shown as an empty string.
                        string tcMD = tc2.lastmodify.HasValue ? tc2.lastmodify.Value.ToLocalTime().ToString() : "";
                        string tlMD = item.lastmodify.HasValue ? item.lastmodify.Value.ToLocalTime().ToString() : "";
                        if (MessageBox.Show("Line " + item.tracename + " already exist in cloud database, overwrite it's data ?\n" +
                                                        "Local line modified: " + tlMD + "\n" +
                                                        "Cloud line modified: " + tcMD + "\n", "Line exist",
                                                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                        {
                            dalej = false;
                        }
                    }
                    if (dalej)
                    {
                        // The markers sent with the line are whatever App.VmMarkeryL.lMarkeryL
                        // holds at this moment.
                        bool pom = await App.VmTrasyC.PosliTrasu(item, App.VmMarkeryL.lMarkeryL.ToList());
                        if (pom)
                        {
                            MessageBox.Show("Line " + item.tracename + " sucesfully uploaded.");
                            // After a successful upload, the cloud data is reloaded and the
                            // current cloud line is cleared.
                            App.VmTrasyC.LoadDataCloud();
                            App.VmTrasyC.cTrasaC = null;
                        }

                        //subory linie
                        List<Subor> lLIneSub = LocalData.GetSubory(item.tuid.ToString());
                        // File uploads run after the line upload whatever its result. They run one
                        // at a time in order, with each result stored in pom.
                        foreach (Subor sl in lLIneSub)
                        {
                            pom = await App.VmSuboryC.PostFileAsync(sl);
                        }

                        //subory markery
                        foreach (MarkerLocal ml in App.VmMarkeryL.lMarkeryL)
                        {
                            // Marker files are looked up by each marker's muid as a string, and
                            // line files by the line's tuid.
                            List<Subor> lMarkerSub = LocalData.GetSubory(ml.muid.ToString());
                            foreach (Subor sm in lMarkerSub)
                            {
                                pom = await App.VmSuboryC.PostFileAsync(sm);
                            }
                        }
                    }
                }
            }
        }

        private void bPrintLine_Click(object sender, RoutedEventArgs e)
        {
            TrasaLocal item = trvProjects.SelectedItem as TrasaLocal2;
            if (item != null)
            {
                // The PDF and map image are named after the line, with each character that a file
                // name cannot hold replaced by "_", and written to LocalApplicationData. Older
                // copies are deleted first, so each print starts from new files.
                string exePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // Split cuts the name at each character that cannot appear in a file name, and
                // Join puts "_" in each gap. For example, "A/B" becomes "A_B.pdf" and "A_B.png".
                string nazovSuboru = string.Join("_", item.tracename.Split(Path.GetInvalidFileNameChars()));
                string fileName = nazovSuboru + ".pdf";
                string fileMap = nazovSuboru + ".png";
                string exeFile = Path.Combine(exePath, fileName);
                string fileTemp = Path.Combine(exePath, fileMap);

                if (File.Exists(exeFile))
                    File.Delete(exeFile);

                if (File.Exists(fileTemp))
                    File.Delete(fileTemp);

                // A map image is made only while the map page is shown. The map control is
                // rendered at its actual size and 96 DPI into a PNG. On any other page, fileTemp
                // becomes empty and that empty path is passed to CreateDocument.
                if (App.mWindow.contentFrame.CurrentSource.ToString() == "PageMapa.xaml")
                {
                    RenderTargetBitmap targetBitmap = new RenderTargetBitmap((int)App.pMapa.mojaMapa.ActualWidth, (int)App.pMapa.mojaMapa.ActualHeight, 96, 96, PixelFormats.Pbgra32);
                    targetBitmap.Render(App.pMapa.mojaMapa);

                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(targetBitmap));

                    // Save  
                    using (Stream stm = File.Create(fileTemp))
                    {
                        encoder.Save(stm);
                        stm.Flush();
                        stm.Close();
                    }
                } else
                {
                    fileTemp = "";
                }
                LinePrintPDF l = new LinePrintPDF();
                // The PDF is built from the markers currently in App.VmMarkeryL and the selected
                // line, then saved to the path chosen above.
                PdfDocument Doc = l.CreateDocument(App.VmMarkeryL.lMarkeryL.ToList(), item, fileTemp);
                Doc.Save(exeFile);
                Doc.Close();

                // The saved PDF is started as a process by its path.
                Process myProcess = new()
                {
                    StartInfo =
                    {
                        FileName = exeFile
                    }
                };
                myProcess.Start();
            }
        }

        private void bFindLine_Click(object sender, RoutedEventArgs e)
        {
            string hladaj = tbFindLine.Text;
            if (!string.IsNullOrEmpty(hladaj))
            {
                // The search is case-insensitive through ToUpper on both sides and matches either
                // tracename or description. Only the first hit in lTrasyL is used. For example,
                // "north" finds "North Ring".
                TrasaLocal2 t = App.VmTrasyL.lTrasyL.FirstOrDefault(t => t.tracename.ToUpper().Contains(hladaj.ToUpper()) || t.description.ToUpper().Contains(hladaj.ToUpper()));
                if (t != null)
                {
                    App.VmTrasyL.ZmenTrasu(t);
                    // The tree selects the found line too, so the buttons that act on
                    // SelectedItem work on it.
                    Project p = App.VmTrasyL.lProjekty.FirstOrDefault(p => p.puid == t.puid);
                    if (p != null) p.IsExpanded = true;
                    // Setting IsSelected on the line makes the tree select it. This raises the
                    // selection handler above, and the buttons that read SelectedItem then act on
                    // it.
                    t.IsSelected = true;
                }
            }
        }

        private void ColorPicker1_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            // The line comes from the picker's DataContext, not from the tree selection.
            ColorPicker cp = sender as ColorPicker;
            TrasaLocal2 l = cp.DataContext as TrasaLocal2;

            // The picker's row is selected first, so SelectedItem, read into l2, becomes this line
            // and the selection handler runs for it.
            TreeViewItem tree = FindVisualParent<TreeViewItem>(sender as UIElement);
            tree.IsSelected = true;

            TrasaLocal l2 = trvProjects.SelectedItem as TrasaLocal;
            l.mapColor = e.NewValue.Value;
            // Transparent hides the line. Any other colour shows it.
            if (l.mapColor == Colors.Transparent)
                l.showMap = false;
            else
                l.showMap = true;

            App.pMarkersL.ZmenFarbu(l.mapBackground);

            if (App.mWindow.contentFrame.CurrentSource.ToString() == "PageMapa.xaml")
            {
                // The line is recoloured on the map only while the map page is shown. Otherwise
                // the new colour is applied when the map is next drawn.
                if (App.pMapa != null) App.pMapa.PrefarbiTrasu(l2, l.mapBackground);
            }
        }

        /// <summary>
        /// The walk starts with the element itself, so a T passed in is returned unchanged. It
        /// stops with null when a parent is missing or is not a UIElement.
        /// </summary>
        public static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            UIElement parent = element;
            while (parent != null)
            {
                if (parent is T correctlyTyped)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }

            return null;
        }

        private void bSubory_Click(object sender, RoutedEventArgs e)
        {
            App.mWindow.NavigateFiles();
        }

        private void Col13_Click(object sender, RoutedEventArgs e)
        {
            TrasaLocal2 item = trvProjects.SelectedItem as TrasaLocal2;
            if (item != null)
            {
                // Toggles visibility. A line being shown without a colour gets a random one, and
                // the markers page is recoloured to match.
                item.showMap = !item.showMap;
                if (item.showMap && (item.mapColor == null || item.mapColor == Colors.Transparent))
                {
                    item.mapColor = GetRandomColor();
                    App.pMarkersL.ZmenFarbu(item.mapBackground);
                }
                if (App.mWindow.contentFrame.CurrentSource.ToString() != "PageMapa.xaml")
                {
                    App.mWindow.NavigateMap();
                }
                // CurrentSource is checked again after NavigateMap. Markers are shown and the map
                // is centred only if the frame reports the map page at this point.
                if (App.mWindow.contentFrame.CurrentSource.ToString() == "PageMapa.xaml")
                {
                    if (App.pMapa != null)
                    {
                        App.pMapa.ShowMarkers();
                        App.pMapa.CenterMap(item);
                    }
                }
            }
        }

        /// <summary>
        /// Draws from System.Drawing.KnownColor and redraws any colour whose alpha and RGB are all
        /// 240 or more, or whose alpha is 0. For example, White (255,255,255,255) is rejected, so
        /// opaque near-white lines that would be hard to see on the map are avoided, and so is
        /// Transparent, which marks a hidden line.
        /// </summary>
        private Color GetRandomColor()
        {
            // A new Random is created on each call.
            Random random = new();

            // KnownColor includes system colours, such as window and control colours, as well as
            // the named web colours, so the draw covers both.
            var valueArray = (System.Drawing.KnownColor[])Enum.GetValues(typeof(System.Drawing.KnownColor));
            System.Drawing.KnownColor randomColorName = valueArray[random.Next(valueArray.Length)];
            System.Drawing.Color randomColor = System.Drawing.Color.FromKnownColor(randomColorName);
            while ((randomColor.A >= 240 && randomColor.R >= 240 && randomColor.G >= 240 && randomColor.B >= 240) || randomColor.A == 0)
            {
                randomColorName = valueArray[random.Next(valueArray.Length)];
                randomColor = System.Drawing.Color.FromKnownColor(randomColorName);
            }

            // The chosen System.Drawing colour is turned into a WPF colour with the same alpha,
            // red, green and blue values.
            return System.Windows.Media.Color.FromArgb(randomColor.A, randomColor.R, randomColor.G, randomColor.B);
        }
    }
}
