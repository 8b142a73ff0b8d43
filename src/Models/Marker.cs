/*
 * Adds display and editing helpers to marker and attached-file records. MarkerLocal extends the
 * cloud marker with local ids and selection state. It exposes the inherited longitude and latitude
 * strings, gpsdlzka and gpssirka, as sign, degree, minute and fraction parts whose setters each
 * rebuild the whole string, and it formats row number, depth and marker id. Its constructors copy
 * a cloud or local marker, and the cloud one regenerates the coordinate strings from numeric
 * values when present. Subor copies file metadata from mySubor2Info and adds short views of its
 * description and change time.
 */
using System;

namespace MarkerDatabase.Models
{
    /// <summary>
    /// Each coordinate string is laid out as a sign character, three degree digits, two minute
    /// digits and four further digits, ten characters in all. The part properties read and write
    /// those fixed slices.
    /// </summary>
    public class MarkerLocal : MarkerCloud
    {
        public bool msel { get; set; }
        public int subcount { get; set; }
        public long localid { get; set; }
        public long localtrasaid { get; set; }

        /// <summary>
        /// Maps the inherited rownumber text to a number. The setter pads to four digits, so 7
        /// becomes "0007" while 12345 stays "12345". The getter parses through Int16, so a null
        /// string gives 0, and text above 32767 or not numeric throws.
        /// </summary>
        public int rn
        {
            get
            {
                return Convert.ToInt16(rownumber);
            }
            set
            {
                rownumber = value.ToString("0000");
            }
        }
        /// <summary>
        /// Formats the stored longitude for display, e.g. "+017083000" becomes "E 017°08,3000". An
        /// empty value shows "E", and a non-empty value of nine characters or fewer shows an empty
        /// string.
        /// </summary>
        public string gpsdlzka2
        {
            get
            {
                if (string.IsNullOrEmpty(gpsdlzka))
                    return "E";
                else if (gpsdlzka.Length > 9)
                    return gpsdz + " " + gpsdlzka.Substring(1, 3) + "°" + gpsdlzka.Substring(4, 2)+","+ gpsdlzka.Substring(6, 4);
                else
                    return "";
            }

        }
        /// <summary>
        /// The getter maps '+' to "E" and '-' to "W" and returns any other first character
        /// unchanged. The setter accepts "E", "W", "+" or "-" and turns anything else, empty
        /// included, into '+'.
        /// </summary>
        public string gpsdz
        {
            get
            {
                if (string.IsNullOrEmpty(gpsdlzka))
                    return "E";
                else
                {
                    if (gpsdlzka.Substring(0, 1) == "+")
                        return "E";
                    else if (gpsdlzka.Substring(0, 1) == "-")
                        return "W";
                    else
                        return gpsdlzka.Substring(0, 1);
                }
            }
            set
            {
                if (string.IsNullOrEmpty(value)) value = "+";
                if (value=="E") value = "+";
                else if (value == "W") value = "-";
                if(value != "+")
                  if(value != "-") value = "+";
                // Each part setter rebuilds the whole string from the sign and the other parts'
                // getters. On an empty field those getters return their defaults, so setting any
                // one part fills all the others.
                gpsdlzka = value + gpsds + gpsdm + gpsdt;
            }
        }
        /// <summary>
        /// The part getters read fixed offsets, so the stored value must be long enough for each
        /// slice. The setter pads with leading zeros, so "17" becomes "017", but it keeps longer
        /// input whole, so input must be at most three characters or the later parts move off their
        /// offsets. Any sign other than W is rewritten as '+'.
        /// </summary>
        public string gpsds
        {
            get
            {
                if (string.IsNullOrEmpty(gpsdlzka))
                    return "000";
                else
                    return gpsdlzka.Substring(1, 3);
            }
            set
            {
                if (string.IsNullOrEmpty(value)) value = "000";
                value = value.PadLeft(3, '0');
                gpsdlzka = (gpsdz == "W" ? "-" : "+") + value + gpsdm + gpsdt;
            }
        }
        public string gpsdm
        {
            get
            {
                if (string.IsNullOrEmpty(gpsdlzka))
                    return "00";
                else
                    return gpsdlzka.Substring(4, 2);
            }
            set
            {
                if (string.IsNullOrEmpty(value)) value = "00";
                value = value.PadLeft(2, '0');
                gpsdlzka = (gpsdz == "W" ? "-" : "+") + gpsds + value + gpsdt;
            }
        }
        public string gpsdt
        {
            get
            {
                if (string.IsNullOrEmpty(gpsdlzka))
                    return "0000";
                else
                    return gpsdlzka.Substring(6, 4);
            }
            set
            {
                if (string.IsNullOrEmpty(value)) value = "0000";
                value = value.PadLeft(4, '0');
                gpsdlzka = (gpsdz == "W" ? "-" : "+") + gpsds + gpsdm + value;
            }
        }
        /// <summary>
        /// Latitude counterpart of gpsdlzka2, with N for '+' and S for '-' and also three degree
        /// digits. An empty value shows "N".
        /// </summary>
        public string gpssirka2
        {
            get
            {
                if (string.IsNullOrEmpty(gpssirka))
                    return "N";
                else if (gpssirka.Length > 9)
                    return gpssz + " " + gpssirka.Substring(1, 3) + "°" + gpssirka.Substring(4, 2) + "," + gpssirka.Substring(6, 4);
                else
                    return "";
            }

        }
        /// <summary>
        /// The setter accepts "N", "S", "+" or "-", turns anything else into '+', and rebuilds the
        /// string from the current parts.
        /// </summary>
        public string gpssz
        {
            get
            {
                if (string.IsNullOrEmpty(gpssirka))
                    return "N";
                else
                {
                    if (gpssirka.Substring(0, 1) == "+")
                        return "N";
                    else if (gpssirka.Substring(0, 1) == "-")
                        return "S";
                    else
                        return gpssirka.Substring(0, 1);
                }
            }
            set
            {
                if (string.IsNullOrEmpty(value)) value = "+";
                if (value == "N") value = "+";
                else if (value == "S") value = "-";
                if (value != "+")
                    if (value != "-") value = "+";
                gpssirka = value + gpsss + gpssm + gpsst;
            }
        }
        /// <summary>
        /// The latitude part setters follow the longitude ones: they pad to 3, 2 and 4 characters
        /// and rewrite every sign except S as '+'.
        /// </summary>
        public string gpsss
        {
            get
            {
                if (string.IsNullOrEmpty(gpssirka))
                    return "000";
                else
                    return gpssirka.Substring(1, 3);
            }
            set
            {
                if (string.IsNullOrEmpty(value)) value = "000";
                value = value.PadLeft(3, '0');
                gpssirka = (gpssz == "S" ? "-" : "+") + value + gpssm + gpsst;
            }
        }
        public string gpssm
        {
            get
            {
                if (string.IsNullOrEmpty(gpssirka))
                    return "00";
                else
                    return gpssirka.Substring(4, 2);
            }
            set
            {
                if (string.IsNullOrEmpty(value)) value = "00";
                value = value.PadLeft(2, '0');
                gpssirka = (gpssz == "S" ? "-" : "+") + gpsss + value + gpsst;
            }
        }
        public string gpsst
        {
            get
            {
                if (string.IsNullOrEmpty(gpssirka))
                    return "0000";
                else
                    return gpssirka.Substring(6, 4);
            }
            set
            {
                if (string.IsNullOrEmpty(value)) value = "0000";
                value = value.PadLeft(4, '0');
                gpssirka = (gpssz == "S" ? "-" : "+") + gpsss + gpssm + value;
            }
        }

