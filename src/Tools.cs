/*
 * Static helpers that copy matching public properties by reflection and convert between text and
 * decimal, date or time values. Failures give fallbacks: 0 for decimals, null for parsed dates and
 * times, "" for formatted text. The date helpers use sk-SK culture with dd.MM.yyyy patterns. GPS
 * values convert between a fixed-width signed text form and decimal degrees, and a last helper
 * quotes fields for separated exports.
 */
using System;
using System.Reflection;
using System.Globalization;

namespace MarkerDatabase
{
    public static class Tools
    {
        /// <summary>
        /// Copies each public source property whose name matches a target property; property types
        /// are not compared, so a mismatched or read-only target makes SetValue throw. The ref only
        /// lets the method set properties on destObject; it never replaces it.
        /// </summary>
        public static void CopyObject<T>(object sourceObject, ref T destObject)
        {
            //  If either the source, or destination is null, return
            if (sourceObject == null || destObject == null)
                return;
            Type sourceType = sourceObject.GetType();
            Type targetType = destObject.GetType();
            //  Iterate the Properties of the source instance and  
            //  populate their destination counterparts  
            PropertyInfo[] sourcePropertyInfo = sourceType.GetProperties();
            foreach (PropertyInfo sProp in sourcePropertyInfo)
            {
                PropertyInfo targetProps = targetType.GetProperty(sProp.Name);
                if (targetProps != null)
                    targetProps.SetValue(destObject, sProp.GetValue(sourceObject, null), null);
            }
        }

        /// <summary>
        /// Null or empty gives null, but unparsable text gives 0 from ConvertS2D, not null.
        /// </summary>
        public static decimal? ConvertS2Dn(string vstup)
        {
            if (string.IsNullOrEmpty(vstup)) return null;
            else return ConvertS2D(vstup);
        }

        public static decimal ConvertS2D(string vstup)
        {
            if (string.IsNullOrEmpty(vstup)) return 0;
            else
            {
                decimal decimalVal;
                string vstup2 = vstup;
                // oprava na pouzivany oddelovac
                string znak = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                string znakOld = znak == "," ? "." : ",";
                vstup2 = vstup2.Replace(znakOld, znak);
                
                bool sucess = decimal.TryParse(vstup2, out decimalVal);
                // Unparsable text gives 0, the same as empty input.
                if (sucess) return decimalVal;
                else return 0;
            }
        }

        public static DateTime? ConvertS2dt(string vstup)
        {
            try
            {
                // Any parse failure gives null, including null input, whose ToString call throws
                // inside the try.
                DateTimeFormatInfo dtInfo = new CultureInfo("sk-SK").DateTimeFormat;
                dtInfo.FullDateTimePattern = "dd.MM.yyyy HH:mm:ss";
                dtInfo.ShortDatePattern = "dd.MM.yyyy";
                dtInfo.ShortTimePattern = "HH:mm";
                dtInfo.LongTimePattern = "HH:mm:ss";
                DateTime d = DateTime.Parse(vstup.ToString(), dtInfo);
                return d;
            }
            catch
            {
                return null;
            }
        }

        public static string ConvertDt2s(DateTime? vstup)
        {
            if (vstup == null) return "";
            else
            {
                // Date only; ConvertDt2st below adds 24-hour hours and minutes.
                return vstup.Value.ToString("dd.MM.yyyy");
            }

        }

        public static string ConvertDt2st(DateTime? vstup)
        {
            if (vstup == null) return "";
            else
            {
                return vstup.Value.ToString("dd.MM.yyyy HH:mm");
            }

        }

