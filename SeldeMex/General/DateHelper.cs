using System;
using System.Globalization;

namespace SeldeMex.General
{
    /// <summary>
    /// Reads the date strings the apps send: dates as yyyyMMdd, date and time as yyyyMMddHHmmss, as
    /// CorrespondenceTable reads them.
    /// </summary>
    public static class DateHelper
    {
        public static DateTime GetDateFromString(string value)
        {
            return DateTime.ParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        public static DateTime GetDateTimeFromString(string value)
        {
            return DateTime.ParseExact(value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }
    }
}
