using System;
using System.Globalization;

namespace _Project.Scripts.UIScripts.Numbers
{
    /// <summary>
    /// Writes a mantissa and a power of ten, e.g. 1.5e6; numbers under 1000 are left to the
    /// caller.
    /// </summary>
    public class ScientificNumberNotation : INumberNotation
    {
        public string FormatNumber(double number)
        {
            // Example: 1,500,000 has exponent 6 and mantissa 1.5, shown as 1.5e6.
            var exponent = (int)Math.Floor(Math.Log10(number));
            var mantissa = number / Math.Pow(10, exponent);

            // Truncates to two decimals like the AA notation, so 9.999e6 shows 9.99e6.
            var roundedMantissa = Math.Floor(mantissa * 100) / 100;
            return roundedMantissa.ToString("0.##", CultureInfo.CurrentCulture) + "e" + exponent;
        }

        public bool CanFormatNumber(double number)
        {
            return number >= 1000;
        }
    }
}
