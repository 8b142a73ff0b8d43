/*
 * Shows the markers of the current local line in the grid dgVO and lets the user add, edit,
 * delete, search, tick and export them, while keeping the map page and the local files page in
 * step. The page keeps no data of its own: the current line is App.VmTrasyL.cTrasaL, the marker
 * list and filter live in App.VmMarkeryL, and the other pages are reached through App.pMapa,
 * App.pSuboryL and App.pLinesL, each of which may be null. Every change follows the same order: a
 * modal wndMarkerL dialog edits a MarkerLocal, LocalData stores it, LoadDataLocal and Filtruj
 * rebuild the list, and only then is the grid selection restored and the map redrawn. Adding,
 * editing and deleting are allowed only when the user's email is the line's adminemail or is in
 * its editors list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using MarkerDatabase.ViewModels;
using MarkerDatabase.Models;
using System.IO;
using Microsoft.Win32;
using Xceed.Wpf.Toolkit;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.XPath;


namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for PageMarkersL.xaml
    /// </summary>
    public partial class PageMarkersL : Page
    {
        /// <summary>
        /// Registers this instance in App.pMarkersL and binds the page to the shared
        /// App.VmMarkeryL, so the grid and filter controls show that view model's state rather than
        /// a private copy.
        /// </summary>
        public PageMarkersL()
        {
            InitializeComponent();
            App.pMarkersL = this;
            this.DataContext = App.VmMarkeryL;    
        }

        /// <summary>
        /// Reloads markers only when nothing is loaded yet or the line's tracename differs from the
        /// cached nazovTrasy, so coming back to the same line keeps the list already in memory.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.VmTrasyL.cTrasaL != null)
            {
                if (!App.VmMarkeryL.IsDataLoaded || App.VmMarkeryL.nazovTrasy != App.VmTrasyL.cTrasaL.tracename)
                {
                    //ok, teraz sa zmenila trasa aj v navigacii aj v lokalnych markeroch
                    App.VmMarkeryL.nazovTrasy = App.VmTrasyL.cTrasaL.tracename;
                    // mamTrasu is set before LoadDataLocal, and the load is keyed by the line's
                    // localid, not by its name.
                    App.VmMarkeryL.mamTrasu = true;
                    App.VmMarkeryL.LoadDataLocal(App.VmTrasyL.cTrasaL.localid);
                }
            }
            // Runs on every load, reloaded or not: the filter text is cleared and Filtruj is run
            // again, so the page always reopens with an empty filter box.
            tbFilter.Text = "";
            App.VmMarkeryL.Filtruj();
        }

        /// <summary>
        /// Double-click and the Edit button share EditMarker, so both go through the same rights
        /// check and save path.
        /// </summary>
        private void dgVO_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditMarker();
        }

        private void bAddMarker_Click(object sender, RoutedEventArgs e)
        {
            // Editing rights: the current user's email must equal adminemail or be in editors;
            // anyone else gets only the message below.
            if (App.VmTrasyL.cTrasaL.adminemail == App.VmParametre.User.email || App.VmTrasyL.cTrasaL.editors.Contains(App.VmParametre.User.email))
            {
                wndMarkerL wmc = new wndMarkerL();
                // A new MarkerLocal is filled with the current line's localid, id, tracename and
                // tuid and a fresh Guid as muid before the dialog opens, so the stored marker is
                // tied to this line whatever the user types.
                wmc.pVM.aktML = new MarkerLocal();
                wmc.pVM.aktML.localtrasaid = App.VmTrasyL.cTrasaL.localid;
                wmc.pVM.aktML.trasaid = App.VmTrasyL.cTrasaL.id;
                wmc.pVM.aktML.trasa = App.VmTrasyL.cTrasaL.tracename;
                wmc.pVM.aktML.tuid = App.VmTrasyL.cTrasaL.tuid;
                wmc.pVM.aktML.muid = Guid.NewGuid(); 
                // VsetkyPolozky is true only when adding; EditMarker sets it to false.
                wmc.pVM.VsetkyPolozky = true;
                wmc.Owner = App.mWindow;
                wmc.ShowDialog();
                // ShowDialog blocks until the window closes; the outcome is read from wmc.OK, not
                // from the dialog result.
                if (wmc.OK)
                {
                    // The timestamp is set after the user confirms and is stored in UTC.
                    wmc.pVM.aktML.lastmodify = DateTime.Now.ToUniversalTime();

                    // insert
                    long nID = LocalData.InsertMarker(wmc.pVM.aktML);
                    // InsertMarker returning 0 is treated as a failed save, and nothing is
                    // reloaded.
                    if (nID == 0)
                        System.Windows.MessageBox.Show("marker save failed.");
                    else
                    {
                        App.VmMarkeryL.LoadDataLocal(wmc.pVM.aktML.localtrasaid);
                        App.VmMarkeryL.Filtruj();
                        // After the reload the last row is selected; with 6 markers in lMarkeryL,
                        // SelectedIndex becomes 5.
                        dgVO.SelectedIndex = App.VmMarkeryL.lMarkeryL.Count() - 1;  //rokldam posledny v zozname   
                        dgVO.Focus();

                        // The map is touched only while its page exists: the line is redrawn
                        // first, then the map is centred on the new marker and its pin is
                        // recoloured.
                        if (App.pMapa != null)
                        {
                            App.pMapa.PrekresliTrasu(App.VmTrasyL.cTrasaL, App.VmTrasyL.cTrasaL.mapBackground);
                            App.pMapa.CenterMapMarker(wmc.pVM.aktML);
                            App.pMapa.PrefarbiPin(wmc.pVM.aktML, true);
                        }
                    }
                }
            } else
            {
                System.Windows.MessageBox.Show("You don't have access to edit this line.");
            }
        }

        private void bWriteSML_Click(object sender, RoutedEventArgs e)
        {
            // When bLavy2M is set, the view is swapped back before the modal SML window opens;
            // Filtruj afterwards refreshes the grid with whatever that window changed.
            if (App.mWindow.bLavy2M)
            {
                App.mWindow.SwapViewMarkers();
            }
            wndWriteSML wmw = new wndWriteSML();
            wmw.Owner = App.mWindow;
            wmw.ShowDialog();
            App.VmMarkeryL.Filtruj();
        }

        private void bReadSML_Click(object sender, RoutedEventArgs e)
        {
            App.mWindow.NavigateSML();
        }

        private void bEditMarker_Click(object sender, RoutedEventArgs e)
        {
            EditMarker();
        }

        private void EditMarker()
        {
            // The selected row and its index are captured before the dialog, because the reload
            // after saving replaces the list items and the index is the only way back to the same
            // row.
            MarkerLocal ml = dgVO.SelectedItem as MarkerLocal;
            int nIndex = dgVO.SelectedIndex;
            if (ml != null)
            {
                if (App.VmTrasyL.cTrasaL.adminemail == App.VmParametre.User.email || App.VmTrasyL.cTrasaL.editors.Contains(App.VmParametre.User.email))
                {
                    wndMarkerL wml = new wndMarkerL();
                    // The dialog works on a copy, so cancelling leaves the list object unchanged;
                    // ml keeps the pre-edit values, which the code below compares against.
                    wml.pVM.aktML = new MarkerLocal(ml);  //mam vlastnu kopiu
                    wml.pVM.VsetkyPolozky = false;
                    wml.Owner = App.mWindow;
                    wml.ShowDialog();
                    if (wml.OK)
                    {
                        wml.pVM.aktML.lastmodify = DateTime.Now.ToUniversalTime();
                        // update
                        long nID = LocalData.UpdateMarker(wml.pVM.aktML);
                        // UpdateMarker returning 0 is treated as a failed save, and the list is
                        // not reloaded.
                        if (nID == 0)
                            System.Windows.MessageBox.Show("marker save failed");
                        else
                        {
                            //navynuloval som indexi rn
                            if (wml.pVM.aktML.rn != ml.rn)
                            {
                                //ked zadali marker s indexom, ktory by skolidoval s inym markerom
                                MarkerLocal ml2 = App.VmMarkeryL.lMarkeryL.FirstOrDefault(m2 => m2.rownumber == wml.pVM.aktML.rownumber);
                                // Reached only when the edit changed rn and another list item
                                // already has the new rownumber. Example: markers with rn 1 to 5
                                // and the edited one moved to 3; on Yes, the markers that had 3, 4
                                // and 5 become 4, 5 and 6.
                                if (ml2 != null)
                                {
                                    if (System.Windows.MessageBox.Show("Marker with rownumber " + ml2.rownumber + " already exists.\nShift (+1) all rownumbers >= " + ml2.rownumber+ " ?", "Shift markers", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                    {
                                        // The list is enumerated while items are changed and saved
                                        // one by one; each shifted marker gets its own
                                        // UpdateMarker call.
                                        foreach (MarkerLocal ml3 in App.VmMarkeryL.lMarkeryL.Where(m3 => m3.rn >= ml2.rn))
                                        {
                                            // The edited marker is skipped by localid. Its list
                                            // object still holds the pre-edit values, and saving it
                                            // here would overwrite the edit just stored.
                                            if (ml3.localid != ml.localid)
                                            {
                                                ml3.rn++;
                                                LocalData.UpdateMarker(ml3);
                                            }
                                        }
                                    }
                                }
                            }
                            // The reload and Filtruj must come before the selection is restored,
                            // otherwise nIndex would point into the old list.
                            App.VmMarkeryL.LoadDataLocal(wml.pVM.aktML.localtrasaid);
                            App.VmMarkeryL.Filtruj();
                            dgVO.SelectedIndex = nIndex;    //povodny index marker
                            dgVO.Focus();
                            // The map is updated from the saved copy, so the pin and centre
                            // reflect the edited values.
                            if (App.pMapa != null)
                            {
                                App.pMapa.PrekresliTrasu(App.VmTrasyL.cTrasaL, App.VmTrasyL.cTrasaL.mapBackground);
                                App.pMapa.CenterMapMarker(wml.pVM.aktML);
                                App.pMapa.PrefarbiPin(wml.pVM.aktML, true);
                            }
                        }
                    }
                } else
                {
                    System.Windows.MessageBox.Show("You don't have access to edit this line.");
                }
            }
        }

        private void bDeleteMarker_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens without a selected row, and the rights check is the same as for
            // adding and editing.
            MarkerLocal ml = dgVO.SelectedItem as MarkerLocal;
            if (ml != null)
            {
                if (App.VmTrasyL.cTrasaL.adminemail == App.VmParametre.User.email || App.VmTrasyL.cTrasaL.editors.Contains(App.VmParametre.User.email))
                {
                    if (System.Windows.MessageBox.Show("Delete marker " + ml.markerid + " ?", "Delete marker", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                        // ZmazTrasu runs before the marker is deleted, while the line still
                        // contains it. After the reload, KresliTrasu draws the line again from the
                        // reduced list.
                        if (App.pMapa != null)
                            App.pMapa.ZmazTrasu(App.VmTrasyL.cTrasaL, App.VmTrasyL.cTrasaL.mapBackground);
                        LocalData.DeleteMarker(ml);
                        App.VmMarkeryL.LoadDataLocal(App.VmTrasyL.cTrasaL.localid);
                        App.VmMarkeryL.Filtruj();
                        dgVO.Focus();
                        if (App.pMapa != null)
                        {
                            App.pMapa.KresliTrasu(App.VmTrasyL.cTrasaL, App.VmTrasyL.cTrasaL.mapBackground);
                            // After a delete the map centres on the whole line, since the removed
                            // marker no longer exists to centre on.
                            App.pMapa.CenterMap(App.VmTrasyL.cTrasaL);
                        }
                    }
                } else
                {
                    System.Windows.MessageBox.Show("You don't have access to edit this line.");
                }
            }
        }

        private void bFindMarker_Click(object sender, RoutedEventArgs e)
        {
            // An empty search text does nothing.
            string hladaj = tbFindMarker.Text;
            if (!string.IsNullOrEmpty(hladaj))
            {
                // Case-insensitive substring match on markerid or markerdesc over lMarkeryL,
                // taking the first hit in list order; "ab" finds "X-AB-1". Repeated clicks find
                // the same first match.
                MarkerLocal ml = App.VmMarkeryL.lMarkeryL.FirstOrDefault(t => t.markerid.ToUpper().Contains(hladaj.ToUpper()) || t.markerdesc.ToUpper().Contains(hladaj.ToUpper()));
                if (ml != null)
                {
                    dgVO.SelectedItem = ml;
                    dgVO.Focus();
                    // The item is selected, focused and scrolled into view so the match is visible
                    // in a long grid.
                    dgVO.ScrollIntoView(ml);
                }
            }
        }


        private void dgVO_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The current marker in the view model follows the grid; clearing the selection sets
            // cMarkerL to null.
            MarkerLocal ml = dgVO.SelectedItem as MarkerLocal;
            if (ml != null)
            {
                App.VmMarkeryL.cMarkerL = ml;
                // Other pages are updated only when the content frame's source string equals the
                // page file name exactly. The map centres on the marker and recolours its pin; the
                // files page gets the marker's muid and markerid.
                if (App.mWindow.contentFrame.CurrentSource.ToString() == "PageMapa.xaml")    //toto je hodne ohdne velke, ale aspon to funguje :)
                {
                    if (App.pMapa != null)
                    {
                        App.pMapa.CenterMapMarker(ml);
                        App.pMapa.PrefarbiPin(ml, true);
                    }
                }
                if (App.mWindow.contentFrame.CurrentSource.ToString() == "PageSuboryL.xaml")    //toto je hodne ohdne velke, ale aspon to funguje :)
                {
                    if (App.pSuboryL != null)
                    {
                        App.pSuboryL.RefreshMarker(ml.muid, ml.markerid);
                    }
                }
            }
            else
                App.VmMarkeryL.cMarkerL = null;
        }

        /// <summary>
        /// The upload is handed to the lines page and happens only while that page exists.
        /// </summary>
        private void bUpload_Click(object sender, RoutedEventArgs e)
        {
            if (App.pLinesL != null)
                App.pLinesL.UploadLine();
        }

        /// <summary>
        /// Stores the colour in the view model and builds a header style. A transparent colour
        /// gives an empty style, so the headers fall back to the default look. farba must be a
        /// SolidColorBrush: with any other brush the as-cast yields null and reading Color throws.
        /// </summary>
        public void ZmenFarbu(Brush farba)
        {
            App.VmMarkeryL.mapBackground = farba;
            Style st2 = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));
            if ((farba as SolidColorBrush).Color != Colors.Transparent)
            {
                st2.Setters.Add(new Setter()
                {
                    Property = System.Windows.Controls.Page.BackgroundProperty,
                    Value = farba
                });
            }
            // The same style is set on columns 0 to 4, so the grid needs at least five columns.
            dgVO.Columns[0].HeaderStyle = st2;
            dgVO.Columns[1].HeaderStyle = st2;
            dgVO.Columns[2].HeaderStyle = st2;
            dgVO.Columns[3].HeaderStyle = st2;
            dgVO.Columns[4].HeaderStyle = st2;
        }

        /// <summary>
        /// The header checkbox ticks every item in the grid's ItemsSource. Items.Refresh redraws
        /// the rows so their checkboxes show the new msel values. Any exception, such as a null
        /// ItemsSource, is swallowed and the tick simply has no effect.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (MarkerLocal ml in dgVO.ItemsSource)
                {
                    ml.msel = true;
                }

                dgVO.Items.Refresh();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The counterpart of CheckBox_Checked: it clears msel on every row and refreshes the grid
        /// in the same way.
        /// </summary>
        private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (MarkerLocal ml in dgVO.ItemsSource)
                {
                    ml.msel = false;
                }

                dgVO.Items.Refresh();
            }
            catch (Exception)
            {
            }
        }

        private void CheckBox_Checked_1(object sender, RoutedEventArgs e)
        {
            // A row checkbox's DataContext is its row's MarkerLocal, so only that marker's msel
            // changes.
            CheckBox cb = sender as CheckBox;
            MarkerLocal ml = cb.DataContext as MarkerLocal;
            ml.msel = true;
        }

        private void CheckBox_Unchecked_1(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            MarkerLocal ml = cb.DataContext as MarkerLocal;
            ml.msel = false;
        }

        private void bSaveFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The format is chosen by the extension of the chosen name, compared
                // case-insensitively. A name ending in anything other than .txt, .csv or .kml
                // writes no file.
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "CSV file (*.csv)|*.csv|Text file (*.txt)|*.txt|kml file (*.kml)|*.kml";
                if (saveFileDialog.ShowDialog() == true)
                {
                    string sCesta = saveFileDialog.FileName;
                    if (!string.IsNullOrEmpty(sCesta))
                    {
                        // TXT output is comma-separated, while CSV output below uses semicolons.
                        // A text field that holds the separator is quoted.
                        if (sCesta.ToUpper().EndsWith(".TXT"))
                        {
                            // StreamWriter creates or overwrites the file. The header and each row
                            // keep the same seven fields in the same order.
                            using (StreamWriter writer = new StreamWriter(sCesta))
                            {
                                string heading = "";
                                heading += "rownumber,";
                                heading += "markerid,";
                                heading += "markerdesc,";
                                heading += "gpslong,";
                                heading += "gpslat,";
                                heading += "advancedtext,";
                                heading += "depth";
                                writer.WriteLine(heading);

                                // The export writes the items of the grid's ItemsSource in grid
                                // order, each cast to MarkerLocal.
                                foreach (var item in dgVO.ItemsSource)
                                {
                                    string row = "";
                                    MarkerLocal mr = (MarkerLocal)item;

                                    row += mr.rownumber + ",";
                                    row += Tools.ConvertS2csv(mr.markerid, ',') + ",";
                                    row += Tools.ConvertS2csv(mr.markerdesc, ',') + ",";
                                    // Coordinates go through Tools.VratGps, and any comma is
                                    // replaced by a dot, so a value that prints as 48,15 under a
                                    // comma-decimal culture is written as 48.15. The
                                    // comma-separated rows therefore keep their column count.
                                    row += Tools.VratGps(mr.gpsdlzka).ToString().Replace(",", ".") + ",";
                                    row += Tools.VratGps(mr.gpssirka).ToString().Replace(",", ".") + ",";
                                    row += Tools.ConvertS2csv(mr.advancedtext, ',') + ",";
                                    row += mr.depth.ToString().Replace(",", ".");

                                    writer.WriteLine(row);
                                }
                            }
                        }
                        if (sCesta.ToUpper().EndsWith(".CSV"))
                        {
                            // Same layout as the TXT branch, but with semicolons, and ConvertS2csv
                            // is given ';' as the separator.
                            using (StreamWriter writer = new StreamWriter(sCesta))
                            {
                                string heading = "";
                                heading += "rownumber;";
                                heading += "markerid;";
                                heading += "markerdesc;";
                                heading += "gpslong;";
                                heading += "gpslat;";
                                heading += "advancedtext;";
                                heading += "depth";
                                writer.WriteLine(heading);

                                foreach (var item in dgVO.ItemsSource)
                                {
                                    string row = "";
                                    MarkerLocal mr = (MarkerLocal)item;

                                    row += mr.rownumber + ";";
                                    row += Tools.ConvertS2csv(mr.markerid, ';') + ";";
                                    row += Tools.ConvertS2csv(mr.markerdesc, ';') + ";";
                                    row += Tools.VratGps(mr.gpsdlzka).ToString().Replace(",", ".") + ";";
                                    row += Tools.VratGps(mr.gpssirka).ToString().Replace(",", ".") + ";";
                                    row += Tools.ConvertS2csv(mr.advancedtext, ';') + ";";
                                    row += mr.depth.ToString().Replace(",", ".");

                                    writer.WriteLine(row);
                                }
                            }
                        }
                        if (sCesta.ToUpper().EndsWith(".KML"))
                        {
                            // One Placemark is built per marker, and their point coordinates are
                            // collected in grid order, one per CRLF-terminated line.
                            kml kmlDocument = new kml();
                            kmlDocument.Document = new List<Placemark>();
                            string sCoordinates = "";
                            foreach (var item in dgVO.ItemsSource)
                            {
                                MarkerLocal mr = (MarkerLocal)item;

                                Placemark pm = new Placemark(mr);
                                kmlDocument.Document.Add(pm);
                                sCoordinates += pm.Point.coordinates + "\r\n";
                            }

                            //pridam LineString
                            Placemark pmLine = new Placemark();
                            pmLine.name = "line";
                            pmLine.LineString = new lineString();
                            pmLine.LineString.extrude = "1";
                            pmLine.LineString.tessellate = "1";
                            pmLine.LineString.altitudeMode = "relativeToGround";
                            pmLine.LineString.coordinates = sCoordinates;
                            kmlDocument.Document.Add(pmLine);

                            // Serialization goes into an XmlDocument through a navigator writer.
                            // The root is named kml in the KML 2.2 namespace.
                            var xml = new XmlDocument();
                            var nav = xml.CreateNavigator();

                            using (var writer = nav.AppendChild())
                            {
                                var xs = new XmlRootAttribute();
                                xs.ElementName = "kml";
                                xs.Namespace = "http://www.opengis.net/kml/2.2";
                                var ns = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
                                var xsx = new XmlSerializer(typeof(kml), xs);

                                // and then to serialize something 
                                xsx.Serialize(writer, kmlDocument);
                            }
                            //nech uloim s headerom, ktory je potrebny pre kml
                            File.WriteAllText(sCesta, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + xml.InnerXml);
                        }
                    }
                    // Shown after any confirmed save dialog, whichever branch ran.
                    System.Windows.MessageBox.Show("File save complete.", "MarkerDatabase", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                // Any I/O or serialization error ends the export and only its message is shown. A
                // file may already be partly written by then.
                System.Windows.MessageBox.Show(ex.Message);
            }

        }

        private void bSwapView_Click(object sender, RoutedEventArgs e)
        {
            // Same swap as the one bWriteSML_Click performs when bLavy2M is set.
            App.mWindow.SwapViewMarkers();
        }

        private void bFilter_Click(object sender, RoutedEventArgs e)
        {
            // Applies the current filter on demand, whereas Page_Loaded clears the filter text
            // before filtering.
            App.VmMarkeryL.Filtruj();
        }

        private void FiltrujData()
        {
        }
    }
}
