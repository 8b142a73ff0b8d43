/*
 * Holds the local route list, the project list and the selected route for data binding. Load_TL
 * reads routes and projects from LocalData and copies project fields onto each TrasaLocal2. It
 * also derives showMap from the route's colour and groups the routes under their projects.
 * ZmenTrasu changes the selection and pushes the route name, the mamTrasu flag and a localid to
 * App.VmMarkeryL, which reloads its data; mamTrasu also drives btnBackground.
 */
using MarkerDatabase.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace MarkerDatabase.ViewModels
{
    public class TrasyLVm : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        bool _DataLoaded;
        public bool IsDataLoaded
        {
            get { return _DataLoaded; }
            set
            {
                if (value != _DataLoaded)
                {
                    _DataLoaded = value;
                    NotifyPropertyChanged("IsDataLoaded");
                }
            }
        }

        bool _DataLoading;
        public bool DataLoading
        {
            get
            {
                return _DataLoading;
            }
            set
            {
                if (value != _DataLoading)
                {
                    _DataLoading = value;
                    NotifyPropertyChanged("DataLoading");
                }
            }
        }

        ObservableCollection<TrasaLocal2> _lTrasyL;
        public ObservableCollection<TrasaLocal2> lTrasyL
        {
            get
            {
                return _lTrasyL;
            }
            set
            {
                if (value != _lTrasyL)
                {
                    _lTrasyL = value;
                    NotifyPropertyChanged("lTrasyL");
                }
            }
        }

        TrasaLocal2 _cTrasaL;
        public TrasaLocal2 cTrasaL
        {
            get
            {
                return _cTrasaL;
            }
            set
            {
                if (value != _cTrasaL)
                {
                    _cTrasaL = value;
                    NotifyPropertyChanged("cTrasaL");
                }
            }
        }

        bool _mamTrasu;
        public bool mamTrasu
        {
            get
            {
                return _mamTrasu;
            }
            set
            {
                if (value != _mamTrasu)
                {
                    _mamTrasu = value;
                    NotifyPropertyChanged("mamTrasu");
                    // btnBackground has no setter and is computed from mamTrasu, so its change has
                    // to be announced here for bindings to re-read it.
                    NotifyPropertyChanged("btnBackground");
                }
            }
        }

        ObservableCollection<Project> _lProjekty;
        public ObservableCollection<Project> lProjekty
        {
            get
            {
                return _lProjekty;
            }
            set
            {
                if (value != _lProjekty)
                {
                    _lProjekty = value;
                    NotifyPropertyChanged("lProjekty");
                }
            }
        }

        /// <summary>
        /// A new brush is built on each read: white when mamTrasu is true, otherwise grey (161,
        /// 161, 161).
        /// </summary>
        public Brush btnBackground
        {
            get
            {
                if (this.mamTrasu)
                    return new SolidColorBrush(Colors.White);
                else
                    return new SolidColorBrush(Color.FromRgb(161, 161, 161));
            }
        }

        /// <summary>
        /// Raises the notification without replacing the collection, so bindings re-read the same
        /// lTrasyL, and then asks App.pLinesL to refresh its list.
        /// </summary>
        public void RefreshTrasyL()
        {
            NotifyPropertyChanged("lTrasyL");
            App.pLinesL.RefreshList();
        }

        /// <summary>
        /// A route selects it and loads that route's localid in App.VmMarkeryL. Null clears the
        /// selection and the name and loads with 0 instead.
        /// </summary>
        public void ZmenTrasu(TrasaLocal2 newTrasaL)
        {
            if (newTrasaL != null)
            {
                this.cTrasaL = newTrasaL;
                this.mamTrasu = true;

                App.VmMarkeryL.nazovTrasy = App.VmTrasyL.cTrasaL.tracename;
                App.VmMarkeryL.mamTrasu = true;
                App.VmMarkeryL.LoadDataLocal(App.VmTrasyL.cTrasaL.localid);
            }
            else
            {
                this.cTrasaL = null;
                this.mamTrasu = false;

                App.VmMarkeryL.mamTrasu = false;
                App.VmMarkeryL.nazovTrasy = "";

                App.VmMarkeryL.LoadDataLocal(0);
            }

        }

        public TrasyLVm()
        {
            lTrasyL = new ObservableCollection<TrasaLocal2>();
            lProjekty = new ObservableCollection<Project>();
        }

        /// <summary>
        /// Load_TL handles its own errors with a message box, so this catch only covers exceptions
        /// that escape it.
        /// </summary>
        public async void LoadDataLocal()
        {
            try
            {
                await this.Load_TL();
            }
            catch (Exception)
            {
                this.lTrasyL = new ObservableCollection<TrasaLocal2>();
            }
        }


        /// <summary>
        /// Always returns true, even after an error; on failure the message is shown and lTrasyL
        /// and lProjekty keep their previous collections.
        /// </summary>
        public async Task<bool> Load_TL()
        {
            try
            {


                DataLoading = true;
                List<TrasaLocal> tlPom = LocalData.GetTrasy();
                List<Project> plPom = LocalData.GetProjekty();

                List<TrasaLocal2> lRet = new List<TrasaLocal2>();

                foreach (TrasaLocal tl in tlPom)
                {
                    TrasaLocal2 tl2 = new TrasaLocal2(tl);
                    // Routes are matched to projects by puid. A project found only through
                    // GetProjekt is added to plPom, so later routes of that project match here and
                    // it gets its trasy list below.
                    Project pr = plPom.FirstOrDefault(p => p.puid == tl.puid);
                    // If GetProjekt also returns null, the route is kept but no project fields are
                    // copied onto it.
                    if (pr == null)
                    {
                        pr = LocalData.GetProjekt(tl.puid); //verejny projekt, ktory nie je v mojich projektoch
                        if (pr != null)
                        {
                            tl2.puid = pr.puid;
                            tl2.pid = pr.id;
                            tl2.pname = pr.name;
                            tl2.pdesc = pr.desc;
                            tl2.padmin = pr.admin;
                            // The suffix is added after tl2.pdesc was copied, so the route keeps
                            // the plain description while the project list shows "desc from:
                            // admin".
                            pr.desc = pr.desc + " from: " + pr.admin;
                            plPom.Add(pr);
                        }
                    }
                    else
                    {
                        tl2.puid = pr.puid;
                        tl2.pid = pr.id;
                        tl2.pname = pr.name;
                        tl2.pdesc = pr.desc;
                        tl2.padmin = pr.admin;
                    }
                    tl2.mapColor = tl.mapColor;
                    Color? c = tl2.mapColor;
                    // Transparent or no colour marks a route hidden on the map; it gets a colour
                    // when it is shown.
                    if (c == null || c == Colors.Transparent)
                        tl2.showMap = false;
                    else
                        tl2.showMap = true;
                    lRet.Add(tl2);
                }

                foreach (Project pl in plPom)
                {
                    // Each project's trasy is rebuilt from routes with the same puid; a route
                    // whose puid matches no project appears only in lTrasyL.
                    pl.trasy = new ObservableCollection<TrasaLocal2>(lRet.Where(t => t.puid == pl.puid).ToList());
                }

                // Both collections are assigned only after they are fully built, so bindings never
                // see a partly filled list.
                this.lTrasyL = new ObservableCollection<TrasaLocal2>(lRet);
                this.lProjekty = new ObservableCollection<Project>(plPom);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            DataLoading = false;
            return true;
        }
    }
}
