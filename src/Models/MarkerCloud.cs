using System;
using _t = MarkerDatabase.Tools;

namespace MarkerDatabase.Models
{
    /// <summary>
    /// Marker record as held in the cloud store. id and muid form the primary key.
    /// </summary>
    public class MarkerCloud
    {
        public int id { get; set; } //Id (Primary key, integer, not null, clustered)
        public Guid muid { get; set; }  //musid (Primary key, Guid, not null, clustered)
        public Guid tuid { get; set; }  //tusid (Guid)
        public int trasaid { get; set; }  //TrasaId (int, null)
        public string trasa { get; set; } //Trasa (nvarchar(30), null)
        public string rownumber { get; set; } //RowNumber (nvarchar(50), null)
        public string markerid { get; set; } //MarkerId (nvarchar(50), null)
        public string markerdesc { get; set; } //MarkerDesc (nvarchar(100), null)
        public string gpsdlzka { get; set; } //GPSDlzka (nvarchar(15), null)
        public string gpssirka { get; set; } //GPSSirka (nvarchar(15), null)
        public string advancedtext { get; set; } //AdvancedText (nvarchar(15), null)
        public DateTime? lastmodify { get; set; } //LastModify (datetime, null)
        public decimal? depth { get; set; }
        public string depth2 { get; set; }
        public decimal? gpslat { get; set; }
        public decimal? gpslong { get; set; }
        public DateTime? picturelastdel { get; set; } 


        public MarkerCloud()
        {
        }

        /// <summary>
        /// Arguments map to the properties in order. gpslat, gpslong and picturelastdel are not set
        /// here and stay null.
        /// </summary>
        public MarkerCloud(int ID,Guid MUID, Guid TUID, int TID, string TN,  string RN, string MID, string MDESC,
            string gpsd, string gpss,string adv,DateTime? lm, decimal? Depth, string Depth2)
        {
              id = ID;
              muid = MUID;
              tuid = TUID;
              trasaid = TID;
              trasa = TN;
              rownumber = RN;
              markerid = MID;
              markerdesc = MDESC;
              gpsdlzka = gpsd;
              gpssirka = gpss;
              advancedtext = adv;
              lastmodify = lm;
              depth = Depth;
              depth2 = Depth2;
        }

    }
}
