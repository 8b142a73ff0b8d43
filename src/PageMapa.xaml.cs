/*
 * Draws the stored routes on a WPF map and lets the user inspect, recolour, redraw and export
 * them. KresliTrasu turns one route into map children: a polyline tagged with the route's localid
 * and pushpins tagged with each marker's localid. PrefarbiPin, PrefarbiTrasu, ZmazTrasu and
 * Pin_MouseUp later find those elements again by these tags. Three flags, taken from check boxes,
 * decide which elements KresliTrasu adds and what bSaveFile_Click writes to KML. The page stores
 * itself in App.pMapa when constructed and clears that reference when unloaded.
 */
using Azure.Maps.WPF;
using MarkerDatabase.Models;
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace MarkerDatabase
{
    /// <summary>
    /// Interakční logika pro pagemapa.xaml
    /// </summary>
    public partial class PageMapa : Page
    {
        /// <summary>
        /// Read by KresliTrasu and bSaveFile_Click; set here in the constructor and again in
        /// ChangeMapMode, so a change takes effect only on the next draw or export.
        /// </summary>
        private bool showMarkers { get; set; }
        private bool showLine { get; set; }
        private bool showDesctiption { get; set; }
        /// <summary>
        /// Set by CenterMap to the route it last centred on; left unchanged when that route's first
        /// marker has a zero coordinate.
        /// </summary>
        private TrasaLocal lastCenter { get; set; }
        /// <summary>
        /// Each check box is set to the same value as its flag, so the first draw matches what the
        /// check boxes show.
        /// </summary>
        public PageMapa()
        {
            InitializeComponent();
            App.pMapa = this;
            cbMapMode.SelectedIndex = 0;
            chMarkers.IsChecked = true;
            showMarkers = true;
            chLine.IsChecked = true;
            showLine = true; 
            chDescription.IsChecked = false;
            showDesctiption = false;            
        }                
        /// <summary>
        /// The centre is reset to 0,0 first. ShowMarkers then moves it to each drawn route's first
        /// marker in turn, and CenterMap finally centres on the current route when its first marker
        /// has usable coordinates.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            mojaMapa.Center = new Microsoft.Maps.MapControl.WPF.Location(0, 0);
            mojaMapa.ZoomLevel = 16;
            ShowMarkers();            
            this.CenterMap(App.VmTrasyL.cTrasaL);
        }
        /// <summary>
        /// Assumes the map's direct parent is a Grid. The map is detached from the visual tree
        /// before it is disposed, and the shared page reference set in the constructor is cleared.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            Grid parentGrid = mojaMapa.Parent as Grid;
            parentGrid.Children.Remove(mojaMapa);
            mojaMapa.Dispose();
            App.pMapa = null;
        }               
        /// <summary>
        /// Clearing all children first means no pushpin or polyline from an earlier draw remains.
        /// Routes that KresliTrasu skips (transparent colour or showMap off) leave nothing on the
        /// map.
        /// </summary>
        public void ShowMarkers()
        {
            mojaMapa.Children.Clear();
            foreach(TrasaLocal tl in App.VmTrasyL.lTrasyL)
            {
                this.KresliTrasu(tl, tl.mapBackground);
            }
        }
        /// <summary>
        /// Wired to MouseDown by KresliTrasu. The unboxing cast needs Tag to hold a long, which
        /// KresliTrasu sets from the marker's localid.
        /// </summary>
        private void Pin_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var localid = (long)((FrameworkElement)sender).Tag;            
            if (localid > 0)
            {
                // Fast path: the marker already belongs to the loaded marker list, so selecting it
                // in the markers page grid is enough.
                MarkerLocal ml = App.VmMarkeryL.lMarkeryL.FirstOrDefault(m => m.localid == localid);
                if (ml != null)
                {                                        
                    App.pMarkersL.dgVO.SelectedItem = ml;
                }
                else
                {
                    // Otherwise the marker is read from local storage so that its route (matched
                    // by tuid) can be found and selected.
                    MarkerLocal mll = LocalData.GetMarker(localid);
                    if (mll != null)
                    {
                        TrasaLocal2 t2 = App.VmTrasyL.lTrasyL.FirstOrDefault(t => t.tuid == mll.tuid);
                        if(t2 != null)
                        {
                            t2.IsSelected = true;
                            Project proj = App.VmTrasyL.lProjekty.FirstOrDefault(p => p.puid == t2.puid);
                            proj.IsExpanded = true;
                            // The project is expanded and the list refreshed before the second
                            // lookup. The lookup expects the refresh to have loaded this route's
                            // markers into lMarkeryL; if the marker is still missing, nothing is
                            // selected.
                            App.VmTrasyL.RefreshTrasyL();
                            MarkerLocal mll2 = App.VmMarkeryL.lMarkeryL.FirstOrDefault(m => m.localid == localid);
                            if (mll2 != null)
                            {
                                App.pMarkersL.dgVO.SelectedItem = mll2;
                            }
                        }                                                

                    }
                }
            }
            
        }
        /// <summary>
        /// Centres on the first marker in the order GetMarkery returns them, without sorting by
        /// rownumber as KresliTrasu does. A null route does nothing. A route with no markers
        /// centres on 0,0.
        /// </summary>
        public void CenterMap(TrasaLocal tl)
        {
            if (tl != null)
            {
                List<MarkerLocal> lml = LocalData.GetMarkery(tl.localid);                
                if (lml.Count > 0)
                {
                    double gpssirka = Tools.VratGps(lml[0].gpssirka);
                    double gpsdlzka = Tools.VratGps(lml[0].gpsdlzka);
                    // A zero latitude or longitude is treated as "no position": the map does not
                    // move and lastCenter keeps its old value.
                    if (gpssirka != 0 && gpsdlzka != 0)
                    {
                        mojaMapa.Center = new Microsoft.Maps.MapControl.WPF.Location(gpssirka, gpsdlzka);
                        lastCenter = tl;
                    }
                }
                else
                {
                    mojaMapa.Center = new Microsoft.Maps.MapControl.WPF.Location(0, 0);
                    lastCenter = tl;
                }
            }
        }
        /// <summary>
        /// Same zero check as CenterMap; the zoom level is left unchanged.
        /// </summary>
        public void CenterMapMarker(MarkerLocal ml)
        {
            if (ml != null)
            {
                double gpssirka = Tools.VratGps(ml.gpssirka);
                double gpsdlzka = Tools.VratGps(ml.gpsdlzka);
                if (gpssirka != 0 && gpsdlzka != 0)
                {
                    mojaMapa.Center = new Microsoft.Maps.MapControl.WPF.Location(gpssirka, gpsdlzka);                    
                }
            }
        }
        /// <summary>
        /// Works across every route on the map: the pin whose tag equals ml.localid gets a 5-wide
        /// border and a goldenrod background, and every other pushpin is reset to the 2-wide
        /// transparent style KresliTrasu gives new pins. ml is dereferenced once per pushpin, so it
        /// must not be null while pushpins exist.
        /// </summary>
        public void PrefarbiPin(MarkerLocal ml, bool zvyrazni)
        {            
            foreach (var z in mojaMapa.Children)
            {
                // The exact type comparison matches only Pushpin itself, not types derived from
                // it.
                if (z.GetType() == typeof(Pushpin))
                {
                    Pushpin p = (Pushpin)z;
                    if (p != null)
                    {
                        if ((long)p.Tag == ml.localid)
                        {                                                        
                            p.BorderThickness = new Thickness(5);
                            p.Background = new SolidColorBrush(Colors.Goldenrod);
                        }
                        else
                        {                            
                            p.BorderThickness = new Thickness(2);
                            p.Background = new SolidColorBrush(Colors.Transparent);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Example: for route 7 with markers 101 and 102, the pins tagged 101 and 102 get a 5-wide
        /// border in farba, and the polyline tagged 7 gets farba as its stroke. Pins are matched
        /// against the marker id set and lines against the route id, so the two kinds of tag are
        /// never compared with each other.
        /// </summary>
        public void PrefarbiTrasu(TrasaLocal tl, Brush farba)
        {
            try
            {                
                HashSet<long> hs = LocalData.GetMarkery(tl.localid).OrderBy(m => m.rownumber).Select(m => m.localid).ToHashSet();                
                foreach (var z in mojaMapa.Children)
                {
                    if (z.GetType() == typeof(Pushpin))
                    {
                        Pushpin p = (Pushpin)z;
                        if (p != null)
                        {
                            // Convert.ToInt64 accepts any numeric tag and returns 0 for a null
                            // tag, so an untagged element matches no marker id.
                            long tag = Convert.ToInt64(p.Tag);
                            if (hs.Contains(tag))
                            {
                                p.BorderThickness = new Thickness(5);
                                p.BorderBrush = farba;
                            }
                        }
                    }
                    else if(z.GetType() == typeof(MapPolyline))
                    {
                        MapPolyline line = (MapPolyline)z;
                        if(line != null)
                        {
                            long tag = Convert.ToInt64(line.Tag);
                            if(tl.localid == tag)
                            {
                                line.Stroke = farba;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }            
        }
        /// <summary>
        /// Removes one route's polyline and pins using the same tag matching as PrefarbiTrasu;
        /// farba is not used for removal.
        /// </summary>
        public void ZmazTrasu(TrasaLocal tl, Brush farba)
        {
            try
            {
                HashSet<long> hs = LocalData.GetMarkery(tl.localid).OrderBy(m => m.rownumber).Select(m => m.localid).ToHashSet();
                MapPolyline mp = null;                
                // Matches are collected first and removed after the loop, because changing
                // Children while enumerating it would invalidate the enumerator.
                List<Pushpin> ppl = new List<Pushpin>();
                foreach (var z in mojaMapa.Children)
                {
                    if (z.GetType() == typeof(Pushpin))
                    {
                        Pushpin p = (Pushpin)z;
                        if (p != null)
                        {
                            long tag = Convert.ToInt64(p.Tag);
                            if (hs.Contains(tag))
                            {
                                ppl.Add(p);
                            }
                        }
                    }
                    else if (z.GetType() == typeof(MapPolyline))
                    {
                        MapPolyline line = (MapPolyline)z;
                        if (line != null)
                        {
                            long tag = Convert.ToInt64(line.Tag);
                            if (tl.localid == tag)
                            {
                                // mp ends up holding the last polyline tagged with this route, and
                                // only that one is removed.
                                mp = line;
                            }
                        }
                    }
                }
                if (mp != null) mojaMapa.Children.Remove(mp);
                foreach(Pushpin p in ppl)
                {
                    mojaMapa.Children.Remove(p);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Draws only when the route has a non-transparent mapColor and showMap is set. Markers are
        /// sorted by rownumber, so both the pin order and the polyline's point order follow
        /// rownumber.
        /// </summary>
        public void KresliTrasu(TrasaLocal tl, Brush farba)
        {
            if (tl.mapColor != null && tl.mapColor != Colors.Transparent && tl.showMap)
            {
                List<MarkerLocal> lml = LocalData.GetMarkery(tl.localid).OrderBy(m => m.rownumber).ToList();
                if(lml.Count > 0)
                {
                    double gpssirka = Tools.VratGps(lml[0].gpssirka);
                    double gpsdlzka = Tools.VratGps(lml[0].gpsdlzka);
                    // Each drawn route moves the map centre, so when routes are drawn in sequence
                    // the last route with a valid first marker decides the centre.
                    if(gpssirka != 0 && gpsdlzka != 0) mojaMapa.Center = new Microsoft.Maps.MapControl.WPF.Location(gpssirka, gpsdlzka);
                    MapPolyline line = new MapPolyline();
                    line.Stroke = tl.mapBackground;
                    line.StrokeThickness = 5;
                    line.Opacity = 0.7;
                    line.Locations = new Microsoft.Maps.MapControl.WPF.LocationCollection();
                    line.Tag = tl.localid;
                    // The line is always built but added only when showLine is set. Points are
                    // appended to its Locations after it is added, so the drawn line fills in as
                    // the loop runs.
                    if (showLine) mojaMapa.Children.Add(line);
                    foreach(MarkerLocal ml in lml)
                    {
                        gpssirka = Tools.VratGps(ml.gpssirka);
                        gpsdlzka = Tools.VratGps(ml.gpsdlzka);                        
                        // Template choice: markers and description use CutomPushpinTemplate3,
                        // markers only use CutomPushpinTemplate, description only uses
                        // CutomPushpinTemplate2, and neither flag adds no pin. Pins are placed
                        // even at a 0,0 coordinate, because this loop has no zero check.
                        if(showMarkers && showDesctiption)
                        {                            
                            Pushpin p2 = new Pushpin();
                            // FindResource throws when the key is not found among the page's
                            // reachable resources.
                            ControlTemplate controlTemplate2 = (ControlTemplate)FindResource("CutomPushpinTemplate3");
                            p2.Template = controlTemplate2;
                            p2.PositionOrigin = Microsoft.Maps.MapControl.WPF.PositionOrigin.BottomLeft;
                            p2.Width = 100;
                            p2.Background = new SolidColorBrush(Colors.Transparent);
                            p2.BorderBrush = tl.mapBackground;
                            p2.BorderThickness = new Thickness(2);
                            p2.Tag = ml.localid;
                            p2.Location = new Microsoft.Maps.MapControl.WPF.Location(gpssirka, gpsdlzka);                            
                            // Content shows rn above markerid; the tooltip adds the route name and
                            // the marker description.
                            p2.Content = ml.rn.ToString() + "\r\n" + ml.markerid;
                            p2.ToolTip = tl.tracename + "\r\n" + ml.markerid + "\r\n" + ml.markerdesc;
                            p2.MouseDown += Pin_MouseUp;
                            mojaMapa.Children.Add(p2);
                        }
                        else if(showMarkers)
                        {                            
                            Pushpin p1 = new Pushpin();
                            ControlTemplate controlTemplate1 = (ControlTemplate)FindResource("CutomPushpinTemplate");
                            p1.Template = controlTemplate1;
                            p1.PositionOrigin = Microsoft.Maps.MapControl.WPF.PositionOrigin.BottomLeft;
                            p1.Width = 100;
                            p1.Background = new SolidColorBrush(Colors.Transparent);
                            p1.BorderBrush = tl.mapBackground;
                            p1.BorderThickness = new Thickness(2);
                            p1.Tag = ml.localid;
                            p1.Location = new Microsoft.Maps.MapControl.WPF.Location(gpssirka, gpsdlzka);                            
                            p1.Content = ml.rn.ToString() + "\r\n" + ml.markerid;
                            p1.ToolTip = tl.tracename + "\r\n" + ml.markerid + "\r\n" + ml.markerdesc;
                            p1.MouseDown += Pin_MouseUp;
                            mojaMapa.Children.Add(p1);
                        }
                        else if(showDesctiption)
                        {
                            Pushpin p3 = new Pushpin();
                            ControlTemplate controlTemplate3 = (ControlTemplate)FindResource("CutomPushpinTemplate2");
                            p3.Template = controlTemplate3;
                            p3.PositionOrigin = Microsoft.Maps.MapControl.WPF.PositionOrigin.BottomLeft;
                            p3.Width = 100;
                            p3.Background = new SolidColorBrush(Colors.Transparent);
                            p3.BorderBrush = tl.mapBackground;
                            p3.BorderThickness = new Thickness(2);
                            p3.Tag = ml.localid;
                            p3.Location = new Microsoft.Maps.MapControl.WPF.Location(gpssirka, gpsdlzka);                            
                            p3.Content = ml.rn.ToString() + "\r\n" + ml.markerid;
                            p3.ToolTip = tl.tracename + "\r\n" + ml.markerid + "\r\n" + ml.markerdesc;
                            p3.MouseDown += Pin_MouseUp;
                            mojaMapa.Children.Add(p3);
                        }                                                                        
                        line.Locations.Add(new Microsoft.Maps.MapControl.WPF.Location(gpssirka, gpsdlzka));                                                
                    }
                }
            }
        }
        /// <summary>
        /// ZmazTrasu must run first: it finds elements by tag, and after KresliTrasu the new
        /// elements carry the same tags and would be removed too. The redraw also recentres the map
        /// on this route.
        /// </summary>
        public void PrekresliTrasu(TrasaLocal tl, Brush farba)
        {
            this.ZmazTrasu(tl, farba);
            this.KresliTrasu(tl, farba);
        }
        /// <summary>
        /// Index 0 is road view, 1 is aerial, and 2 is aerial with labels; any other index keeps
        /// the current mode.
        /// </summary>
        private void cbMapMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(cbMapMode.SelectedIndex == 0)
            {
                mojaMapa.Mode = new RoadMode();
            }
            else if(cbMapMode.SelectedIndex == 1)
            {
                mojaMapa.Mode = new AerialMode();
            }
            else if (cbMapMode.SelectedIndex == 2)
            {
                mojaMapa.Mode = new AerialMode(true);
            }
        }
        /// <summary>
        /// Each click raises the zoom level by one step; the handler below lowers it by one.
        /// </summary>
        private void bMapZoomP_Click(object sender, RoutedEventArgs e)
        {
            mojaMapa.ZoomLevel++;
        }
        private void bMapZoomM_Click(object sender, RoutedEventArgs e)
        {
            mojaMapa.ZoomLevel--;
        }
        private void bClose_Click(object sender, RoutedEventArgs e)
        {
            App.mWindow.NavigateStart();
        }
        /// <summary>
        /// The flags are copied from the check boxes; the IsChecked values are read with .Value.
        /// </summary>
        private void ChangeMapMode(object sender, RoutedEventArgs e)
        {
            showMarkers = chMarkers.IsChecked.Value;
            showLine = chLine.IsChecked.Value;
            showDesctiption = chDescription.IsChecked.Value;
            // Only the current route is redrawn. Other routes keep their old display until
            // ShowMarkers runs. With no current route there is nothing to redraw.
            if (App.VmTrasyL.cTrasaL != null) App.pMapa.PrekresliTrasu(App.VmTrasyL.cTrasaL, App.VmTrasyL.cTrasaL.mapBackground);
        }
        /// <summary>
        /// Exports the current route's markers, ordered by rownumber, as KML. Any exception, from
        /// the dialog through the file write, is shown as a message box.
        /// </summary>
        private void bSaveFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "KML file (*.kml)|*.kml";
                if (saveFileDialog.ShowDialog() == true)
                {
                    string saveFile = saveFileDialog.FileName;
                    if (!string.IsNullOrEmpty(saveFile))
                    {
                        // The extension check ignores case. A name without .kml writes nothing and
                        // shows no message.
                        if (saveFile.ToUpper().EndsWith(".KML"))
                        {
                            kml kml = new kml();
                            kml.Document = new List<Placemark>();
                            string linestring = "";
                            List<MarkerLocal> lml = LocalData.GetMarkery(App.VmTrasyL.cTrasaL.localid).OrderBy(m => m.rownumber).ToList();
                            foreach (MarkerLocal ml in lml)
                            {
                                // A Placemark is built for every marker even when showMarkers is
                                // off, because its point coordinates also feed the line string.
                                Placemark p = new Placemark(ml);
                                if(showMarkers) kml.Document.Add(p);
                                // The line string gets one coordinate entry per line, in marker
                                // order.
                                linestring += p.Point.coordinates + "\r\n";
                            }
                            if(showLine)
                            {
                                Placemark p = new Placemark();
                                p.name = "line";
                                p.LineString = new lineString();
                                p.LineString.extrude = "1";
                                p.LineString.tessellate = "1";
                                p.LineString.altitudeMode = "relativeToGround";
                                p.LineString.coordinates = linestring;
                                kml.Document.Add(p);
                            }
                            // The object is serialized through an XmlDocument navigator with root
                            // element "kml" in the KML 2.2 namespace.
                            XmlDocument doc = new XmlDocument();
                            XPathNavigator nav = doc.CreateNavigator();
                            using (var writer = nav.AppendChild())
                            {
                                XmlRootAttribute root = new XmlRootAttribute();
                                root.ElementName = "kml";
                                root.Namespace = "http://www.opengis.net/kml/2.2";
                                var ns = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
                                var s = new XmlSerializer(typeof(kml), root);
                                s.Serialize(writer, kml);
                            }
                            // doc.InnerXml carries no XML declaration, so one naming UTF-8 is
                            // prepended; File.WriteAllText writes UTF-8 by default, which matches
                            // it.
                            File.WriteAllText(saveFile,
                            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
                            + doc.InnerXml);
                            MessageBox.Show("File save complete.", "MarkerDatabase", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
