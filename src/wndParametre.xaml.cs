/*
 * Login dialog for the cloud account, bound to the shared App.VmParametre. The login button sends
 * the typed name and password as HTTP Basic credentials to the server's users endpoint, and a
 * successful reply refreshes the local user cache. Any exception during the call falls back to
 * that cache, so a user who logged in before can still sign in without the server. On success the
 * dialog stores the password, user and remember flag and closes with OK set.
 */
using MarkerDatabase.Models;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for wndParametre.xaml
    /// </summary>
    public partial class wndParametre : Window
    {
        public wndParametre()
        {
            InitializeComponent();
            this.DataContext = App.VmParametre;
            OK = false;
            // When the saved name matches a cached username whose email differs (ignoring case),
            // the saved name is replaced by that email, so later logins use the email.
            UserCache uc = App.VmParametre.lUsersCache.FirstOrDefault(u => u.username == App.VmParametre.CloudMeno);
            if (uc != null)
            {
                if (uc.email.ToLower() != App.VmParametre.CloudMeno.ToLower())
                {
                    App.VmParametre.CloudMeno = uc.email;
                    MessageBox.Show("You have installed new version of software, \nplease check if you have created new user account on www.producthome.example");
                }
            }
            tbCH.Password = App.VmParametre.CloudHeslo;
            chkSave.IsChecked = App.VmParametre.Save;
            Save = App.VmParametre.Save;
        }
        public bool OK;     // OK = prihlaseny marker, morzem pracovat
        public bool End;    // priznak ukoncenia programu
        public bool Save;   // priznak zapamatania
        /// <summary>
        /// Locks input while a login request runs, so a second request cannot start; PovolControly
        /// undoes this.
        /// </summary>
        private void ZakazControly()
        {
            tbCH.IsEnabled = false;
            tbCN.IsEnabled = false;
            bLogIn.IsEnabled = false;
            bEnd.IsEnabled = false;
        }
        private void PovolControly()
        {
            tbCH.IsEnabled = true;
            tbCN.IsEnabled = true;
            bLogIn.IsEnabled = true;
            bEnd.IsEnabled = true;
        }

        private void bMDB_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.producthome.example");
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // Controls are re-enabled whatever the outcome, so after a failed login the form is
            // usable for another try.
            ZakazControly();
            Uzivatel u = await NacitajUzivatela(tbCN.Text, tbCH.Password);
            PovolControly();
            if (u != null)
            {
                App.VmParametre.CloudHeslo = tbCH.Password;
                App.VmParametre.User = u;
                App.VmParametre.Save = chkSave.IsChecked.Value;
                OK = true;
                Save = chkSave.IsChecked.Value;
                Close();
            }
        }
        private async Task<Uzivatel> NacitajUzivatela(string user, string passwd)
        {
            using (HttpClient http = new HttpClient())
            {
                http.DefaultRequestHeaders.Accept.Clear();
                // The Basic credential is the base64 of UTF-8 "user:passwd". For example, user a
                // and password b encode "a:b" as YTpi.
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(user + ":" + passwd);
                System.Net.Http.Headers.AuthenticationHeaderValue ahv = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                http.DefaultRequestHeaders.Authorization = ahv;
                http.DefaultRequestHeaders.Accept.Add(
                    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                try
                {
                    string srvName = App.server;

                    HttpResponseMessage response = await http.GetAsync(srvName + "/api/users/" + user);
                    if (response.IsSuccessStatusCode)
                    {
                        // The JSON body is read synchronously through Result, then cached with the
                        // typed password before the user is returned.
                        Uzivatel u = response.Content.ReadAsAsync<Uzivatel>().Result;
                        UpdateLocalUser(u, passwd);
                        return u;
                    }
                    else
                    {
                        // Any other failure shows the status code. Both paths return null, so the
                        // dialog stays open.
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            MessageBox.Show("Bad username or password.");
                        }
                        else
                            MessageBox.Show("WebApi call status code: " + response.StatusCode.ToString());

                        return null;
                    }
                }
                catch (Exception) // loc. data
                {
                    // Reached on any exception, including a network failure or an error thrown by
                    // UpdateLocalUser. The login is accepted only if a cached entry has this
                    // username and the same stored password, and a Uzivatel is built from the
                    // cached fields.
                    UserCache uc  = App.VmParametre.lUsersCache.SingleOrDefault(u => u.username == user && u.heslo2 == passwd);
                    if (uc != null)
                    {
                        Uzivatel ur = new Uzivatel();
                        ur.username = uc.username;
                        ur.UserId = uc.UserId;
                        ur.email = uc.email;
                        return ur;
                    }
                    else
                    {
                        MessageBox.Show("Bad username or password.");
                        return null;
                    }
                }
            }
        }
        /// <summary>
        /// Keeps one cache entry per username. With duplicates, Deleteuser is called and the cache
        /// is reloaded first, because the SingleOrDefault lookup below would throw on two matches.
        /// An existing entry gets the new password and email; otherwise a new entry is inserted.
        /// The cache is always reloaded from LocalData at the end.
        /// </summary>
        private void UpdateLocalUser(Uzivatel ur2, string heslo)
        {
            int iCount = App.VmParametre.lUsersCache.Count(u => u.username == ur2.username);
            if (iCount > 1)
            {
                LocalData.Deleteuser(ur2.username);
                App.VmParametre.lUsersCache = new System.Collections.ObjectModel.ObservableCollection<UserCache>(LocalData.GetLocalUsers());
            }
            UserCache uc = App.VmParametre.lUsersCache.SingleOrDefault(u => u.username == ur2.username);
            if (uc != null)
            {
                uc.heslo2 = heslo;
                uc.email = ur2.email;
                LocalData.UpdateUser(uc);
            }
            else
            {
                uc = new UserCache();
                uc.username = ur2.username;
                uc.UserId = ur2.UserId;
                uc.heslo2 = heslo;
                uc.email = ur2.email;
                LocalData.InsertUser(uc);
            }
            App.VmParametre.lUsersCache = new System.Collections.ObjectModel.ObservableCollection<UserCache>(LocalData.GetLocalUsers());
        }

        /// <summary>
        /// Exit button: End tells the caller to quit the program instead of continuing.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            OK = false;
            End = true;
            Close();
        }

    }
}
