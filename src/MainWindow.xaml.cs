/*
 * Hosts the main window. It registers itself in App, binds to the parameter view model,
 * initialises the database and parameters, and routes page navigation between the centre frame
 * contentFrame and the side frame contentFrameLavy2. bLavy2M records which of these two frames
 * holds PageMarkersL, and every navigation method except SwapViewMarkers puts that page back in
 * the side frame. Before leaving PageMarkersSML, the methods that check it call
 * App.smlPage.TestUnload(), and a false result keeps that page in place. On load, the window
 * repeats the parameter dialog until the user signs in or quits, then loads cloud and local lines
 * and offers a driver install unless a marker file exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.IO;
using MarkerDatabase.ViewModels;
using MarkerDatabase.Models;

namespace MarkerDatabase
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    #region Property
    private bool bLavy2;
    private bool bLavy = false;
    private bool bPravy = false;

    /// <summary>
    /// True when PageMarkersL sits in contentFrameLavy2 and false when SwapViewMarkers has moved it
    /// into the centre frame.
    /// </summary>
    public bool bLavy2M
    {
      get;
      set;
    }

    #endregion

    #region vytvorenie MainWindow
    /// <summary>
    /// App.mWindow is set before anything else so that dialogs and pages can reach this window, for
    /// example as a dialog Owner or for contentFramePravy.
    /// </summary>
    public MainWindow()
    {
      InitializeComponent();

      // Nastavenie roznych premennych a zapocet proramu

      App.mWindow = this;
      // DataContext for binding
      this.DataContext = App.VmParametre;

      App.InitDB();
      App.VmParametre.LoadParams();
      // Each side shows its first panel of a pair at start, and the click handlers below keep
      // exactly one panel of each pair visible.
      stpLavy2.Visibility = Visibility.Collapsed;
      stpLavy1.Visibility = Visibility.Visible;

      stpPravy2.Visibility = Visibility.Collapsed;
      stpPravy1.Visibility = Visibility.Visible;

      bLavy2M = true;  // skryty panel
    }

    #endregion

    #region prepinanie panelov prava strana
    /// <summary>
    /// Swaps the right-side panel pair to the second panel, and bCloudPanel2_Click swaps it back.
    /// </summary>
    private void bCloudPanel1_Click(object sender, RoutedEventArgs e)
    {
      stpPravy1.Visibility = Visibility.Collapsed;
      stpPravy2.Visibility = Visibility.Visible;
    }

    private void bCloudPanel2_Click(object sender, RoutedEventArgs e)
    {
      stpPravy1.Visibility = Visibility.Visible;
      stpPravy2.Visibility = Visibility.Collapsed;
    }

    #endregion

    #region prepinanie panelov lava strana - local
    /// <summary>
    /// Does the same as the right side for the local left-side panel pair.
    /// </summary>
    private void bLLPanel1_Click(object sender, RoutedEventArgs e)
    {
      stpLavy1.Visibility = Visibility.Collapsed;
      stpLavy2.Visibility = Visibility.Visible;
    }

    private void bLMPanel2_Click(object sender, RoutedEventArgs e)
    {
      stpLavy1.Visibility = Visibility.Visible;
      stpLavy2.Visibility = Visibility.Collapsed;
    }
    #endregion

    #region prepinanie lavy panel local

    /// <summary>
    /// Shows PageStart in the centre frame unless PageMarkersSML refuses to unload. Even when it
    /// refuses, the side panel is still restored to PageMarkersL if it had been moved.
    /// </summary>
    public void NavigateStart()
    {
      // pozri ci je niekedo vytvorene Markery SML

      if (contentFrame.CurrentSource.ToString() == "PageMarkersSML.xaml")
      {
        if (App.smlPage.TestUnload())
          contentFrame.NavigationService.Navigate(new Uri("PageStart.xaml", UriKind.Relative));
      }
      else
        contentFrame.NavigationService.Navigate(new Uri("PageStart.xaml", UriKind.Relative));

      // skryty panel
      if (!bLavy2M)
      {
        bLavy2M = true;
        contentFrameLavy2.NavigationService.Navigate(new Uri("PageMarkersL.xaml", UriKind.Relative));
      }
    }

    public void NavigateMap()
    {
      // pozri ci je niekedo vytvorene Markery SML
      if (contentFrame.CurrentSource.ToString() == "PageMarkersSML.xaml")
      {
        if (App.smlPage.TestUnload())
          contentFrame.NavigationService.Navigate(new Uri("PageMapa.xaml", UriKind.Relative));

      }
      else
      {
        // Skips navigating when the map is already shown, so the page is not loaded again.
        if (contentFrame.CurrentSource.ToString() != "PageMapa.xaml")
          contentFrame.NavigationService.Navigate(new Uri("PageMapa.xaml", UriKind.Relative));
      }

      // skryty panel
      if (!bLavy2M)
      {
        bLavy2M = true;
        contentFrameLavy2.NavigationService.Navigate(new Uri("PageMarkersL.xaml", UriKind.Relative));
      }
    }

    /// <summary>
    /// Opens PageMarkersSML without checking the current page, because only leaving that page needs
    /// TestUnload.
    /// </summary>
    public void NavigateSML()
    {
      contentFrame.NavigationService.Navigate(new Uri("PageMarkersSML.xaml", UriKind.Relative));

      // skryty panel
      if (!bLavy2M)
      {
        bLavy2M = true;
        contentFrameLavy2.NavigationService.Navigate(new Uri("PageMarkersL.xaml", UriKind.Relative));
      }

    }

    /// <summary>
    /// Swaps the two frames. When bLavy2M is true, PageMarkersL moves to the centre and PageStart
    /// takes the side frame. When it is false, the opposite happens, so two calls restore the
    /// starting layout.
    /// </summary>
    public void SwapViewMarkers()
    {
      if (bLavy2M)
      {
        // The centre frame may hold the SML page, whose unsaved markers are offered for saving
        // first, as in the other navigation methods.
        if (contentFrame.CurrentSource.ToString() == "PageMarkersSML.xaml" && !App.smlPage.TestUnload())
          return;
        bLavy2M = false;
        contentFrame.NavigationService.Navigate(new Uri("PageMarkersL.xaml", UriKind.Relative));
        contentFrameLavy2.NavigationService.Navigate(new Uri("PageStart.xaml", UriKind.Relative));
      }
      else
      {
        bLavy2M = true;
        contentFrame.NavigationService.Navigate(new Uri("PageStart.xaml", UriKind.Relative));
        contentFrameLavy2.NavigationService.Navigate(new Uri("PageMarkersL.xaml", UriKind.Relative));
      }
    }

    #endregion

    #region Parametre

    /// <summary>
    /// Opens the parameter dialog modally. Parameters are saved and cloud lines reloaded only when
    /// the dialog reports both OK and Save.
    /// </summary>
    private void bCloudPar_Click(object sender, RoutedEventArgs e)
    {
      wndParametre ww = new wndParametre();
      ww.Owner = App.mWindow;
      ww.ShowDialog();
      if (ww.OK)
        if (ww.Save)
        {
          App.VmParametre.SaveParams();
          App.VmTrasyC.LoadDataCloud();
        }
    }


    /// <summary>
    /// Runs once the window is shown, so the login dialog has a visible Owner. The local user cache
    /// is filled before the dialog opens, so the dialog can offer stored users.
    /// </summary>
    private async void Window_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        #region login
        App.VmParametre.lUsersCache = new System.Collections.ObjectModel.ObservableCollection<UserCache>(LocalData.GetLocalUsers());
        Boolean pom = false;

        // Closing the dialog with neither OK nor End leaves pom false, and the dialog opens again.
        while (!pom)
        {
          wndParametre ww = new wndParametre();
          ww.Owner = App.mWindow;
          ww.ShowDialog();
          if (ww.OK)
          {
            pom = true;
            await App.VmTrasyC.LoadDataCloud();
            // Without Save the parameters are cleared after the cloud load, so the credentials
            // last only for this session.
            if (ww.Save)
              App.VmParametre.SaveParams();
            else
              App.VmParametre.ClearParams();
            // The local lines belong to the signed-in user, so they are loaded only now.
            App.VmTrasyL.LoadDataLocal();
            if (App.pLinesL != null) App.pLinesL.RefreshList();
          }
          // End shuts the application down and returns, so the driver check below does not run.
          if (ww.End)
          {
            pom = true;
            System.Windows.Application.Current.Shutdown();
            return;
          }
        }
        #endregion

        #region CDM
        if (pom)
        {
          // The .ok file next to the executable marks that the driver installer has already been
          // started, so its presence stops the prompt from appearing again.
          string comfile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CDM212364_Setup.ok");
          if (!File.Exists(comfile))
          {
            if (MessageBox.Show(this, "Com port driver was not installed.\nDo you want to install driver now ?", "SML", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
              string instalacka = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CDM212364_Setup.exe");
              if (File.Exists(instalacka))
              {
                Process.Start(instalacka);
                // The marker is written once the installer process has started, without waiting
                // for the install to finish.
                File.WriteAllText(comfile, "OK");

              }
              else MessageBox.Show("Com port installation file not found.", "SML");

            }
          }
        }
        #endregion

      }
      catch (Exception exc)
      {
        // Any exception during login, loading or the driver check is only shown to the user, and
        // the window stays open.
        MessageBox.Show(exc.Message);
      }
    }

    #endregion

    #region Subory

    /// <summary>
    /// Follows the same pattern as NavigateMap, with PageSuboryL as the centre page.
    /// </summary>
    public void NavigateFiles()
    {
      if (contentFrame.CurrentSource.ToString() == "PageMarkersSML.xaml")
      {
        if (App.smlPage.TestUnload())
          contentFrame.NavigationService.Navigate(new Uri("PageSuboryL.xaml", UriKind.Relative));
      }
      else
      {
        if (contentFrame.CurrentSource.ToString() != "PageSuboryL.xaml")
          contentFrame.NavigationService.Navigate(new Uri("PageSuboryL.xaml", UriKind.Relative));
      }

      // skryty panel
      if (!bLavy2M)
      {
        bLavy2M = true;
        contentFrameLavy2.NavigationService.Navigate(new Uri("PageMarkersL.xaml", UriKind.Relative));
      }
    }
    #endregion

    /// <summary>
    /// This handler and the two below it pass the address to Process.Start, which opens it with the
    /// system's handler for that scheme.
    /// </summary>
    private void bSelnovio_Click(object sender, RoutedEventArgs e)
    {
      Process.Start("http://www.vendor.example");
    }

    private void bMDB_Click(object sender, RoutedEventArgs e)
    {
      Process.Start("http://www.product.example");
    }

    private void bMDBs_Click(object sender, RoutedEventArgs e)
    {
      Process.Start("mailto://support@product.example");
    }
  }
}
