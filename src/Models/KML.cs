/*
 * Plain classes with public fields mirror KML elements (document, placemark, point, line string).
 * A Placemark constructor turns a local marker into a named point.
 */
using System;
using System.Collections.Generic;

namespace MarkerDatabase.Models
{
    public class PointKML
    {
        public string coordinates;
    }
    public class lineString
    { 
        public string extrude;
        public string tessellate;
        public string altitudeMode;
        public string coordinates;
    }
    public class Placemark
    {
        public string name;
        public string description;
        public PointKML Point;
        public lineString LineString;

        public Placemark() { }
    
        /// <summary>
        /// Falls back to rownumber when the trimmed markerid is empty or missing.
        /// </summary>
        public Placemark(MarkerLocal m)
        {
            this.name = (m.markerid ?? "").Trim();
            if (string.IsNullOrEmpty(this.name))
                this.name = m.rownumber;
            this.description = m.markerdesc;
            this.Point = new PointKML();
            //"16.620434018, 49.18933413,0" -- longitude (horizontalne), latitude, elevacia
            this.Point.coordinates = Tools.VratGps(m.gpsdlzka).ToString().Replace(",",".") + "," 
                 + Tools.VratGps(m.gpssirka).ToString().Replace(",", ".") +",0";
        }


    }
    public class kml
    {
        public List<Placemark> Document;
    }

}
