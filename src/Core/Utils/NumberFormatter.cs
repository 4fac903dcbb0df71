/*
 * Shortens an int to a string with a K, M or B suffix, keeping at most one truncated decimal
 * digit.
 */
using System.Globalization;

namespace BrateRex.Core.Utils
{
    /// <summary>
    /// Сокращает большие числа суффиксами K, M, B.
    /// </summary>
    public static class NumberFormatter
    {
        /// <summary>Не больше одного знака после точки (отбрасывается, не округляется), без ".0".</summary>
        public static string Format(int value)
        {
            // Widening to long before negating lets int.MinValue be negated without overflow.
            long abs = value < 0 ? -(long)value : value;
            long divisor;
            string suffix;
            if (abs >= 1000000000L)
            {
                divisor = 1000000000L;
                suffix = "B";
            }
            else if (abs >= 1000000L)
            {
                divisor = 1000000L;
                suffix = "M";
            }
            else if (abs >= 1000L)
            {
                divisor = 1000L;
                suffix = "K";
            }
            else
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }

            // For 1,250,000 the divisor is 1,000,000, tenths is 12, and the result is "1.2M". For
            // 1,999, tenths is 19 and the result is "1.9K" rather than a rounded 2K.
            long tenths = abs / (divisor / 10);
            string text = (tenths / 10).ToString(CultureInfo.InvariantCulture);
            if (tenths % 10 != 0)
            {
                text += "." + (tenths % 10).ToString(CultureInfo.InvariantCulture);
            }

            return (value < 0 ? "-" : "") + text + suffix;
        }
    }
}
