/*
 * Gathers constants: name prefixes for objects the plugin creates on the array, HTTP method names,
 * keys for the token dictionary, REST object type codes and a page size. All are compile-time
 * constants, so changing one requires rebuilding every assembly that uses them.
 */
using System;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils
{
    public static class HwConstants
    {
        public const string HOST_PREFIX = "HwCylenoHost_";
        public const string HOST_GROUP_PREFIX = "HwCylenoHostGroup_";
        public const string LUN_GROUP_PREFIX = "HwCylenoLunGroup_";
        public const string MAPPING_VIEW_PREFIX = "HwCylenoMapView_";
        /// <summary>
        /// In CGalvorioRESTClient, only "GET" takes the GET path. The other method names are passed
        /// through the POST helper as the request method.
        /// </summary>
        public const String HTTP_METHOD_GET = "GET";
        public const String HTTP_METHOD_POST = "POST";
        public const String HTTP_METHOD_DELETE = "DELETE";
        public const String HTTP_METHOD_PUT = "PUT";

        public const String TEST = "test";

        /// <summary>
        /// These match the keys Login writes and DoSendRequest and keeplive read, but that code
        /// uses its own string literals, so changing a value here alone does not change those
        /// lookups.
        /// </summary>
        public const String IBASETOKEN = "iBaseToken";
        public const String DEVICEID = "deviceId";
        public const String vstoreId = "vstoreId";


        /// <summary>
        /// LUN前缀
        /// </summary>
        public const string LUN_PREFIX = "lun_";

        public const string NFS_PREFIX = "nfs_";

        public const string LUN_SNAP_PREFIX = "lun_snap_";

        public const string NFS_SNAP_PREFIX = "nfs_snap_";

        public const string LUN_NFS_RESTORE_PREFIX = "Cyleno_Bak_Restore";

        public const string PROD_SNAPSHOT_PREFIX = "Prod";

        public const int PAGE_STEP = 100;

        public const string INITIATOR_NODE_WWN = "INITIATORNODEWWN";
        public const string TARGET_PORT_WWN = "TARGETPORTWWN";
        public const string INITIATOR_PORT_WWN = "INITIATORPORTWWN";
        public const string TARGET_NODE_WWN = "TARGETNODEWWN";

        public const string SNAP_BAK_PREFIX = "HwCylenoBackup";

        //REST 对象类型

        public const string REST_TYPE_HOST_GROUP = "14";
        /// <summary>
        /// The type codes are kept as strings rather than integers.
        /// </summary>
        public const string REST_TYPE_LUN_GROUP = "256";
        public const string REST_TYPE_PORT_GROUP = "257";
        public const string REST_TYPE_MAPPING_VIEW = "245";
        public const string REST_TYPE_SNAPSHOT = "27";
        public const string REST_TYPE_LUN = "11";

        public const string RETURN_LOG_PREFIX = "----------return info------------";

        public const string LUN_TYPE_BAK_SNAPSHOT_PREFIX = "cyleno_clone_";


    }
}
