/*
 * Two WPF value converters for bindings. The first swaps semicolon separators in stored text for
 * line breaks shown to the user, and back. The second shows a decimal as text with a fixed number
 * of decimal places and parses typed text back, accepting a dot or a comma as separator.
 */
using System;
using System.Windows.Data;
using MarkerDatabase.Models;

namespace MarkerDatabase.Converters
{
    public class Bodkociarka2enterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object r = "";
            if (value != null)
            {
                r = ((string)value).Replace(";", "\r\n");

            }
            return r;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object r = "";
            if (value != null)
            {
                // Only full CRLF pairs become semicolons again, so "a\r\nb" returns to "a;b", and
                // a null value gives an empty string.
                r = ((string)value).Replace("\r\n", ";");

            }
            return r;
        }
    }



    public class StringToDecimal : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value != null) && (targetType == Type.GetType("System.String")))
            {
                string p = "00";
                // The parameter is the count of decimal places, so "3" builds the format "0.000"
                // and 1.5 shows as "1.500"; without a parameter two places are used.
                if (parameter != null) p = new string('0',int.Parse((string)parameter));
                return ((decimal)value).ToString("0."+p);
            }
            else return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                string s = (string)value;
                string sep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                string newsep;
                if (sep == ",") 
                   newsep = ".";
                else
                   newsep = ",";
                // Puts the current culture's separator in place of the other one, so "3.14" parses
                // under a comma culture; unparseable or null text gives zero.
                s = s.Replace(newsep,sep);
                decimal p;
                if (decimal.TryParse(s, out p))
                    return p;
                else
                    return decimal.Zero;
            }
            else return decimal.Zero;
        }
    }

  }