        public static string ConvertTime2s(DateTime? vstup)
        {
            try
            {
                DateTimeFormatInfo dtInfo = new CultureInfo("sk-SK").DateTimeFormat;
                dtInfo.FullDateTimePattern = "dd.MM.yyyy HH:mm:ss";
                dtInfo.ShortDatePattern = "dd.MM.yyyy";
                dtInfo.ShortTimePattern = "HH:mm";
                dtInfo.LongTimePattern = "HH:mm:ss";
                // Null gives an empty string; otherwise the result is hours and minutes only, such
                // as "08:30".
                return vstup.HasValue ? vstup.Value.ToString("HH:mm", dtInfo) : String.Empty;
            }
            catch
            {
                return "";
            }

        }

        public static DateTime? ConvertString2time(string vstup)
        {
            try
            {
                // Commas and dots become colons, so "8.30" or "8,30" both parse as 08:30; the
                // fixed 01.01.1900 date means only the time part carries meaning.
                string vstup2 = vstup.Replace(',', ':').Replace('.', ':');
                DateTimeFormatInfo dtInfo = new CultureInfo("sk-SK").DateTimeFormat;
                dtInfo.FullDateTimePattern = "dd.MM.yyyy HH:mm:ss";
                dtInfo.ShortDatePattern = "dd.MM.yyyy";
                dtInfo.ShortTimePattern = "HH:mm";
                dtInfo.LongTimePattern = "HH:mm:ss";
                DateTime d = DateTime.Parse("01.01.1900 " + vstup2.ToString(), dtInfo);
                return d;
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Expects a sign at index 0, three degree digits, two minute digits and four digits of
        /// fractional minutes. For "+048300000": 30 + 0/10000 = 30 minutes, 30/60 = 0.5, giving
        /// 48.5. Only a leading "-" negates the result; short or non-numeric text gives 0.
        /// </summary>
        public static double VratGps(string gps)
        {
            decimal stupne, minuty;
            double vys = 0;
            if (!string.IsNullOrEmpty(gps))
            {
                try
                {
                    string sStupne = gps.Substring(1, 3);
                    string sMinuty = gps.Substring(4, 2);
                    string sZlomky = gps.Substring(6, 4);

                    decimal nStupne = Convert.ToDecimal(sStupne);
                    decimal nMinuty = Convert.ToDecimal(sMinuty);
                    decimal nZlomky = Convert.ToDecimal(sZlomky);
                    minuty = nMinuty;
                    minuty += (nZlomky / 10000);
                    minuty /= 60;
                    minuty = Math.Round(minuty, 5);
                    stupne = nStupne + minuty;
                    vys = Convert.ToDouble(stupne);
                    if (gps.Substring(0, 1) == "-")
                        vys *= -1;
                }
                catch { vys = 0; }

            }
            return vys;
        }

        public static string DajSMdes(double gps)
        {
            string sVys = "";
            // Zero gets the "-" sign. The reverse of VratGps: 48.5 gives "+", "048", minutes 30
            // and fraction 0000, so "+048300000".
            if (gps > 0) sVys = "+"; else sVys = "-";
            gps = Math.Abs(gps);
            int stupne = (int)Math.Floor(gps);
            sVys += stupne.ToString("000");
            double minuty = 60 * (gps - stupne);
            int iMinuty = (int)Math.Floor(minuty);
            sVys += iMinuty.ToString("00");
            double zlomky = (minuty - iMinuty) * 10000;
            int iZlomky = (int)Math.Floor(zlomky);
            sVys += iZlomky.ToString("0000");
            return sVys;
        }

        /// <summary>
        /// One field of an exported row. Text holding the separator, a quote or a line break is
        /// put in quotes with its quotes doubled, so it stays one column: "a,b" gives "\"a,b\"".
        /// </summary>
        public static string ConvertS2csv(string vstup, char oddelovac)
        {
            // Null or empty input, and text with no separator, quote or line break, comes back
            // unchanged.
            if (string.IsNullOrEmpty(vstup) || vstup.IndexOfAny(new char[] { oddelovac, '"', '\r', '\n' }) < 0)
                return vstup;
            return "\"" + vstup.Replace("\"", "\"\"") + "\"";
        }

    }


}
