/*
 * Holds four time-zone fields as plain strings, with no parsing or validation. Each starts null
 * and is filled in by whoever builds the object.
 */
using System;

using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Logger;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils;

using System.Security.Cryptography;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model
{
    public class HwTimeZone
    {
        public string TimeZone { get; set; }
        public string TimeZoneName { get; set; }
        public string TimeZoneStyle { get; set; }
        public string TimeZoneDST { get; set; }

    }
}
