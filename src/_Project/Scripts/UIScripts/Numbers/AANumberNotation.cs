/*
 * Formats a number as a value below 1000 with up to two decimals plus a suffix: none, K, M, B or T
 * for the first five powers of 1000, then two-letter codes aa to az, ba and so on for each higher
 * power. Anything under 1, including negatives, prints as 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace _Project.Scripts.UIScripts.Numbers
{
    public class AANumberNotation : INumberNotation
    {
        private static readonly int CharA = Convert.ToInt32('a');

        private readonly List<string> baseUnits = new()
        {
            "",
            "K",
            "M",
            "B",
            "T"
        };

        public string FormatNumber(double number)
        {
            if (number < 1)
            {
                return "0";
            }

            // Example: 1,234,567 gives magnitude 2 and mantissa 1.234567, which prints as 1.23M.
            var magnitude = (int)Math.Log(number, 1000);
            var mantissa = number / Math.Pow(1000, magnitude);
            string unit;

            //if we are in lower aa notation, we want to display the value in aa notation
            if (magnitude >= baseUnits.Count)
            {
                // Offset counts powers past T: magnitude 5 is offset 0, giving aa; magnitude 31 is
                // offset 26, giving ba.
                var offset = magnitude - baseUnits.Count;
                var rest = offset % 26;

                unit = Convert.ToChar(offset / 26 + CharA).ToString() +
                       Convert.ToChar(rest + CharA);
            }
            else
            {
                unit = baseUnits[magnitude];
            }

            // Truncates rather than rounds, so 1999 prints as 1.99K.
            var roundedMantissa = Math.Floor(mantissa * 100) / 100;
            return roundedMantissa.ToString("0.##", CultureInfo.CurrentCulture) + unit;
        }

        public bool CanFormatNumber(double number)
        {
            return true;
        }
    }
}
