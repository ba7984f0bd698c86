/*
 * Holds daylight-saving settings as plain strings: adjustment time, begin and end date-times, mode
 * and time zone name, with no parsing or conversion.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwDateDST
    {
        public String DST_CONF_ADJUST_TIME { get; set; }

        public String DST_CONF_DATE_TIME_BEGIN { get; set; }

        public String DST_CONF_DATE_TIME_END { get; set; }

        public String DST_CONF_MODE { get; set; }

        public String SYS_DST_CONF_TIME_ZONE_NAME { get; set; }
    }
}