        /// <summary>
        /// Empty when depth has no value. Otherwise it shows two decimals in the current culture,
        /// then a space and depth2, so 1.5 gives "1.50 " followed by depth2.
        /// </summary>
        public string depthS
        {
            get
            {
                if (!depth.HasValue) return "";
                else
                    return depth.Value.ToString("0.00")+" "+depth2;
            }
        }

        /// <summary>
        /// Shows a ten-character markerid as dash-separated pairs, e.g. "A1B2C3D4E5" as
        /// "A1-B2-C3-D4-E5", and shows other lengths unchanged. The setter strips every dash and
        /// upper-cases, so the display form maps back to the stored one.
        /// </summary>
        public string mide
        {
            get
            {
                if (string.IsNullOrEmpty(markerid))
                {
                    return "";
                }
                else if (markerid.Length == 10)
                {
                    return markerid.Substring(0, 2) + "-" +
                      markerid.Substring(2, 2) + "-" +
                      markerid.Substring(4, 2) + "-" +
                      markerid.Substring(6, 2) + "-" +
                      markerid.Substring(8, 2);
                }
                else
                {
                    return markerid;
                }
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    markerid = "";
                }
                else
                {
                    markerid = value.Replace("-", "").ToUpper();
                }
            }
        }
        /// <summary>
        /// Only fills an empty markerid with ten zeros; the returned string is always empty.
        /// </summary>
        public string ValidujData()
        {
            if (string.IsNullOrEmpty(markerid)) markerid = "0000000000";
            return "";
        }
        public string chybaSML { get; set; }
        public MarkerLocal() { }
        /// <summary>
        /// Copies the cloud fields, then replaces each copied coordinate string whose numeric
        /// counterpart has a value with the text Converters.MDBFunctions.DajSMdes builds from that
        /// number. Numbers therefore take precedence over the stored strings.
        /// </summary>
        public MarkerLocal(MarkerCloud km)
        {
            advancedtext = km.advancedtext;
            gpsdlzka = km.gpsdlzka;
            gpssirka = km.gpssirka;
            id = km.id;
            lastmodify = km.lastmodify;
            markerdesc = km.markerdesc;
            markerid = km.markerid;
            rownumber = km.rownumber;
            trasa = km.trasa;
            trasaid = km.trasaid;
            muid = km.muid;
            depth = km.depth;
            depth2 = km.depth2;
            gpslat = km.gpslat;
            gpslong = km.gpslong;
            if (km.gpslong.HasValue) gpsdlzka = Converters.MDBFunctions.DajSMdes((double)km.gpslong.Value);
            if (km.gpslat.HasValue) gpssirka = Converters.MDBFunctions.DajSMdes((double)km.gpslat.Value);
        }
        /// <summary>
        /// Copies localid and localtrasaid too, but keeps the coordinate strings as stored instead
        /// of rebuilding them from gpslat and gpslong. msel, subcount and chybaSML are not copied.
        /// </summary>
        public MarkerLocal(MarkerLocal km)
        {
            id = km.id;
            localid = km.localid;
            advancedtext = km.advancedtext;
            gpsdlzka = km.gpsdlzka;
            gpssirka = km.gpssirka;
            lastmodify = km.lastmodify;
            markerdesc = km.markerdesc;
            markerid = km.markerid;
            rownumber = km.rownumber;
            trasa = km.trasa;
            trasaid = km.trasaid;
            localtrasaid = km.localtrasaid;
            muid = km.muid;
            depth = km.depth;
            depth2 = km.depth2;
            gpslat = km.gpslat;
            gpslong = km.gpslong;
        }

    }

    public class Subor : mySubor2Info
    {
        public Subor() { }
        public Subor(mySubor2Info si)
        {
            localid = si.localid;
            id = si.id;
            prepoj = si.prepoj;
            prepojid = si.prepojid;
            popis = si.popis;
            fileName = si.fileName;
            zmena = si.zmena;
            fileContent = si.fileContent;
        }
        /// <summary>
        /// Descriptions over 20 characters keep their first 20 plus " ...". Text of 20 characters
        /// or fewer is returned as is, and null gives an empty string.
        /// </summary>
        public string popisT
        {
            get { 
            if(string.IsNullOrEmpty(popis)) return "";
            else if(popis.Length > 20)
                {
                    return popis.Substring(0,20) + " ...";
                }
            else
            {
                    return popis;
            } 
            }
        }
        public string zmenaStr
        {
            get
            {
                return Tools.ConvertDt2st(zmena);
            }
        }
    }
    /// <summary>
    /// Subor's copy constructor copies these members one by one, so a member added here must be
    /// added there as well.
    /// </summary>
    public class mySubor2Info
    {
        public long localid { get; set; }
        public int id { get; set; }
        public string prepoj { get; set; }
        public Guid prepojid { get; set; }
        public string popis { get; set; }
        public string fileName { get; set; }
        public DateTime? zmena { get; set; }
        public string fileContent;
        public mySubor2Info()
        {
        }
    }
    
}
