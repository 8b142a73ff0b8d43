/*
 * Loads the markers of one route from the local database and exposes them for WPF binding, both as
 * a sorted list and as a filterable view. Assigning lMarkeryL is the central step: it announces
 * the list and markersCount, then calls Filtruj, which makes bindings re-read Itemlist. Itemlist
 * is a fresh view over a copy sorted by rownumber and filtered by marker description. Route state
 * in nazovTrasy and mamTrasu drives a filter reset and the button brush. LoadDataLocal is the
 * entry point; it wraps Load_TL and tracks IsDataLoaded.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.ComponentModel;

using Microsoft.Maps.MapControl.WPF;
using MarkerDatabase.Models;
using System.Windows.Data;
using System.Windows.Media;

namespace MarkerDatabase.ViewModels
{
    // ViewModel zoznamu markerov
    public class MarkeryLVm : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler myPropertyChangedHandler = PropertyChanged;
            if (myPropertyChangedHandler != null)
            {
                myPropertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _DataLoaded;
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
            get { return _DataLoading; }
            set
            {
                if (value != _DataLoading)
                {
                    _DataLoading = value;
                    NotifyPropertyChanged("DataLoading");
                }
            }
        }

        private ObservableCollection<MarkerLocal> _lMarkeryL;
        public ObservableCollection<MarkerLocal> lMarkeryL
        {
            // Returns a new copy sorted by rownumber on every read, so changes to the returned
            // collection do not reach the stored list.
            get { if (_lMarkeryL == null) return null; else return new ObservableCollection<MarkerLocal>(_lMarkeryL.OrderBy(o => o.rownumber)); }
            set
            {
                if (value != _lMarkeryL)
                {
                    _lMarkeryL = value;
                    NotifyPropertyChanged("lMarkeryL");
                    NotifyPropertyChanged("markersCount");
                    // Rebuilds Itemlist over the new markers, using the current filter text.
                    Filtruj();
                }
            }
        }

        /// <summary>
        /// Nothing is rebuilt here. Raising the Itemlist notification makes bindings call its
        /// getter again. Call this after changing filter, because the filter setter does not.
        /// </summary>
        public void Filtruj()
        {
            NotifyPropertyChanged("Itemlist");
        }
        public ICollectionView Itemlist
        {
            get
            {
                // Each read creates a new CollectionViewSource, so every view is independent and
                // wraps a sorted snapshot from the lMarkeryL getter rather than the stored list.
                var collectionViewSource = new CollectionViewSource { Source = lMarkeryL };
                ICollectionView itemlist = collectionViewSource.View;
                try
                {
                    if (!string.IsNullOrEmpty(filter))
                    {
                        // Matches a substring regardless of case by upper-casing both sides. For
                        // example, filter "ab" keeps a marker whose markerdesc is "Cabin". A null
                        // or empty filter leaves the view unfiltered.
                        itemlist.Filter = item => ((MarkerLocal)item).markerdesc.ToUpper().Contains(filter.ToUpper());
                    }
                }
                catch { }
                return itemlist;
            }
        }

        private string _filter;
        public string filter
        {
            get { return _filter; }
            set
            {
                if (value != _filter)
                {
                    _filter = value;
                    NotifyPropertyChanged("filter");
                }
            }
        }

        public int markersCount
        {
            // Counts the stored, unfiltered list, so the number does not change when filter
            // changes.
            get { if (_lMarkeryL == null) return 0; else return _lMarkeryL.Count; }
        }

        private MarkerLocal _cMarkerL;
        public MarkerLocal cMarkerL
        {
            get { return _cMarkerL; }
            set
            {
                if (value != _cMarkerL)
                {
                    _cMarkerL = value;
                    NotifyPropertyChanged("cMarkerL");
                }
            }
        }

        private string _nazovTrasy;
        public string nazovTrasy
        {
            get { return _nazovTrasy; }
            set
            {
                if (value != _nazovTrasy)
                {
                    _nazovTrasy = value;
                    NotifyPropertyChanged("nazovTrasy");
                    // Choosing another route clears the filter text.
                    filter = "";
                }
            }
        }

        private bool _mamTrasu;
        public bool mamTrasu
        {
            get { return _mamTrasu; }
            set
            {
                if (value != _mamTrasu)
                {
                    _mamTrasu = value;
                    NotifyPropertyChanged("mamTrasu");
                    // btnBackground is computed from mamTrasu, so its change is announced as well.
                    NotifyPropertyChanged("btnBackground");
                }
            }
        }
        public Brush btnBackground
        {
            get
            {
                // Returns white when a route is chosen and a mid gray (161, 161, 161) otherwise. A
                // new brush is created on each read.
                if (mamTrasu)
                    return new SolidColorBrush(Colors.White);
                else
                    return new SolidColorBrush(Color.FromRgb(161, 161, 161));
            }
        }

        private Brush _mapBackground = null;
        public Brush mapBackground
        {
            get { return _mapBackground; }
            set
            {
                // There is no equality check here, so every assignment raises mapBackground, even
                // when the brush is the same.
                _mapBackground = value;
                NotifyPropertyChanged("mapBackground");
            }
        }




        public MarkeryLVm()
        {
            lMarkeryL = new ObservableCollection<MarkerLocal>();
        }
        public async void LoadDataLocal(long trasaid)
        {
            try
            {
                // Reset before loading so bindings see false while the load runs and after a
                // failure. It becomes true only after Load_TL returns.
                IsDataLoaded = false;
                await Load_TL(trasaid);
                IsDataLoaded = true;
            }
            catch (Exception ee)
            {
                // On failure the list is replaced by an empty one. Because this goes through the
                // setter, the count and Itemlist are cleared too.
                lMarkeryL = new ObservableCollection<MarkerLocal>();
            }
        }
        //  Nacitava markery z internej databazy
        public async Task<bool> Load_TL(long trasaid)
        {
            // There is no await in this method, so it runs synchronously and finishes before its
            // task is returned. DataLoading goes true and back to false within the same call.
            DataLoading = true;

            // Goes through the lMarkeryL setter, so the count and Itemlist are refreshed with the
            // new markers.
            lMarkeryL = new ObservableCollection<MarkerLocal>(LocalData.GetMarkery(trasaid));
            DataLoading = false;
            return true;
        }

    }

}
