using System;
using System.Globalization;

namespace _Project.Scripts.UIScripts.Numbers
{
    /// <summary>
    /// Uses one letter per factor of 1000, a for thousands up to z, then two letters aa, ab and so
    /// on; numbers under 1000 are left to the caller.
    /// </summary>
    public class LettersNumberNotation : INumberNotation
    {
        private static readonly int CharA = Convert.ToInt32('a');

        public string FormatNumber(double number)
        {
            // Example: 1,500,000 has magnitude 2 and mantissa 1.5, shown as 1.5b.
            var magnitude = (int)Math.Floor(Math.Log10(number) / 3);
            var mantissa = number / Math.Pow(1000, magnitude);
            var offset = magnitude - 1;
            string unit;

            if (offset < 26)
            {
                unit = Convert.ToChar(offset + CharA).ToString();
            }
            else
            {
                // Magnitude 27 gives aa, 28 gives ab, and 53 gives ba.
                var twoLetterOffset = offset - 26;
                unit = Convert.ToChar(twoLetterOffset / 26 + CharA).ToString() +
                       Convert.ToChar(twoLetterOffset % 26 + CharA);
            }

            var roundedMantissa = Math.Floor(mantissa * 100) / 100;
            return roundedMantissa.ToString("0.##", CultureInfo.CurrentCulture) + unit;
        }

        public bool CanFormatNumber(double number)
        {
            return number >= 1000;
        }
    }
}
