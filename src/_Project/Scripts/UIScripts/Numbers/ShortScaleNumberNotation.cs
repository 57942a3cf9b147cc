using System;
using System.Collections.Generic;
using System.Globalization;

namespace _Project.Scripts.UIScripts.Numbers
{
    /// <summary>
    /// Uses the short-scale names per factor of 1000: K, M, B, T, Qa, Qi and so on up to Vg
    /// (10^63). Numbers under 1000 or past the last name are left to the caller.
    /// </summary>
    public class ShortScaleNumberNotation : INumberNotation
    {
        private readonly List<string> units = new()
        {
            "",
            "K",
            "M",
            "B",
            "T",
            "Qa",
            "Qi",
            "Sx",
            "Sp",
            "Oc",
            "No",
            "Dc",
            "UDc",
            "DDc",
            "TDc",
            "QaDc",
            "QiDc",
            "SxDc",
            "SpDc",
            "OcDc",
            "NoDc",
            "Vg"
        };

        public string FormatNumber(double number)
        {
            // Example: 1,500,000,000,000,000 has magnitude 5 and mantissa 1.5, shown as 1.5Qa.
            var magnitude = Magnitude(number);
            var mantissa = number / Math.Pow(1000, magnitude);

            var roundedMantissa = Math.Floor(mantissa * 100) / 100;
            return roundedMantissa.ToString("0.##", CultureInfo.CurrentCulture) + units[magnitude];
        }

        public bool CanFormatNumber(double number)
        {
            return number >= 1000 && Magnitude(number) < units.Count;
        }

        private static int Magnitude(double number)
        {
            return (int)Math.Floor(Math.Log10(number) / 3);
        }
    }
}
