/*
 * Converts between decimal degrees and a fixed-width coordinate string: a sign, three degree
 * digits, two minute digits and four digits of ten-thousandths of a minute. VratGps parses the
 * string and DajSMdes builds it.
 */
using System;


namespace MarkerDatabase.Converters
{
    public static class MDBFunctions
    {
        public static double VratGps(string gps)
        {
            //+001488560[443.80]
            decimal dec = new decimal(0);
            double res = 0;
            if (!string.IsNullOrEmpty(gps))
            {
                try
                {
                    string g1 = gps.Substring(1, 3);
                    string m1 = gps.Substring(4, 2);
                    string d1 = gps.Substring(6, 4);
                    decimal g2 = Convert.ToDecimal(g1);
                    decimal m2 = Convert.ToDecimal(m1);
                    decimal d2 = Convert.ToDecimal(d1);
                    // For "+001488560" this gives 1 degree plus 48.8560 / 60 = 0.81427 after
                    // rounding, so 1.81427; short or non-numeric input is caught and yields 0.
                    decimal d3 = m2 + d2 / 10000;
                    d3 = d3 / 60;
                    d3 = Math.Round(d3, 5);
                    dec = g2 + d3;
                    res = Convert.ToDouble(dec);
                    if (gps.Substring(0, 1) == "-") res = res * -1;
                }
                catch { }
            }
            return res;
        }

        public static string DajSMdes(double gps)
        {
            //+001488560[443.80]
            string res = "";
            // Zero gets a minus sign, and minutes and fraction digits are truncated, not rounded,
            // so 1.81427 becomes "+001488562".
            if (gps > 0) res = "+"; else res = "-";
            gps = Math.Abs(gps);
            int g01 = (int)Math.Floor(gps);
            res += g01.ToString("000");
            double gps2 = 60*(gps - g01);
            int gps02 = (int)Math.Floor(gps2);
            res += gps02.ToString("00");
            double gps3 = (gps2 - gps02) * 10000.0;
            int gps4 = (int)Math.Floor(gps3);
            res += gps4.ToString("0000");
            return res;
        }
     }





}
