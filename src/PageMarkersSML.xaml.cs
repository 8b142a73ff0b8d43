/*
 * Code-behind for a page that shows markers read from SML and copies the selected ones into a line
 * in the local database. All data lives in the shared App.VmMarkerySML view model: reading fills
 * its lMarkeryL list, the checkboxes set each marker's msel flag, and SaveData writes only the
 * flagged markers. SaveData either uses an existing line picked in wndSelectLine or creates a
 * project and line through wndLineL first, then inserts copies of the markers and reloads the line
 * and marker view models. TestUnload and the unsavedData flag make sure freshly read markers are
 * offered for saving before the page is left.
 */
using MarkerDatabase.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MarkerDatabase
{
  /// <summary>
  /// Interaction logic for PageMarkersSML.xaml
  /// </summary>
  public partial class PageMarkersSML : Page
  {
    /// <summary>
    /// Set after a read leaves markers in the list; cleared only when SaveData reaches the end of a
    /// successful save.
    /// </summary>
    bool unsavedData = false;
    public PageMarkersSML()
    {
      InitializeComponent();
      DataContext = App.VmMarkerySML;
      // IsDataLoaded follows whether the shared list already holds markers, so data from an
      // earlier visit to the page still counts as loaded.
      if (App.VmMarkerySML.lMarkeryL.Count() > 0) App.VmMarkerySML.IsDataLoaded = true;
      else
        App.VmMarkerySML.IsDataLoaded = false;

    }

    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
      // Exposes the live page through App.smlPage only while it is shown; Page_Unloaded clears it
      // again.
      App.smlPage = this;
    }

    private void Page_Unloaded(object sender, RoutedEventArgs e)
    {
      App.smlPage = null;
    }

    private void bReadSML_Click(object sender, RoutedEventArgs e)
    {
      var wnd = new wndReadSML();
      wnd.Owner = App.mWindow;
      wnd.ShowDialog();
      // The list is checked after the dialog closes, so any markers in it, including ones kept
      // from an earlier read, are counted as unsaved.
      if (App.VmMarkerySML.lMarkeryL.Count() > 0)
      {
        App.VmMarkerySML.IsDataLoaded = true;
        unsavedData = true;
      }
      else
        App.VmMarkerySML.IsDataLoaded = false;
    }

    private void bClearSML_Click(object sender, RoutedEventArgs e)
    {
      MessageBoxResult result = MessageBox.Show("Delete data about markers from this form ? \n (This function doesn't delete data stored in SML)", "SML markers", MessageBoxButton.YesNo, MessageBoxImage.Question);
      if (result == MessageBoxResult.Yes)
      {
        // The collection is replaced with a new one, which empties the page without touching the
        // data stored in SML.
        App.VmMarkerySML.lMarkeryL = new ObservableCollection<MarkerLocal>();
        App.VmMarkerySML.LastRead = "...";
        App.VmMarkerySML.IsDataLoaded = false;
      }
    }

    private void bSaveSML_Click(object sender, RoutedEventArgs e)
    {
      SaveData();
    }

    private void bClose_Click(object sender, RoutedEventArgs e)
    { if (TestUnload()) App.mWindow.NavigateStart();
    }

    /// <summary>
    /// Returns true when the page may close: either nothing is unsaved or the user chose not to
    /// save. Choosing to save runs SaveData and returns false, so the caller stays on the page;
    /// once the save succeeds, unsavedData is false and the next call returns true.
    /// </summary>
    public bool TestUnload()
    {
      if (unsavedData)
      {
        MessageBoxResult result = MessageBox.Show("You have unsaved data from SML. \n Save this data before close the page ?", "SML markers", MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (result == MessageBoxResult.No)
        {
          return true;
        }
        else
        {
          SaveData();
          return false;
        }
      }
      else
        return true;
    }

    private void SaveData()
    {
      bool save = false;
      TrasaLocal2 targetLine = null;
      // Only markers with msel set are written; with none selected, the method shows a message and
      // writes nothing.
      int checkCount = App.VmMarkerySML.lMarkeryL.Count(m => m.msel == true);
      if (checkCount == 0)
      {
        MessageBox.Show("Please select the markers which you want to save into local database.");
      }
      else
      {
        var wnd2 = new wndSelectLine();
        // The dialog opens with the line currently chosen in the lines page already selected.
        wnd2.SelectLine(App.pLinesL.VybrataTrasa());
        wnd2.Owner = App.mWindow;
        wnd2.ShowDialog();
        if (wnd2.DialogResult.Value)
        {
          // A confirmed dialog gives an index into App.VmTrasyL.lTrasyL, which picks the target
          // line.
          targetLine = App.VmTrasyL.lTrasyL[wnd2.selectedLineIndex];
          save = true;
        }
        else if (wnd2.newLine)
        {
          // vytvorenie novej trasy a markerov
          Project aktProject = App.pLinesL.VybratyProject();

          List<string> typeList = new List<string>(new string[] { "Energy cables", "Telecommunication cables", "Water pipelines", "Sewage pipelines", "Gas pipelines", "Oil pipelines", "CATV", "Nonpotable water pipelines" });
          List<string> cableList = new List<string>(new string[] { "Optic microtube", "Optic HDPE", "Metallic twisted", "Metallic coaxial", "High voltage", "Low voltage" });
          var wnd1 = new wndLineL();
          wnd1.pVM.ListLineType = new ObservableCollection<string>(typeList);
          wnd1.pVM.ListCableType = new ObservableCollection<string>(cableList);
          // The project list starts with a placeholder whose puid is Guid.Empty; choosing it tells
          // the code below to create a new project.
          List<Project> p = new List<Project>();
          Project pr = new Project();
          pr.name = "...NEW...";
          pr.puid = Guid.Empty;
          pr.desc = "new project";
          pr.admin = App.VmParametre.User.email;
          p.Add(pr);
          p.AddRange(LocalData.GetProjekty());
          wnd1.pVM.ListProjects = new ObservableCollection<Project>(p);
          wnd1.pVM.aktProj = aktProject;
          wnd1.pVM.aktLL = new TrasaLocal();
          wnd1.pVM.aktLL.localowner = App.VmParametre.User.email;
          wnd1.pVM.aktLL.adminemail = App.VmParametre.User.email;
          wnd1.pVM.aktLL.lineadmin = App.VmParametre.User.username;
          wnd1.pVM.aktLL.tuid = Guid.NewGuid();
          wnd1.Title = "Create new Line";
          wnd1.pVM.VsetkyPolozky = true;
          wnd1.Owner = App.mWindow;
          wnd1.ShowDialog();
          if (wnd1.OK)
          {
            if (wnd1.pVM.aktProj != null)
            {
              // An empty puid means a new project: it gets a fresh Guid, takes the line's
              // tracename if it has no name, and the line is tied to it only when InsertProjekt
              // returns an id above zero.
              if (wnd1.pVM.aktProj.puid == Guid.Empty)
              {
                wnd1.pVM.aktProj.puid = Guid.NewGuid();
                if (String.IsNullOrEmpty(wnd1.pVM.aktProj.name)) wnd1.pVM.aktProj.name = wnd1.pVM.aktLL.tracename;
                Int64 id = LocalData.InsertProjekt(wnd1.pVM.aktProj);
                if (id > 0) wnd1.pVM.aktLL.puid = wnd1.pVM.aktProj.puid;
              }
              else
              {
                wnd1.pVM.aktLL.puid = wnd1.pVM.aktProj.puid;
              }
              //InsertTrasa
              if (wnd1.pVM.aktLL.puid != Guid.Empty)
              {
                Int64 id = LocalData.InsertTrasa(wnd1.pVM.aktLL);
                if (id == 0L)
                  MessageBox.Show("Line save failed.");
                else
                {
                  // The lines are reloaded so the new line can be found by the local id
                  // InsertTrasa returned.
                  App.VmTrasyL.LoadDataLocal();
                  targetLine = App.VmTrasyL.lTrasyL.FirstOrDefault(tl => tl.localid == id);
                  save = true;
                }
              }
            }
          }
        }
        if (save)
        {
          try
          {
            // If no target line was found, nothing is written and unsavedData stays set.
            if (targetLine != null)
            {
              Int64 count = LocalData.MarkersCount(targetLine.localid);
              if (count > 0)
              {
                // Yes removes the line's current markers first; No keeps them and appends the SML
                // markers after them.
                MessageBoxResult result = MessageBox.Show("Delete exiting markers in line " + targetLine.tracename + " ? \n If NO, markers from SML will be added to the end of the line.", "Line markers", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                  LocalData.DeleteMarkers(targetLine.localid);
                }
              }
              foreach (var m in App.VmMarkerySML.lMarkeryL)
              {
                if (m.msel)
                {
                  // Each selected marker is saved as a copy tied to the target line's local id,
                  // server id, name and tuid, with a fresh muid, so the SML list itself is left
                  // unchanged.
                  MarkerLocal newML = new MarkerLocal(m);
                  newML.localtrasaid = targetLine.localid;
                  newML.trasaid = targetLine.id;
                  newML.trasa = targetLine.tracename;
                  newML.tuid = targetLine.tuid;
                  newML.muid = Guid.NewGuid();
                  LocalData.InsertMarker(newML);
                }
              }
              // Both view models are reloaded so the lines and markers pages show the new data.
              App.VmMarkeryL.mamTrasu = false;
              App.VmTrasyL.LoadDataLocal();
              App.VmMarkeryL.LoadDataLocal(0);
              MessageBox.Show("Save markers compete.");
              // The saved line is looked up again in the reloaded list, its project is expanded
              // and stored, and the line is marked selected with a transparent map colour and
              // stored, so the lines page opens on it.
              TrasaLocal2 tlnew2 = App.VmTrasyL.lTrasyL.FirstOrDefault(t => t.localid == targetLine.localid);
              //expand project in project/line window
              Project pu = App.VmTrasyL.lProjekty.FirstOrDefault(p => p.puid == tlnew2.puid);
              pu.IsExpanded = true;
              LocalData.UpdateProjekt(pu);
              //select new line
              tlnew2.mapColor = Colors.Transparent;
              tlnew2.IsSelected = true;
              LocalData.UpdateTrasa(tlnew2);
              App.VmTrasyL.RefreshTrasyL();
              unsavedData = false;
            }
          }
          catch (Exception ex)
          {
            // Any exception during the save is shown and leaves unsavedData set, so the data is
            // offered for saving again on close.
            MessageBox.Show("Error: " + ex.Message);
          }
        }
      }
    }

    /// <summary>
    /// Header checkbox handler that sets msel on every marker, not only on the rows shown.
    /// </summary>
    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
      // check-uncheck all entries
      try
      {
        foreach (var m in App.VmMarkerySML.lMarkeryL)
        {
          m.msel = true;
        }
        // The grid is refreshed so every row checkbox shows the new msel value.
        dgVO.Items.Refresh();
      }
      catch (Exception ex)
      {
        MessageBox.Show("Error: " + ex.Message);
      }
    }

    private void CheckBox_UnChecked(object sender, RoutedEventArgs e)
    {
      // check-uncheck all entries
      try
      {
        foreach (var m in App.VmMarkerySML.lMarkeryL)
        {
          m.msel = false;
        }
        dgVO.Items.Refresh();
      }
      catch (Exception ex)
      {
        MessageBox.Show("Error: " + ex.Message);
      }
    }

    private void CheckBox_Checked_1(object sender, RoutedEventArgs e)
    {
      // check-uncheck single entry
      CheckBox cb = (sender as CheckBox);
      // The row checkbox's DataContext is the MarkerLocal of its grid row.
      MarkerLocal ml = cb.DataContext as MarkerLocal;
      ml.msel = true;
    }

    private void CheckBox_Unchecked_1(object sender, RoutedEventArgs e)
    {
      // check-uncheck single entry
      CheckBox cb = (sender as CheckBox);
      MarkerLocal ml = cb.DataContext as MarkerLocal;
      ml.msel = false;
    }

    private void dgVO_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      EditMarker();
    }

    /// <summary>
    /// Edits a copy of the selected marker in wndMarkerL, so a cancelled dialog leaves the row
    /// unchanged; on OK only the listed fields are copied back.
    /// </summary>
    private void EditMarker()
    {
      MarkerLocal m = dgVO.SelectedItem as MarkerLocal;
      // The row index is kept so the same grid position can be selected again after the refresh.
      int row = dgVO.SelectedIndex;
      if (m != null)
      {
        wndMarkerL wnd1 = new wndMarkerL();
        wnd1.pVM.aktML = new MarkerLocal(m);
        wnd1.pVM.VsetkyPolozky = false;
        wnd1.Owner = App.mWindow;
        wnd1.ShowDialog();
        if (wnd1.OK)
        {
          wnd1.pVM.aktML.lastmodify = DateTime.Now.ToUniversalTime();

          m.advancedtext = wnd1.pVM.aktML.advancedtext;
          m.depth = wnd1.pVM.aktML.depth;
          m.gpsdlzka = wnd1.pVM.aktML.gpsdlzka;
          m.gpssirka = wnd1.pVM.aktML.gpssirka;
          m.markerdesc = wnd1.pVM.aktML.markerdesc;
          m.markerid = wnd1.pVM.aktML.markerid;
          if (wnd1.pVM.aktML.rn != m.rn)
          {
            // kontrola, ci je rownumber uz pouzite v trase
            m.rn = wnd1.pVM.aktML.rn;
            // The lookup compares rownumber against every marker except the one being edited.
            MarkerLocal ml2 = App.VmMarkerySML.lMarkeryL.FirstOrDefault(m2 => m2 != m && m2.rownumber == wnd1.pVM.aktML.rownumber);
            if (ml2 != null)
            {
              // Example: with the found marker at rn 2 and others at rn 3 and 5, Yes turns them
              // into 3, 4 and 6, while the edited marker keeps its new rn of 2.
              if (MessageBox.Show("Marker with rownumber " + ml2.rownumber + " already exists.\nShift (+1) all rownumbers >= " + ml2.rownumber + " ?", "Shift markers", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
              {
                // The shift runs only when the user agrees; only the edited marker itself is not
                // shifted, so markers without an ID (all spaces) are shifted too.
                foreach (var mt in App.VmMarkerySML.lMarkeryL.Where(m3 => m3.rn >= ml2.rn))
                  if (mt != m) mt.rn++;
              }
            }
          }
          // Filtruj runs after the edit so the list reflects the changed values before the grid
          // redraws and focus returns to it.
          App.VmMarkerySML.Filtruj();
          dgVO.Items.Refresh();
          dgVO.SelectedIndex = row;
          dgVO.Focus();
        }
      }
    }


  }
}
