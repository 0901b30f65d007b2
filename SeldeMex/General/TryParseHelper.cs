/*
 * Converts database values and loose input to int, string, bool, double and DateTime without
 * throwing: each method first treats null and DBNull as empty, then converts already-typed values
 * directly and parses anything else as invariant-culture text.
 */
using System;
using System.Globalization;

namespace SeldeMex.General
{
    /// <summary>
    /// Reads database values and loose input. NULL, DBNull or a value that cannot be parsed gives the
    /// type's default (0, false, "", DateTime.MinValue). Called both as TryParseHelper.X(value) and
    /// as value.X().
    /// </summary>
    public static class TryParseHelper
    {
        private static bool IsEmpty(object value)
        {
            return value == null || value == DBNull.Value;
        }

        public static int TryParseInt(this object value)
        {
            if (IsEmpty(value)) return 0;
            // Non-string values go through Convert, which rounds fractions to even (2.5 gives 2,
            // 3.5 gives 4); overflow or an unsupported type lands in the catch and gives 0.
            if (value is IConvertible && !(value is string))
            {
                try { return Convert.ToInt32(value, CultureInfo.InvariantCulture); }
                catch (Exception) { return 0; }
            }
            int result;
            // Only whole-number text passes NumberStyles.Integer: " 42 " gives 42, while "12.0" or
            // "1,000" gives 0.
            return int.TryParse(value.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static string TryParseString(this object value)
        {
            return IsEmpty(value) ? "" : value.ToString();
        }

        public static bool TryParseBool(this object value)
        {
            if (IsEmpty(value)) return false;
            if (value is bool) return (bool)value;
            string text = value.ToString().Trim();
            bool result;
            if (bool.TryParse(text, out result)) return result;
            // Text other than "true" or "false" is read as an integer, so "1" gives true and "0",
            // "yes" or "1.5" give false.
            return TryParseInt(text) != 0;
        }

        public static double TryParseDouble(this object value)
        {
            if (IsEmpty(value)) return 0;
            if (value is IConvertible && !(value is string))
            {
                try { return Convert.ToDouble(value, CultureInfo.InvariantCulture); }
                catch (Exception) { return 0; }
            }
            double result;
            // Invariant NumberStyles.Float accepts "1.5" and "1e3" (1000) but not "1,5" or
            // thousands separators, which give 0.
            return double.TryParse(value.ToString().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static DateTime TryParseDate(this object value)
        {
            if (IsEmpty(value)) return new DateTime();
            if (value is DateTime) return (DateTime)value;
            DateTime result;
            return DateTime.TryParse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : new DateTime();
        }
    }
}
