/*
 * Holds a route's markers for an update view, along with busy, loaded and LastRead values for
 * binding. Here lMarkeryL returns the stored collection itself, so edits made through it are kept.
 * Filtruj re-sorts the markers by replacing the whole collection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.ComponentModel;

using MarkerDatabase.Models;

namespace MarkerDatabase.ViewModels
{
    // ViewModel trate pre update
    public class MarkerySML : INotifyPropertyChanged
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
            // Returns the stored collection, not a copy, so changes made through the binding stay
            // in it.
            get { return _lMarkeryL; }
            set
            {
                if (value != _lMarkeryL)
                {
                    _lMarkeryL = value;
                    NotifyPropertyChanged("lMarkeryL");
                }
            }
        }

        private string _lastRead;
        public string LastRead
        {
            get { return _lastRead; }
            set
            {
                if (value != _lastRead)
                {
                    _lastRead = value;
                    NotifyPropertyChanged("LastRead");
                }
            }
        }

        public void Filtruj()
        {
            // Replaces the list with a new copy ordered by rownumber. Since the new copy is always
            // a different object, lMarkeryL is always raised and bindings pick up the new order.
            // It needs a non-null list, which the constructor provides.
            lMarkeryL = new ObservableCollection<MarkerLocal>(_lMarkeryL.OrderBy(o => o.rownumber));
        }


        public MarkerySML()
        {
            // Starts empty so Filtruj and bindings have a collection before any markers are
            // assigned.
            lMarkeryL = new ObservableCollection<MarkerLocal>();
        }
    }
}
