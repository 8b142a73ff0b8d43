/*
 * Shows cloud lines in a tree whose top level is the projects in lProjekty3, each holding its
 * TrasaCloud2 lines in trasy. Selecting a line fills App.VmMarkeryC with that line's markers, and
 * double-clicking a line opens PageMarkersC in the main window's right frame. A text search
 * selects the first matching line. The download command copies the selected line, its markers and
 * their files into the local database, through LocalData and App.VmSuboryC, and then reloads the
 * local view models.
 */
using MarkerDatabase.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace MarkerDatabase
{
  /// <summary>
  /// Interaction logic for PageLinesC.xaml
  /// </summary>
  public partial class PageLinesC : Page
  {
    public PageLinesC()
    {
      this.InitializeComponent();

      this.DataContext = App.VmTrasyC;

      trvProjects.ItemsSource = App.VmTrasyC.lProjekty3;
      trvProjects.MouseDoubleClick += treView_MouseDoubleClick;
      trvProjects.SelectedItemChanged += TrvProjects_SelectedItemChanged;
    }

    /// <summary>
    /// A project node or an empty selection is not a TrasaCloud2. In that case the marker view
    /// model is reloaded with an empty name and Guid.Empty, which clears the marker list tied to
    /// the last line.
    /// </summary>
    private void TrvProjects_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      TrasaCloud2 selItem = trvProjects.SelectedItem as TrasaCloud2;
      if (selItem != null)
      {
        App.VmMarkeryC.nazovTrasy = selItem.tracename;
        App.VmMarkeryC.tuid = selItem.tuid;
        App.VmMarkeryC.LoadDataCloud();
      }
      else
      {
        App.VmMarkeryC.nazovTrasy = "";
        App.VmMarkeryC.tuid = Guid.Empty;
        App.VmMarkeryC.LoadDataCloud();
      }

    }

    /// <summary>
    /// Finds the tree item under the clicked element rather than using SelectedItem, so only a
    /// double-click that lands on a line opens its markers. A double-click on a project node does
    /// nothing.
    /// </summary>
    private void treView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      FrameworkElement fe = e.OriginalSource as FrameworkElement;
      if (fe != null)
      {
        TreeViewItem treeViewItem = GetSelectedItem(fe, trvProjects);
        TrasaCloud2 trasa = treeViewItem?.DataContext as TrasaCloud2;
        if (trasa != null)
        {
          App.VmTrasyC.cTrasaC = trasa;


          App.mWindow.contentFramePravy.NavigationService.Navigate(new Uri("PageMarkersC.xaml", UriKind.Relative));


        }
      }
    }

    /// <summary>
    /// Maps the top-left corner (0,0) of the clicked element into tree coordinates, hit-tests
    /// there, and climbs visual parents until it reaches a TreeViewItem. It returns null if it
    /// reaches the root first.
    /// </summary>
    private TreeViewItem GetSelectedItem(UIElement sender, UIElement objTreeViewControl)
    {
      System.Windows.Point relativePoint = sender.TranslatePoint(new System.Windows.Point(0, 0), objTreeViewControl);
      DependencyObject treeViewItem = objTreeViewControl.InputHitTest(relativePoint) as DependencyObject;
      while ((treeViewItem != null) && !(treeViewItem is TreeViewItem))
        treeViewItem = VisualTreeHelper.GetParent(treeViewItem);
      return treeViewItem as TreeViewItem;
    }

    private async void Page_Loaded(object sender, RoutedEventArgs e)
    {
      // Cloud data is fetched only when it is not already loaded, so returning to this page does
      // not reload it.
      if (!App.VmTrasyC.IsDataLoaded)
      {
        await App.VmTrasyC.LoadDataCloud();
      }
      App.VmTrasyC.cTrasaC = null;
      // Builds a view over lTrasyC grouped by each line's pname value.
      CollectionViewSource _itemSourceList = new CollectionViewSource() { Source = App.VmTrasyC.lTrasyC };
      Itemlist = _itemSourceList.View;
      Itemlist.GroupDescriptions.Add(new PropertyGroupDescription("pname"));
    }

    private ICollectionView Itemlist;

    private async void bRefresh_Click(object sender, RoutedEventArgs e)
    {
      await App.VmTrasyC.LoadDataCloud();
      App.VmTrasyC.cTrasaC = null;
      // ItemsSource is assigned again, so the tree shows the collection that lProjekty3 holds
      // after the reload.
      trvProjects.ItemsSource = App.VmTrasyC.lProjekty3;
    }

    private void bFindLine_Click(object sender, RoutedEventArgs e)
    {
      //  trasa hladanie

      string hladaj = tbFindLine.Text;
      if (!string.IsNullOrEmpty(hladaj))
      {
        // Matching is case-insensitive and checks the name or the description, and the first hit
        // in lTrasyC wins. For example, "abc" matches a tracename "XABCY".
        var polozka = App.VmTrasyC.lTrasyC.FirstOrDefault(t => t.tracename.ToUpper().Contains(hladaj.ToUpper()) || t.description.ToUpper().Contains(hladaj.ToUpper()));
        if (polozka != null)
        {
          // The top level holds the projects, so the line's container is looked up in its
          // project's item, expanded first so that the line's container exists.
          var uiP = trvProjects.ItemContainerGenerator.ContainerFromItem(App.VmTrasyC.lProjekty3.FirstOrDefault(p => p.trasy.Contains(polozka))) as TreeViewItem;
          if (uiP != null)
          {
            uiP.IsExpanded = true;
            // Forces the expanded project to create its child containers. Without this,
            // ContainerFromItem below returns null and nothing gets selected.
            uiP.UpdateLayout();
            var ui = uiP.ItemContainerGenerator.ContainerFromItem(polozka) as TreeViewItem;
            if (ui != null)
            {
              ui.IsSelected = true;
            }
          }
        }
      }
    }

    /// <summary>
    /// Downloads the selected cloud line. If it already exists locally by tuid, its row is
    /// overwritten after confirmation and its old markers and files are removed. Otherwise its
    /// project is created if needed and a new line row is inserted. Then files and markers are
    /// copied under that local id in tpom.
    /// </summary>
    private async void bKoppirujC2L_Click(object sender, RoutedEventArgs e)
    {
      Models.TrasaCloud2 item = trvProjects.SelectedItem as TrasaCloud2;
      if (item == null) return;



      App.VmTrasyC.cTrasaC = item;

      // otazka ci to chceme
      if (System.Windows.MessageBox.Show("Download Line and markers data to local database ?", "Download data", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
      {
        return;
      }

      if (App.VmTrasyC.cTrasaC != null)
      {
        long tpom = 0;
        // check posible trasa exist in local database ( localowner check)
        TrasaLocal tlnew = App.VmTrasyL.lTrasyL.SingleOrDefault(t => t.tuid == App.VmTrasyC.cTrasaC.tuid);
        if (tlnew != null)
        {
          string tcMD = "";
          // Each modification time is converted to local time for the prompt. A missing value
          // shows as an empty string.
          if (App.VmTrasyC.cTrasaC.lastmodify.HasValue)
          {
            DateTime u = App.VmTrasyC.cTrasaC.lastmodify.Value;
            u = u.ToLocalTime();
            tcMD = u.ToString();
          }

          string tlMD = "";
          if (tlnew.lastmodify.HasValue)
          {
            DateTime u = tlnew.lastmodify.Value;
            u = u.ToLocalTime();
            tlMD = u.ToString();
          }

          if (System.Windows.MessageBox.Show("Line " + App.VmTrasyC.cTrasaC.tracename + " already exist in local database, overwrite it's data ?\n" +
                                                  "Local line modified: " + tlMD + "\n" +
                                                  "Cloud line modified: " + tcMD + "\n", "Line exist", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
          {
            // The existing localid is kept so that UpdateTrasa overwrites the same local row
            // instead of adding a new one.
            tpom = tlnew.localid;
            tlnew = new TrasaLocal(App.VmTrasyC.cTrasaC);
            tlnew.mapColor = Colors.Transparent;
            tlnew.IsSelected = true;
            tlnew.localid = tpom;
            LocalData.UpdateTrasa(tlnew);

            // vsetky subory line aj markers
            LocalData.DeleteSubory(tlnew.tuid);

            // The markers are listed before DeleteMarkers runs below, because their muids are
            // needed to delete each marker's files.
            foreach (MarkerLocal ml in LocalData.GetMarkery(tpom))
            {
              LocalData.DeleteSubory(ml.muid);
            }

            if (App.pMapa != null) App.pMapa.PrekresliTrasu(tlnew, tlnew.mapBackground);
            LocalData.DeleteMarkers(tpom);
          }
          else
            return;

        }
        else
        {
          // The local project is matched by puid. When it is missing, it is created from the
          // project fields carried on the cloud line.
          Project prNew = App.VmTrasyL.lProjekty.SingleOrDefault(p => p.puid == App.VmTrasyC.cTrasaC.puid);
          if (prNew == null)
          {
            //prak does not exist in local base, insert it
            prNew = new Project();
            prNew.id = App.VmTrasyC.cTrasaC.pid;
            prNew.puid = App.VmTrasyC.cTrasaC.puid;
            prNew.name = App.VmTrasyC.cTrasaC.pname;
            prNew.desc = App.VmTrasyC.cTrasaC.pdesc;
            prNew.admin = App.VmTrasyC.cTrasaC.padmin;
            LocalData.InsertProjekt(prNew);
          }
          else
          {
            //update project local project if needed
            // nothing to do now  
          }


          // The line is inserted only when the project has a positive localid. Otherwise tpom
          // stays 0 and nothing is downloaded.
          if (prNew.localid > 0)
          {
            tlnew = new TrasaLocal(App.VmTrasyC.cTrasaC);
            tlnew.localowner = App.VmParametre.User.email;
            tlnew.mapColor = Colors.Transparent;
            tlnew.IsSelected = true;
            tpom = LocalData.InsertTrasa(tlnew);
          }
        }


        // tpom is positive only when a local line row was overwritten or inserted above.
        if (tpom > 0)
        {
          // Copy data all subories to local identified tuid, IMG or PDF formates only
          App.VmSuboryC.ErrorText = "";
          // ErrorText is cleared first, so the report at the end lists only this download's
          // errors.
          List<mySubor2Info> lSubory = await App.VmSuboryC.DownloadData("LINE", tlnew.tuid);
          foreach (mySubor2Info si in lSubory)
          {
            await App.VmSuboryC.SaveFile2Local(si, false);
            // A file record is added only when none exists for this uid and file name, so a
            // repeated download does not duplicate records.
            if (LocalData.SuboryCount(tlnew.tuid, si.fileName) == 0)
              LocalData.InsertSubor(new Subor(si));
          }


          // copy also markers
          foreach (MarkerCloud mc in App.VmTrasyC.cTrasaC.markery)
          {

            // convert to Local
            MarkerLocal ml = new MarkerLocal(mc);
            // Each marker is linked to the local row by localtrasaid and to the line by its id,
            // name and tuid.
            ml.localtrasaid = tpom;
            ml.trasaid = tlnew.id;
            ml.trasa = tlnew.tracename;
            ml.tuid = tlnew.tuid;
            // save marker to local database

            LocalData.InsertMarker(ml);
            // download and save subory
            lSubory = await App.VmSuboryC.DownloadData("MARKER", ml.muid);
            foreach (mySubor2Info si in lSubory)
            {
              await App.VmSuboryC.SaveFile2Local(si, false);
              if (LocalData.SuboryCount(ml.muid, si.fileName) == 0)
                LocalData.InsertSubor(new Subor(si));
            }
          }
          App.VmMarkeryL.mamTrasu = false;
          App.VmTrasyL.LoadDataLocal();
          App.VmMarkeryL.LoadDataLocal(0);
          // rozbalit vytvorene projekty
          Project ppom = App.VmTrasyL.lProjekty.FirstOrDefault(p => p.puid == tlnew.puid);
          // Expands the project that holds the downloaded line and saves that state, so the
          // project is opened in the local tree.
          ppom.IsExpanded = true;
          LocalData.UpdateProjekt(ppom);


          MessageBox.Show("Download complete.", "MarkerDatabase", MessageBoxButton.OK, MessageBoxImage.Information);

          App.VmTrasyL.RefreshTrasyL();

          // and if something was wrong, display
          if (!string.IsNullOrEmpty(App.VmSuboryC.ErrorText))
          {
            // Errors from the file downloads are collected in ErrorText and shown after the
            // completion message.
            wndShowText ww = new wndShowText();
            ww.hlasenie = App.VmSuboryC.ErrorText;
            ww.Owner = App.mWindow;
            ww.ShowDialog();
          }
        }
      }
    }

  }
}
