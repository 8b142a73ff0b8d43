/*
 * Fetches the markers of one route from the web API and exposes them, sorted by rownumber, for WPF
 * binding. LoadDataCloud reads the route id from tuid, awaits Load_TC and stores the result in
 * lMarkeryC. Load_TC checks the stored cloud name and password, sends a GET with a Basic
 * authorization header and turns the JSON body into MarkerCloud objects. DataLoading is true while
 * the request runs: Load_TC lowers it once a response arrives, and the catch in LoadDataCloud
 * lowers it on other failures. Set tuid before calling LoadDataCloud.
 */
using MarkerDatabase.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.ComponentModel;
using Newtonsoft.Json;

namespace MarkerDatabase.ViewModels
{
    //Cloud markery ViewModel
    public class MarkeryCVm : INotifyPropertyChanged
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

        private ObservableCollection<MarkerCloud> _lMarkeryC;
        public ObservableCollection<MarkerCloud> lMarkeryC
        {
            // Each read builds a new collection sorted by rownumber, so items added to the
            // returned collection never reach the stored list, and two reads never return the same
            // instance.
            get { if (_lMarkeryC == null) return null; else return new ObservableCollection<MarkerCloud>(_lMarkeryC.OrderBy(p => p.rownumber)); }
            set
            {
                // This is a reference comparison, so assigning the same collection object again
                // raises no change notification.
                if (value != _lMarkeryC)
                {
                    _lMarkeryC = value;
                    NotifyPropertyChanged("lMarkeryC");
                }
            }
        }

        public string _nazovTrasy;
        public string nazovTrasy
        {
            get { return _nazovTrasy; }
            set
            {
                if (value != _nazovTrasy)
                {
                    _nazovTrasy = value;
                    NotifyPropertyChanged("nazovTrasy");
                }
            }
        }
        public Guid _tuid;
        public Guid tuid
        {
            get { return _tuid; }
            set
            {
                if (value != _tuid)
                {
                    _tuid = value;
                    NotifyPropertyChanged("tuid");
                }
            }
        }

        public MarkeryCVm()
        {
            // Starting with an empty list means bindings see an empty collection rather than null
            // before the first load.
            lMarkeryC = new ObservableCollection<MarkerCloud>();
        }
        /// <summary>
        /// Any failure, whether a missing login, an HTTP error or bad JSON, is shown as a message
        /// and leaves an empty list instead of the old one.
        /// </summary>
        public async void LoadDataCloud()
        {
            try
            {
                // Load_TC sets lMarkeryC to an empty list before it sends the request, so the view
                // is cleared while waiting. This assignment then replaces that list with the
                // downloaded markers.
                lMarkeryC = await Load_TC(tuid);
            }
            catch (Exception ee)
            {
                lMarkeryC = new ObservableCollection<MarkerCloud>();
                // A failure in GetAsync throws out of Load_TC before it resets the busy flag, so
                // the flag has to be lowered here.
                DataLoading = false;
                System.Windows.MessageBox.Show("ERROR: " + ee.Message);
            }
        }
        // Load markers from web service
        public async Task<ObservableCollection<MarkerCloud>> Load_TC(Guid tuidTrasy)
        {
            // This check runs before DataLoading is raised, so a missing login never leaves the
            // busy flag set.
            if (string.IsNullOrEmpty(App.VmParametre.CloudMeno) || string.IsNullOrEmpty(App.VmParametre.CloudHeslo))
            {
                throw new Exception("nie je zadane meno a heslo");
            }

            DataLoading = true;
            lMarkeryC = new ObservableCollection<MarkerCloud>();
            using (var http = new HttpClient())
            {
                // This is Basic authentication: the UTF-8 bytes of "name:password" are
                // Base64-encoded into the Authorization header that goes with every request from
                // this client.
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(App.VmParametre.CloudMeno + ":" + App.VmParametre.CloudHeslo);
                AuthenticationHeaderValue ahv = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                http.DefaultRequestHeaders.Authorization = ahv;
                http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // The route Guid is appended in its default string form, giving a path of the form
                // /api/markers/{guid} under App.server.
                var response = await http.GetAsync(new Uri(App.server + "/api/markers/" + tuidTrasy));

                if (response.IsSuccessStatusCode)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();
                    // The flag is lowered before deserialization, so if the JSON is malformed it
                    // throws with DataLoading already false.
                    DataLoading = false;
                    return JsonConvert.DeserializeObject<ObservableCollection<MarkerCloud>>(jsonString);
                }
                else
                {
                    DataLoading = false;
                    // A 401 response gets a message pointing to the name and password in the
                    // application parameters. Any other non-success status is reported by the name
                    // of its status code.
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new Exception("Nesprávne alebo nezadané meno a heslo v parametroch aplikácie.");
                    }
                    else
                    {
                        throw new Exception("WebApi call status code: " + response.StatusCode.ToString());
                    }
                }

            }



        }
    }
}
