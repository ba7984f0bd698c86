/*
 * Converts between DateTime and seconds since 1970-01-01, with fractions of a second kept.
 * 1970-01-02 gives 86400.
 */
using System;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils
{
    public class DateTimeUtil
    {
        // Convert time to seconds
        public static double ConvertDateTimeToDouble(DateTime dateTime)
        {
            // The epoch has DateTimeKind.Unspecified, and subtraction ignores Kind, so the result
            // is measured from whatever clock the input uses.
            DateTime unixStartTime = new DateTime(1970, 1, 1);

            return (dateTime - unixStartTime).TotalSeconds;
        }
        public static DateTime ConvertDoubleToDateTime(double utc)
        {
            DateTime unixStartTime = new DateTime(1970, 1, 1);
            return unixStartTime.AddSeconds(utc);
        }

    }

}
