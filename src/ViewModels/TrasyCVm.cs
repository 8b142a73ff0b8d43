/*
 * Fetches routes and projects from a cloud web API, attaches each route's markers, and groups the
 * routes under their projects for binding. It also uploads a local route together with its project
 * and markers. LoadDataCloud drives the read path by calling Load_TC, then Load_PC, then the
 * marker view model once per route. PosliTrasu drives the write path through a series of POST or
 * PUT calls. Each request builds a new HttpClient with Basic authentication from App.VmParametre
 * against App.server, and all methods share and toggle DataLoading. The public methods report
 * failures in a message box and return false instead of throwing.
 */
using MarkerDatabase.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace MarkerDatabase.ViewModels
{
    /// <summary>
    /// Setters compare with != and raise PropertyChanged only on a change, so assigning the same
    /// collection instance again does not refresh bound views.
    /// </summary>
    public class TrasyCVm : INotifyPropertyChanged
    {
        private bool _DataLoaded;
        private bool _DataLoading;
        private ObservableCollection<TrasaCloud2> _lTrasyC;
        private ObservableCollection<ProjectCloud> _lProjektyC;
        private ObservableCollection<Project3> _lProjekty3;
        private TrasaCloud2 _cTrasaC;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null check covers the time before any view has subscribed; the names passed in must
        /// match the property names exactly or bindings will not update.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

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
        /// <summary>
        /// LoadDataCloud replaces this collection wholesale, so bound views follow it through this
        /// setter's notification and not through collection events on the old instance.
        /// </summary>
        public ObservableCollection<TrasaCloud2> lTrasyC
        {
            get { return _lTrasyC; }
            set
            {
                if (value != _lTrasyC)
                {
                    _lTrasyC = value;
                    NotifyPropertyChanged("lTrasyC");
                }
            }
        }
        public ObservableCollection<ProjectCloud> lProjektyC
        {
            get { return _lProjektyC; }
            set
            {
                if (value != _lProjektyC)
                {
                    _lProjektyC = value;
                    NotifyPropertyChanged("lProjektyC");
                }
            }
        }
        /// <summary>
        /// Unlike the other lists, LoadDataCloud keeps this instance and clears and refills it, so
        /// views see the regrouping through ObservableCollection item events.
        /// </summary>
        public ObservableCollection<Project3> lProjekty3
        {
            get { return _lProjekty3; }
            set
            {
                if (value != _lProjekty3)
                {
                    _lProjekty3 = value;
                    NotifyPropertyChanged("lProjekty3");
                }
            }
        }
        public TrasaCloud2 cTrasaC
        {
            get { return _cTrasaC; }
            set
            {
                if (value != _cTrasaC)
                {
                    _cTrasaC = value;
                    NotifyPropertyChanged("cTrasaC");
                }
            }
        }

        /// <summary>
        /// The collections start empty rather than null, so bindings have something to enumerate
        /// before the first load.
        /// </summary>
        public TrasyCVm()
        {
            lTrasyC = new ObservableCollection<TrasaCloud2>();
            cTrasaC = null;
            lProjektyC = new ObservableCollection<ProjectCloud>();
            lProjekty3 = new ObservableCollection<Project3>();
        }
        /// <summary>
        /// Loads routes first, then projects, then the markers of each route, and finally groups
        /// the routes under their projects. Any exception is shown as a message and gives false.
        /// </summary>
        public async Task<bool> LoadDataCloud()
        {
            try
            {
                // Routes and projects must both be loaded before the grouping below, which filters
                // the routes by each project's puid.
                lTrasyC = await Load_TC();
                lProjektyC = await Load_PC();
                // Set again here because Load_PC has already reset the flag to false, and the
                // marker loading that follows can take a while.
                DataLoading = true;
                foreach (TrasaCloud2 tc2 in lTrasyC)
                {
                    // One awaited call per route, in sequence, so 30 routes mean 30 requests. If
                    // any call throws, the loop stops and control jumps to the catch, and
                    // lProjekty3 keeps its previous grouping because the Clear below is never
                    // reached.
                    tc2.markery = await App.VmMarkeryC.Load_TC(tc2.tuid);
                }
                lProjekty3.Clear();
                foreach (ProjectCloud pc in lProjektyC)
                {
                    Project3 p3 = new Project3(pc);
                    // A route appears under every project whose puid equals its own; a route whose
                    // puid matches no project ends up in no Project3. For example, with projects A
                    // and B and routes whose puid values are A, A and C, A gets two routes, B gets
                    // none and the third route is dropped from the grouping.
                    p3.trasy = new ObservableCollection<TrasaCloud2>(lTrasyC.Where(w => w.puid == pc.puid).ToList());
                    lProjekty3.Add(p3);
                }
                DataLoading = false;
            }
            catch (Exception esc)
            {
                DataLoading = false;
                // The exception may come from inside the marker view model's Load_TC, which could
                // leave that model's flag set, so it is cleared here as well.
                App.VmMarkeryC.DataLoading = false;
                MessageBox.Show("ERROR: " + esc.Message);
                return false;
            }
            return true;
        }
        private async Task<ObservableCollection<TrasaCloud2>> Load_TC()
        {
            // The check runs before any request is made; the exception it raises is caught in
            // LoadDataCloud and shown as a message.
            if (String.IsNullOrEmpty(App.VmParametre.CloudMeno) || String.IsNullOrEmpty(App.VmParametre.CloudHeslo))
            {
                throw new Exception("nie je zadane meno a heslo");
            }
            DataLoading = true;
            // Assigning an empty collection raises a change, so bound lists go blank while the
            // request runs; LoadDataCloud then assigns the returned collection.
            lTrasyC = new ObservableCollection<TrasaCloud2>();
            using (var http = new HttpClient())
            {
                // Basic credentials are the UTF-8 bytes of "name:password" encoded as Base64; for
                // example "u:p" becomes the header value "Basic dTpw".
                byte[] byteArray = Encoding.UTF8.GetBytes(App.VmParametre.CloudMeno + ":" + App.VmParametre.CloudHeslo);
                AuthenticationHeaderValue ahv = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                http.DefaultRequestHeaders.Authorization = ahv;
                http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // A 20 minute timeout allows for large responses; the default of 100 seconds would
                // otherwise cancel them.
                http.Timeout = TimeSpan.FromMinutes(20);
                var response = await http.GetAsync((new Uri(App.server + "/api/lines")));
                if (response.IsSuccessStatusCode)
                {
                    String jsonString = await response.Content.ReadAsStringAsync();
                    DataLoading = false;
                    return JsonConvert.DeserializeObject<ObservableCollection<TrasaCloud2>>(jsonString);
                }
                else
                {
                    DataLoading = false;
                    // A 401 response gets its own message about the credentials; every other
                    // failing status reports only its status code.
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
        /// <summary>
        /// Works the same way as Load_TC, but reads /api/projects into a project collection and
        /// blanks lProjektyC while the request runs.
        /// </summary>
        private async Task<ObservableCollection<ProjectCloud>> Load_PC()
        {
            if (String.IsNullOrEmpty(App.VmParametre.CloudMeno) || String.IsNullOrEmpty(App.VmParametre.CloudHeslo))
            {
                throw new Exception("nie je zadane meno a heslo");
            }
            DataLoading = true;
            lProjektyC = new ObservableCollection<ProjectCloud>();
            using (var http = new HttpClient())
            {
                byte[] byteArray = Encoding.UTF8.GetBytes(App.VmParametre.CloudMeno + ":" + App.VmParametre.CloudHeslo);
                AuthenticationHeaderValue ahv = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                http.DefaultRequestHeaders.Authorization = ahv;
                http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                http.Timeout = TimeSpan.FromMinutes(20);
                var response = await http.GetAsync((new Uri(App.server + "/api/projects")));
                if (response.IsSuccessStatusCode)
                {
                    String jsonString = await response.Content.ReadAsStringAsync();
                    DataLoading = false;
                    return JsonConvert.DeserializeObject<ObservableCollection<ProjectCloud>>(jsonString);
                }
                else
                {
                    DataLoading = false;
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

        /// <summary>
        /// Posts the route's project if one exists locally, then the route, asking before
        /// overwriting it if it already exists, then all markers in one request. Returns true only
        /// if the route and the markers both succeed.
        /// </summary>
        public async Task<bool> PosliTrasu(TrasaLocal trasa, List<MarkerLocal> lMarkers)
        {
            try
            {
                if (String.IsNullOrEmpty(App.VmParametre.CloudMeno) || String.IsNullOrEmpty(App.VmParametre.CloudHeslo))
                {
                    throw new Exception("nie je zadane meno a heslo");
                }
                DataLoading = true;
                using (var client = new HttpClient())
                {
                    byte[] byteArray = Encoding.UTF8.GetBytes(App.VmParametre.CloudMeno + ":" + App.VmParametre.CloudHeslo);
                    AuthenticationHeaderValue ahv = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                    client.DefaultRequestHeaders.Authorization = ahv;
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    Uri trasaUri = null;

                    // Returns null when no local project has the route's puid, and the project
                    // upload is then skipped; more than one match throws, and the outer catch
                    // reports it.
                    Project proj = App.VmTrasyL.lProjekty.SingleOrDefault(p => p.puid == trasa.puid);
                    if (proj != null)
                    {
                        var respP = await client.PostAsJsonAsync(new Uri(App.server + "/api/projects"), proj);
                        // A failed project upload only shows a warning; the route and marker
                        // uploads still go ahead.
                        if (respP.StatusCode != HttpStatusCode.OK && respP.StatusCode != HttpStatusCode.Created)
                        {
                            String pom = await respP.Content.ReadAsStringAsync();
                            // A body that is not JSON, such as plain text or an HTML error page,
                            // stays text, so the message is still shown.
                            object content = pom;
                            try { content = JsonConvert.DeserializeObject(pom); }
                            catch (JsonException) { }
                            MessageBox.Show("ERROR: " + respP.StatusCode.ToString() + " " + pom);
                        }
                        
                    }

                    var response = await client.PostAsJsonAsync(new Uri(App.server + "/api/lines"), trasa);

                    DataLoading = false;
                    if (response.IsSuccessStatusCode)
                    {
                        // On success the server's Location header, pointing to the created route,
                        // is kept.
                        trasaUri = response.Headers.Location;
                    }
                    else
                    {
                        // A 409 response means the route already exists, so the user may overwrite
                        // it with a PUT to /api/lines/{tuid}. Answering No returns false without
                        // uploading any markers.
                        if (response.StatusCode == HttpStatusCode.Conflict)
                        {
                            if (MessageBox.Show("Line already exists in Cloud database, overwrite it ?", "Marker locator", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                response = await client.PutAsJsonAsync(new Uri(App.server +
                                "/api/lines/" + trasa.tuid.ToString()), trasa);
                                if (!response.IsSuccessStatusCode)
                                {
                                    MessageBox.Show("ERROR: " + response.StatusCode.ToString() + " " + response.ReasonPhrase);
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            MessageBox.Show("ERROR: " + response.StatusCode.ToString() + " " + response.ReasonPhrase);
                            return false;
                        }
                    }


                    // DataLoading was cleared after the route request and is set again for the
                    // marker upload.
                    DataLoading = true;

                    List<MarkerCloud> lmc = new List<MarkerCloud>();
                    foreach (MarkerLocal ml in lMarkers)
                    {
                        // Each local marker is copied into a MarkerCloud, with 0 passed for the
                        // first and fourth constructor arguments.
                        MarkerCloud mc = new MarkerCloud(0, ml.muid, ml.tuid, 0, ml.trasa, ml.rownumber, ml.markerid,
                            ml.markerdesc, ml.gpsdlzka, ml.gpssirka, ml.advancedtext, ml.lastmodify, ml.depth, ml.depth2);
                        lmc.Add(mc);
                    }

                    // All markers go in a single request; an empty list is sent as an empty JSON
                    // array.
                    var respm = await client.PostAsJsonAsync(new Uri(App.server + "/api/markers"), lmc);
                    DataLoading = false;
                    if (!respm.IsSuccessStatusCode)
                    {
                        MessageBox.Show("ERROR: " + respm.StatusCode.ToString() + " " + respm.ReasonPhrase);
                        return false;
                    }
                }
                return true;
            }

            catch (Exception esc)
            {
                // Also reached when lMarkers is null, because the foreach above then throws, and
                // the user sees the exception message.
                DataLoading = false;
                MessageBox.Show("ERROR: " + esc.Message);
                return false;
            }
        }
    }
}
