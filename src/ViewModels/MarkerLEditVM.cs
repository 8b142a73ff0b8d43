/*
 * Holds the marker being edited and a VsetkyPolozky flag for WPF binding. Each setter raises
 * PropertyChanged only when the new value differs from the stored one, so assigning the same value
 * again stays silent.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.ComponentModel;
using MarkerDatabase.Models;

namespace MarkerDatabase.ViewModels
{
    public class MarkerLEditVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the handler into a local before the null check, so the check and the call use the
        /// same handler even if subscribers change in between.
        /// </summary>
        void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler myPropertyChangedHandler = PropertyChanged;
            if (myPropertyChangedHandler != null)
            {
                myPropertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _vsetkyPolozky;
        public bool VsetkyPolozky
        {
            get { return _vsetkyPolozky; }
            set {
                if (value != _vsetkyPolozky)
                {
                    _vsetkyPolozky = value;
                    NotifyPropertyChanged("VsetkyPolozky");
                }
            }
        }

        private MarkerLocal _aktML;
        public MarkerLocal aktML
        {
            get { return _aktML; }
            set {
                if(value != _aktML)
                {
                    _aktML = value;
                    NotifyPropertyChanged("aktML");
                }
            }
        }

    }
}
