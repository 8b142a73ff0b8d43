/*
 * Wraps a cloud trace record with the state a WPF view binds to: tree selection and expansion, map
 * visibility and map colour, plus a local id and a subcount. Each bindable setter raises
 * PropertyChanged only when the stored value actually changes. One constructor builds a local
 * record from a cloud record and marks its modification time as UTC. Another clones a local
 * record, including its view state. TreeViewItemBase offers the same selection and expansion
 * notifications to types that do not derive from the cloud record.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Windows.Media;

namespace MarkerDatabase.Models
{
    // ============================================================================
    // TRASA LOCAL
    // ============================================================================

    public class TrasaLocal : TrasaCloud, INotifyPropertyChanged
    {

        #region (SET UP) PROPERTY CHANGED
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            // The handler is copied first so that a subscriber removed between the null check and
            // the call cannot turn the invocation into a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region PROPERTIES FOR TREEVIEW

        private bool isSelected; 
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Assigning an unchanged value raises no event, so two-way bindings that write
                // back the same value do not trigger a notification loop.
                if (value != isSelected)
                {
                    isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        private bool isExpanded;
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (value != isExpanded)
                {
                    isExpanded = value;
                    NotifyPropertyChanged("IsExpanded");
                }
            }
        }
        #endregion
        
        public long localid { get; set; } // ID local in case if multiple databases are used
        public int subcount { get; set; }
        
        // --- MAPS
        private bool _showMap;
        public bool showMap
        {
            get => _showMap;
            set
            {
                if (value != _showMap)
                {
                    _showMap = value;
                    NotifyPropertyChanged("showMap");
                }
            }
        }

        private Color? _mapColor; 
        public Color? mapColor
        {
            get => _mapColor;
            set
            {
                // Nullable comparison counts null against a colour as a change, so clearing or
                // first setting the colour notifies, while reassigning the same colour does not.
                if (value != _mapColor)
                {
                    _mapColor = value;
                    NotifyPropertyChanged("mapColor");
                }
            }
        }

        

        #region COLOR HANDLING
        public Brush mapBackground
        {
            get
            {
                // Without a colour the map background is transparent. Every read builds a new
                // brush from the current colour.
                if (!mapColor.HasValue)
                    return new SolidColorBrush(Colors.Transparent);
                else
                    return new SolidColorBrush(mapColor.Value);
            }
        }
        #endregion


        #region CONSTRUCTORS

        // --- EMPTY CONSTRUCTOR 
        public TrasaLocal()
        {

        }
        // --- copies the data of a cloud record
        public TrasaLocal(TrasaCloud km)
        {
            id = km.id;
            tuid = km.tuid;
            puid = km.puid;

            tracename = km.tracename;
            description = km.description;

            readers = km.readers;
            editors = km.editors;
            
            linetype = km.linetype;
            modifiedby = km.modifiedby;
            
            // When the cloud time is null, lastmodify stays at its default.
            if (km.lastmodify.HasValue)
            {   // mark as UTC
                var t0 = km.lastmodify.Value;
                // The value is rebuilt with Kind set to Utc, which also drops sub-second
                // precision. For example, 10:15:30.250 becomes 10:15:30.000 UTC.
                this.lastmodify = new DateTime(t0.Year, t0.Month, t0.Day, t0.Hour, t0.Minute, t0.Second, DateTimeKind.Utc);
            }           

            lineadmin = km.lineadmin;
            adminemail = km.adminemail;
                    
            depth = km.depth;
            material = km.material;
            diameter = km.diameter;
            pressure = km.pressure;
            cabletype = km.cabletype;
            cablescount = km.cablescount;
        }
        // --- copy constructor    
        public TrasaLocal(TrasaLocal km)
        {
            id = km.id;
            tuid = km.tuid;
            puid = km.puid;
            localid = km.localid;
            localowner = km.localowner;
            subcount = km.subcount;

            tracename = km.tracename;
            description = km.description;

            readers = km.readers;
            editors = km.editors;
            
            linetype = km.linetype;
            modifiedby = km.modifiedby;
            
            // The time is copied unchanged with its existing Kind, because the source record was
            // already marked when it was built.
            lastmodify = km.lastmodify;
            lineadmin = km.lineadmin;
            adminemail = km.adminemail;
      
            depth = km.depth;
            material = km.material;
            diameter = km.diameter;
            pressure = km.pressure;
            cabletype = km.cabletype;
            cablescount = km.cablescount;

            // --- tree view variables
            this.isExpanded = km.isExpanded;
            // The backing fields are written directly, so copying the tree state raises no
            // notifications.
            this.isSelected = km.isSelected;

            // These go through the setters, but no handler can be attached during construction, so
            // no event fires.
            this.showMap = km.showMap;
            this.mapColor = km.mapColor;
        }
        #endregion

    }
    
    // *******************************************************************************************
    // TreeviewItemBase
    // *******************************************************************************************
    public class TreeViewItemBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is read twice here, once for the check and once for the call.
        /// </summary>
        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        private bool isSelected;
        /// <summary>
        /// Selection and expansion follow the same change-only notification rule as TrasaLocal.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        private bool isExpanded;
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (value != isExpanded)
                {
                    isExpanded = value;
                    NotifyPropertyChanged("IsExpanded");
                }
            }
        }
    }
}
