/*
 * Lists, downloads and uploads file records through a web API, using HTTP Basic authentication
 * built from App.VmParametre.CloudMeno and CloudHeslo, and exposes the results and a loading flag
 * for data binding. Load_TC fetches the records for a prepoj/prepojid pair. LoadDataCloud stores
 * them in lSuboryC, while DownloadData returns them as a List. SaveFile2Local gets one file's
 * Base64 content through GetFileContent and writes it under App_Data\Subory. PostFileAsync reads
 * the matching local file back into the record and posts it. Both check their paths with
 * IsInsideFolder, and DataLoading is raised around each request so a view can show progress.
 */
using MarkerDatabase.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace MarkerDatabase.ViewModels
{
    public class SuboryCVm : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the event to a local first means a handler removed between the null check and
        /// the call cannot leave a null delegate to invoke.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        string _errorText;
        public string ErrorText
        {
            get { return _errorText; }
            set
            {
                // Each setter raises PropertyChanged only when the value actually differs, so
                // reassigning the same value does not refresh bindings.
                if (value != _errorText)
                {
                    _errorText = value;
                    NotifyPropertyChanged("ErrorText");
                }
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

        string _caption;
        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                if (value != _caption)
                {
                    _caption = value;
                    NotifyPropertyChanged("Caption");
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

        ObservableCollection<mySubor2Info> _lSuboryC;
        public ObservableCollection<mySubor2Info> lSuboryC
        {
            get
            {
                return _lSuboryC;
            }
            set
            {
                // This is a reference comparison, so assigning a new collection always notifies,
                // even an empty one; that is how the reset inside Load_TC reaches bound lists.
                if (value != _lSuboryC)
                {
                    _lSuboryC = value;
                    NotifyPropertyChanged("lSuboryC");
                }
            }
        }

        mySubor2Info _cSuborC;
        public mySubor2Info cSuborC
        {
            get
            {
                return _cSuborC;
            }
            set
            {
                if (value != _cSuborC)
                {
                    _cSuborC = value;
                    NotifyPropertyChanged("cSuborC");
                }
            }
        }

        /// <summary>
        /// These two raise no notification; LoadDataCloud reads them, so they must be set before it
        /// is called.
        /// </summary>
        public string prepoj { get; set; }
        public Guid prepojid { get; set; }

        public SuboryCVm()
        {
            lSuboryC = new ObservableCollection<mySubor2Info>();
            cSuborC = null;
        }

        /// <summary>
        /// Nothing awaits this method, so its failures end here. Errors leave an empty list and
        /// clear DataLoading, because Load_TC can throw before it resets the flag, for example when
        /// GetAsync itself fails.
        /// </summary>
        public async void LoadDataCloud()
        {
            try
            {
                // Load_TC has already replaced lSuboryC with an empty collection, so bound views
                // show a cleared list while the request runs and then this result.
                this.lSuboryC = await this.Load_TC(prepoj, prepojid);
            }
            catch (Exception)
            {
                this.lSuboryC = new ObservableCollection<mySubor2Info>();
                this.DataLoading = false;
            }
        }

        /// <summary>
        /// Returns the records as a List and gives an empty List on any error. Load_TC still sets
        /// lSuboryC to an empty collection, so calling this also clears the bound list.
        /// </summary>
        public async Task<List<mySubor2Info>> DownloadData(string prep, Guid pid)
        {
            List<mySubor2Info> ret = new List<mySubor2Info>();
            try
            {
                ObservableCollection<mySubor2Info> pom = await this.Load_TC(prep, pid);
                ret = pom.ToList<mySubor2Info>();
            }
            catch (Exception)
            {
                ret = new List<mySubor2Info>();
                this.DataLoading = false;
            }
            return ret;
        }

        private async Task<ObservableCollection<mySubor2Info>> Load_TC(string prepoj, Guid prepojid)
        {
            // With either credential empty this throws before DataLoading or lSuboryC is touched.
            if (String.IsNullOrEmpty(App.VmParametre.CloudMeno) || String.IsNullOrEmpty(App.VmParametre.CloudHeslo)) { throw new Exception("nie je zadane meno a heslo"); }
            this.DataLoading = true;

            this.lSuboryC = new ObservableCollection<mySubor2Info>();

            using (HttpClient http = new HttpClient())
            {
                // Basic authentication sends "name:password" as UTF-8 bytes in Base64; for name
                // "a" and password "b" the header value is "Basic YTpi".
                byte[] byteArray = Encoding.UTF8.GetBytes(App.VmParametre.CloudMeno + ":" + App.VmParametre.CloudHeslo);
                AuthenticationHeaderValue ahv = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                http.DefaultRequestHeaders.Authorization = ahv;

                http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // prepoj is inserted into the query as given, and prepojid uses the Guid default
                // form of 32 hex digits in 8-4-4-4-12 groups.
                HttpResponseMessage response = await http.GetAsync(new Uri(App.server + "/api/files/getFiles?prep=" + prepoj + "&pid=" + prepojid.ToString()));
                if (response.IsSuccessStatusCode)
                {
                    String jsonString = await response.Content.ReadAsStringAsync();
                    DataLoading = false;
                    // The body is expected to be a JSON array of records, deserialized directly
                    // into the collection returned to the caller.
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<mySubor2Info>>(jsonString);
                }
                else
                {
                    DataLoading = false;
                    // A 401 gets its own message; any other failure names the status, for example
                    // "WebApi call status code: NotFound".
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) { throw new Exception("Nesprávne alebo nezadané meno a heslo v parametroch aplikácie."); }
                    else
                        throw new Exception("WebApi call status code: " + response.StatusCode.ToString());
                }

            }

        }

        /// <summary>
        /// Same credential check and headers as Load_TC, but fetches one file by numeric id. The
        /// JSON response is a quoted string, and deserializing it to String unwraps it to the raw
        /// text that SaveFile2Local decodes as Base64.
        /// </summary>
        public async Task<String> GetFileContent(int suborID)
        {
            if (string.IsNullOrEmpty(App.VmParametre.CloudMeno) || string.IsNullOrEmpty(App.VmParametre.CloudHeslo)) { throw new Exception("nie je zadane meno a heslo"); }

            this.DataLoading = true;
            using (HttpClient http = new HttpClient())
            {
                byte[] byteArray = Encoding.UTF8.GetBytes(App.VmParametre.CloudMeno + ":" + App.VmParametre.CloudHeslo);
                AuthenticationHeaderValue ahv = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                http.DefaultRequestHeaders.Authorization = ahv;

                http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                HttpResponseMessage response = await http.GetAsync(new Uri(App.server + "/api/files/GetFileById2/" + suborID.ToString()));
                if (response.IsSuccessStatusCode)
                {
                    String jsonString = await response.Content.ReadAsStringAsync();
                    DataLoading = false;
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<String>(jsonString);
                }
                else
                {
                    DataLoading = false;
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) { throw new Exception("Nesprávne alebo nezadané meno a heslo v parametroch aplikácie."); }
                    else
                        throw new Exception("WebApi call status code: " + response.StatusCode.ToString());
                }

            }
        }

        /// <summary>
        /// Returns the full path written, or "" on any failure, including an invalid Base64 payload
        /// or an I/O error. The reason is appended to ErrorText instead of being thrown.
        /// </summary>
        public async Task<String> SaveFile2Local(mySubor2Info item, bool temp)
        {
            String fileData = "";
            try
            {
                fileData = await this.GetFileContent(item.id);
                byte[] file = Convert.FromBase64String(fileData);

                System.IO.MemoryStream ms1 = new System.IO.MemoryStream(file);

                string folderPath = AppDomain.CurrentDomain.BaseDirectory;
                String dataPath = @"App_Data\Subory";
                // With base directory C:\App\, prepoj "X" and fileName "a.png", the target is
                // C:\App\App_Data\Subory\X\a.png. With temp it becomes ...\Subory\Temp\X\a.png,
                // and a non-empty prepojid adds a folder named after the Guid before the file
                // name.
                if (temp) dataPath += @"\Temp";

                string path1 = System.IO.Path.Combine(folderPath, dataPath);
                string path2 = System.IO.Path.Combine(path1, item.prepoj);
                if (item.prepojid != Guid.Empty)
                    path2 = System.IO.Path.Combine(path2, item.prepojid.ToString());
                string path = System.IO.Path.Combine(path2, item.fileName);
                // Path.Combine returns a rooted second argument on its own, and ".." segments
                // climb out of the folder. Checking the normalized paths rejects a prepoj or
                // fileName that would land outside path1.
                if (!IsInsideFolder(path1, path2) || !IsInsideFolder(path1, path))
                    throw new Exception("neplatna cesta k suboru");
                if (!System.IO.Directory.Exists(path2))
                    System.IO.Directory.CreateDirectory(path2);

                System.IO.FileStream fs1;
                // Truncate empties an existing file so shorter content leaves no old bytes behind;
                // Create is used when no file exists yet.
                if (System.IO.File.Exists(path))
                    fs1 = new System.IO.FileStream(path, System.IO.FileMode.Truncate);
                else
                    fs1 = new System.IO.FileStream(path, System.IO.FileMode.Create);

                try { ms1.CopyTo(fs1); }
                finally { fs1.Close(); }

                ms1.Close();

                return path;
            }
            catch (Exception exc)
            {
                // Errors accumulate, each on a new line prefixed by CR LF and the item's popis; a
                // null ErrorText concatenates as empty.
                this.ErrorText = this.ErrorText + "\r\n" + item.popis + " - image - " + exc.Message;
                this.DataLoading = false;
                return "";
            }
        }

        /// <summary>
        /// Both paths are normalized with GetFullPath. The root gets exactly one trailing separator
        /// so a sibling folder sharing the prefix does not match: root C:\A\Subory\ does not prefix
        /// C:\A\Subory2\x. The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string root = System.IO.Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
            string full = System.IO.Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns true only for a success status code. Missing credentials, a bad path, an HTTP
        /// error or an exception all give false, and their reason is shown as a message.
        /// </summary>
        public async Task<bool> PostFileAsync(mySubor2Info item)
        {
            string errMessage = "";
            bool ret = false;

            try
            {
                if (String.IsNullOrEmpty(App.VmParametre.CloudMeno) || String.IsNullOrEmpty(App.VmParametre.CloudHeslo)) { throw new Exception("nie je zadane meno a heslo"); }

                // Builds the same path as SaveFile2Local without the Temp option, so a file saved
                // with temp false is the one read back here.
                string folderPath = AppDomain.CurrentDomain.BaseDirectory;
                String dataPath = @"App_Data\Subory";

                string path1 = System.IO.Path.Combine(folderPath, dataPath);
                string path2 = System.IO.Path.Combine(path1, item.prepoj);
                if (item.prepojid != Guid.Empty)
                    path2 = System.IO.Path.Combine(path2, item.prepojid.ToString());
                string path = System.IO.Path.Combine(path2, item.fileName);
                if (!IsInsideFolder(path1, path2) || !IsInsideFolder(path1, path))
                    throw new Exception("neplatna cesta k suboru");

                // If no local file exists, item.fileContent keeps whatever value it already had
                // and the post still goes out.
                if (System.IO.File.Exists(path))
                {
                    System.IO.FileStream fs = System.IO.File.OpenRead(path);
                    System.IO.MemoryStream stream = new System.IO.MemoryStream();
                    try { fs.CopyTo(stream); }
                    finally { fs.Close(); }
                    byte[] fileData = stream.ToArray();
                    // The caller's item object is modified, and the Base64 content stays on it
                    // after the call.
                    item.fileContent = Convert.ToBase64String(fileData);
                }

                this.DataLoading = true;
                using (HttpClient http = new HttpClient())
                {
                    byte[] byteArray = Encoding.UTF8.GetBytes(App.VmParametre.CloudMeno + ":" + App.VmParametre.CloudHeslo);
                    AuthenticationHeaderValue ahv = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                    http.DefaultRequestHeaders.Authorization = ahv;

                    http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    // The whole item is serialized, including fileContent, so the file travels
                    // inside the JSON body.
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(item);
                    var content = new StringContent(json, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await http.PostAsync(new Uri(App.server + "/api/files"), content);
                    if (response.IsSuccessStatusCode)
                    {
                        ret = true;
                    }
                    else
                    {
                        errMessage = response.ReasonPhrase;
                    }
                }

            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
            }

            // Reached on every path, including errors thrown before DataLoading was set, so the
            // flag always ends false here.
            this.DataLoading = false;
            if (!ret) System.Windows.MessageBox.Show("ERROR: " + item.fileName + " " + errMessage);
            return ret;
        }
    }
}
