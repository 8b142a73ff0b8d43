/*
 * Holds two string properties, nazov and hodnota, with no behaviour.
 */
using System.Net.NetworkInformation;
using System.Windows.Controls;

namespace MarkerDatabase
{
    public class Parameter
    {
        public string nazov { get; set; }
        public string hodnota { get; set; }
    }
}
