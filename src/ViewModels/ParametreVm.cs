/*
 * Keeps the cloud login name, the password and a save flag, and moves them between these
 * properties and named Parameter rows in local storage. LoadParams reads all parameters and copies
 * the CloudMeno, CloudHeslo and savePars rows into the properties. SaveParams writes the three
 * current values back. ClearParams writes an empty name and password but keeps the save flag. The
 * flag is stored as "A" for true and "N" for false, and User and lUsersCache are plain bindable
 * holders.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.ComponentModel;

using MarkerDatabase.Models;

namespace MarkerDatabase.ViewModels
{
    public class ParametreVm : INotifyPropertyChanged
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

        private string _cloudMeno;
        public string CloudMeno
        {
            get { return _cloudMeno; }
            set
            {
                if (value != _cloudMeno)
                {
                    _cloudMeno = value;
                    NotifyPropertyChanged("CloudMeno");
                }
            }
        }

        private string _cloudHeslo;
        public string CloudHeslo
        {
            get { return _cloudHeslo; }
            set
            {
                if (value != _cloudHeslo)
                {
                    _cloudHeslo = value;
                    NotifyPropertyChanged("CloudHeslo");
                }
            }
        }

        private bool _save;
        public bool Save
        {
            get { return _save; }
            set
            {
                if (value != _save)
                {
                    _save = value;
                    NotifyPropertyChanged("Save");
                }
            }
        }

        private Uzivatel _user;
        public Uzivatel User
        {
            get { return _user; }
            set { if (_user != value) { _user = value; NotifyPropertyChanged("User"); } }
        }

        private ObservableCollection<UserCache> _lUsersCache;
        public ObservableCollection<UserCache> lUsersCache
        {
            get { return _lUsersCache; }
            set { if (_lUsersCache != value) { _lUsersCache = value; NotifyPropertyChanged("lUsersCache"); } }
        }
        public ParametreVm()
        {
            // Starts with empty strings, not null, so a check such as string.IsNullOrEmpty treats
            // a fresh instance as having no login.
            CloudMeno = "";
            CloudHeslo = "";
            Save = false;
        }

        public void LoadParams()
        {
            try
            {
                List<Parameter> lp = LocalData.GetParametre();
                // SingleOrDefault returns null when a row is missing, and the property then keeps
                // its current value. Two rows with the same name throw and end up in the catch.
                Parameter par = lp.SingleOrDefault(p => p.nazov == "CloudMeno");
                if (par != null) CloudMeno = par.hodnota;
                par = lp.SingleOrDefault(p => p.nazov == "CloudHeslo");
                if (par != null) CloudHeslo = par.hodnota;
                par = lp.SingleOrDefault(p => p.nazov == "savePars");
                // Only "A" means true; "N" or any other text gives false.
                if (par != null) Save = (par.hodnota == "A");
            }
            catch (Exception ee)
            {
                // After a failed read the name and password are emptied, while Save keeps whatever
                // value it already had.
                CloudMeno = "";
                CloudHeslo = "";
            }
        }
        public void SaveParams()
        {
            // Each parameter is saved by name through its own call, using a fresh Parameter object
            // each time.
            Parameter par = new Parameter();
            par.nazov = "CloudMeno";
            par.hodnota = CloudMeno;
            LocalData.SaveParameter(par);
            par = new Parameter();
            par.nazov = "CloudHeslo";
            par.hodnota = CloudHeslo;
            LocalData.SaveParameter(par);
            par = new Parameter();
            par.nazov = "savePars";
            par.hodnota = (Save ? "A" : "N");
            LocalData.SaveParameter(par);
        }
        public void ClearParams()
        {
            Parameter par = new Parameter();
            par.nazov = "CloudMeno";
            // Only the stored rows are blanked. CloudMeno and CloudHeslo on this object keep their
            // values until they are set again or reloaded.
            par.hodnota = "";
            LocalData.SaveParameter(par);
            par = new Parameter();
            par.nazov = "CloudHeslo";
            par.hodnota = "";
            LocalData.SaveParameter(par);
            par = new Parameter();
            par.nazov = "savePars";
            // The flag is written from the current Save value, so clearing the login leaves the
            // stored flag as it is.
            par.hodnota = (Save ? "A" : "N");
            LocalData.SaveParameter(par);
        }
    }
}
