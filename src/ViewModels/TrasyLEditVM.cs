/*
 * Holds the state of a route edit form: the route and project being edited, the choice lists for
 * line type, cable type and project, and a flag that shows or hides extra fields. Each setter
 * raises PropertyChanged only when its value changes. The read-only VsetkyPolozkyV and NewProj are
 * derived from other properties and have no setters, so the setters of VsetkyPolozky and aktProj
 * raise their notifications for them.
 */
using MarkerDatabase.Models;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace MarkerDatabase.ViewModels
{
    public class TrasyLEditVM : INotifyPropertyChanged
    {
        private bool _vsetkyPolozky;
        private ObservableCollection<String> _listLineType;
        private ObservableCollection<String> _listCableType;
        private ObservableCollection<Project> _listProjects;
        private TrasaLocal _aktLL;
        private Project _aktProj;
        private bool _newProj;


        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool VsetkyPolozky
        {
            get { return _vsetkyPolozky; }
            set
            {
                if (value != _vsetkyPolozky)
                {
                    _vsetkyPolozky = value;
                    NotifyPropertyChanged("VsetkyPolozky");
                    // VsetkyPolozkyV is computed from VsetkyPolozky, so it is notified as well.
                    NotifyPropertyChanged("VsetkyPolozkyV");
                }
            }
        }
        /// <summary>
        /// True gives Visible and false gives Hidden rather than Collapsed, so fields bound to this
        /// keep their layout space when hidden.
        /// </summary>
        public Visibility VsetkyPolozkyV
        {
            get {
                if (VsetkyPolozky) return Visibility.Visible;
                else return Visibility.Hidden;
            }
        }

        public ObservableCollection<String> ListLineType
        {
            get { return _listLineType; }
            set
            {
                if (value != _listLineType)
                {
                    _listLineType = value;
                    NotifyPropertyChanged("ListLineType");
                }
            }
        }
        public ObservableCollection<String> ListCableType
        {
            get { return _listCableType; }
            set
            {
                if (value != _listCableType)
                {
                    _listCableType = value;
                    NotifyPropertyChanged("ListCableType");
                }
            }
        }
        public ObservableCollection<Project> ListProjects
        {
            get { return _listProjects; }
            set
            {
                if (value != _listProjects)
                {
                    _listProjects = value;
                    NotifyPropertyChanged("ListProjects");
                }
            }
        }

        public TrasaLocal aktLL
        {
            get { return _aktLL; }
            set
            {
                if (value != _aktLL)
                {
                    _aktLL = value;
                    NotifyPropertyChanged("aktLL");
                }
            }
        }
        public Project aktProj
        {
            get { return _aktProj; }
            set
            {
                if (value != _aktProj)
                {
                    _aktProj = value;
                    NotifyPropertyChanged("aktProj");
                    // NewProj depends only on aktProj and has no setter, so changing aktProj is
                    // the only point where bound views learn that NewProj may have changed.
                    NotifyPropertyChanged("NewProj");
                }
            }
        }
        public bool NewProj
        {
            get {
                // True only when a project is selected and its puid equals Guid.Empty; a null
                // aktProj, or one with any other puid, gives false.
                if (aktProj != null && aktProj.puid == Guid.Empty) return true;
                else return false;
            }
        }
    }
}
