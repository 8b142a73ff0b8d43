/*
 * Lists the files stored locally for a line and for a marker, each in its own list with its own
 * selection, and builds the disk path of a file. Set prepojidL or prepojidM first, then call
 * LoadDataL or LoadDataM. Both go through Load_Local, which reads the matching records from local
 * storage. The two lists share the DataLoading and IsDataLoaded flags. GetFileName maps a record
 * to its file under the application's App_Data\Subory folder.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;

using MarkerDatabase.Models;

namespace MarkerDatabase.ViewModels
{
    public class SuboryLVm : INotifyPropertyChanged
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

        private ObservableCollection<Subor> _lSuboryLL;
        public ObservableCollection<Subor> lSuboryLL
        {
            get { return _lSuboryLL; }
            set
            {
                if (value != _lSuboryLL)
                {
                    _lSuboryLL = value;
                    NotifyPropertyChanged("lSuboryLL");
                }
            }
        }
        private Subor _cSuborLL;
        public Subor cSuborLL
        {
            get { return _cSuborLL; }
            set
            {
                if (value != _cSuborLL)
                {
                    _cSuborLL = value;
                    NotifyPropertyChanged("cSuborLL");
                }
            }
        }
        private ObservableCollection<Subor> _lSuboryLM;
        public ObservableCollection<Subor> lSuboryLM
        {
            get { return _lSuboryLM; }
            set
            {
                if (value != _lSuboryLM)
                {
                    _lSuboryLM = value;
                    NotifyPropertyChanged("lSuboryLM");
                }
            }
        }
        private Subor _cSuborLM;
        public Subor cSuborLM
        {
            get { return _cSuborLM; }
            set
            {
                if (value != _cSuborLM)
                {
                    _cSuborLM = value;
                    NotifyPropertyChanged("cSuborLM");
                }
            }
        }
        /// <summary>
        /// A plain property with no notification. LoadDataL reads it, so set it before calling
        /// LoadDataL.
        /// </summary>
        public Guid prepojidL { get; set; }
        private string _lineName;
        public string LineName
        {
            get { return _lineName; }
            set
            {
                if (value != _lineName)
                {
                    _lineName = value;
                    NotifyPropertyChanged("LineName");
                }
            }
        }
        /// <summary>
        /// A plain property with no notification. LoadDataM reads it, so set it before calling
        /// LoadDataM.
        /// </summary>
        public Guid prepojidM { get; set; }
        private string _markerId;
        public string MarkerID
        {
            get { return _markerId; }
            set
            {
                if (value != _markerId)
                {
                    _markerId = value;
                    NotifyPropertyChanged("MarkerID");
                }
            }
        }

        public SuboryLVm()
        {
            // Both lists start empty with nothing selected, so bindings never see null before a
            // load.
            lSuboryLL = new ObservableCollection<Subor>(); cSuborLL = null;
            lSuboryLM = new ObservableCollection<Subor>(); cSuborLM = null;
        }

        public async void LoadDataL()
        {
            try
            {
                lSuboryLL = await Load_Local("LINE", prepojidL);
            }
            catch (Exception ee)
            {
                // A failed read leaves an empty list rather than the files of the previous line.
                lSuboryLL = new ObservableCollection<Subor>();
            }
        }
        public async void LoadDataM()
        {
            try
            {
                lSuboryLM = await Load_Local("MARKER", prepojidM);
            }
            catch (Exception ee)
            {
                // A failed read leaves an empty list rather than the files of the previous marker.
                lSuboryLM = new ObservableCollection<Subor>();
            }
        }
        /// <summary>
        /// There is no await in this method, so it runs synchronously. Records are selected by
        /// passing the id's string form to the local store.
        /// </summary>
        private async Task<ObservableCollection<Subor>> Load_Local(string prepoj, Guid prepojid)
        {
            DataLoading = true;

            ObservableCollection<Subor> ret = new ObservableCollection<Subor>(LocalData.GetSubory(prepojid.ToString()));
            DataLoading = false;
            // IsDataLoaded is set to true here and is never set back to false in this class, so it
            // stays true after the first successful load of either list.
            IsDataLoaded = true;
            return ret;

        }

        public string GetFileName(Subor item)
        {
            string sRes = "";
            if (item != null)
            {
                // Paths are built from the application base directory, not from the current
                // working directory.
                string appDir = AppDomain.CurrentDomain.BaseDirectory;
                string folder = Path.Combine(appDir, "App_Data\\Subory");
                string folder2 = Path.Combine(folder, item.prepoj);
                // A record with an empty prepojid sits directly under its prepoj folder. For
                // example, prepoj "LINE" with an id gives
                // ...\App_Data\Subory\LINE\<id>\<fileName>, while with Guid.Empty it gives
                // ...\App_Data\Subory\LINE\<fileName>.
                if (item.prepojid != Guid.Empty)
                    folder2 = Path.Combine(folder2, item.prepojid.ToString());

                sRes = Path.Combine(folder2, item.fileName);
            }
            // Returns an empty string for a null item.
            return sRes;
        }
    }
}
