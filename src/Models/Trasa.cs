/*
 * Defines route records in a cloud form and two extended forms. TrasaCloud holds the route fields.
 * TrasaCloud2 adds pid, pname, pdesc, padmin and a MarkerCloud collection, and TrasaLocal2 adds
 * the same four fields to a TrasaLocal. Each extended form has a constructor that copies its base
 * record field by field.
 */
using System;
using System.Collections.ObjectModel;

namespace MarkerDatabase.Models
{
    public class TrasaLocal2 : TrasaLocal
    {
        public int pid { get; set; }
        public string pname { get; set; }
        public string pdesc { get; set; }
        public string padmin { get; set; }
        public TrasaLocal2() { }
        /// <summary>
        /// Copies the route fields together with the view state showMap, mapColor, IsSelected and
        /// IsExpanded; pid, pname, pdesc and padmin stay at their defaults.
        /// </summary>
        public TrasaLocal2(TrasaLocal t)
        {
            subcount = t.subcount;
            localid = t.localid;
            showMap = t.showMap;
            mapColor = t.mapColor;
            id = t.id;
            tuid = t.tuid;
            puid = t.puid;
            tracename = t.tracename;
            description = t.description;
            readers = t.readers;
            editors = t.editors;
            linetype = t.linetype;
            modifiedby = t.modifiedby;
            lastmodify = t.lastmodify;
            lineadmin = t.lineadmin;
            adminemail = t.adminemail;
            depth = t.depth;
            material = t.material;
            diameter = t.diameter;
            pressure = t.pressure;
            cabletype = t.cabletype;
            cablescount = t.cablescount;
            localowner = t.localowner;
            IsSelected = t.IsSelected;
            IsExpanded = t.IsExpanded;
        }
    }
    /// <summary>
    /// depth, diameter, pressure and cablescount are held as text, not numbers.
    /// </summary>
    public class TrasaCloud
    {
        public int id { get; set; }
        public Guid tuid { get; set; }
        public Guid puid { get; set; }
        public string localowner { get; set; }
        public string tracename { get; set; }
        public string description { get; set; }
        public string readers { get; set; }
        public string editors { get; set; }
        public string linetype { get; set; }
        public string modifiedby { get; set; }
        public DateTime? lastmodify { get; set; }
        public string lineadmin { get; set; }
        public string adminemail { get; set; }
        public string depth { get; set; }
        public string material { get; set; }
        public string diameter { get; set; }
        public string pressure { get; set; }
        public string cabletype { get; set; }
        public string cablescount { get; set; }
        public TrasaCloud() { }
    }
    public class TrasaCloud2 : TrasaCloud
    {
        public int pid { get; set; }
        public string pname { get; set; }
        public string pdesc { get; set; }
        public string padmin { get; set; }
        /// <summary>
        /// Null after either constructor, so a caller must assign a collection before adding
        /// markers.
        /// </summary>
        public ObservableCollection<MarkerCloud> markery { get; set; }
        public TrasaCloud2() { }
        /// <summary>
        /// Copies each TrasaCloud field one by one, so a field added to TrasaCloud must be added
        /// here too. markery and the four extra fields are left unset.
        /// </summary>
        public TrasaCloud2(TrasaCloud t)
        {
            id = t.id;
            tuid = t.tuid;
            puid = t.puid;
            tracename = t.tracename;
            description = t.description;
            readers = t.readers;
            editors = t.editors;
            linetype = t.linetype;
            modifiedby = t.modifiedby;
            lastmodify = t.lastmodify;
            lineadmin = t.lineadmin;
            adminemail = t.adminemail;
            depth = t.depth;
            material = t.material;
            diameter = t.diameter;
            pressure = t.pressure;
            cabletype = t.cabletype;
            cablescount = t.cablescount;
        }
    }
}
