/*
 * Holds the file record being edited and a newFile string for WPF binding. Each setter raises
 * PropertyChanged only when the value actually changes.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.ComponentModel;
using MarkerDatabase.Models;

namespace MarkerDatabase.ViewModels
{
    public class SuborLEditVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Reads the event into a local once, so the null check and the call use the same handler.
        /// </summary>
        void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler myPropertyChangedHandler = PropertyChanged;
            if (myPropertyChangedHandler != null)
            {
                myPropertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _newFile;
        public string newFile
        {
            get { return _newFile; }
            set {
                if(_newFile != value)
                {
                    _newFile = value;
                    NotifyPropertyChanged("newFile");
                }
            }
        }
        private Subor _aktSub;
        public Subor aktSub
        {
            get { return _aktSub; }
            set {
                if(_aktSub != value)
                {
                    _aktSub = value;
                    NotifyPropertyChanged("aktSub");
                }
            }
        }
    }
}
