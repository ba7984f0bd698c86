/*
 * Drives a storage device's REST management API for NFS file systems: showing and hiding a file
 * system's .snapshot directory, reading snapshots, creating, splitting and deleting snapshot-based
 * copies, and querying NFS support, version and file system lists. Each request sent here is an
 * HTTPS URI built from host, port and the deviceId in the client's tokenSnForDevices entry for
 * that host. It goes through SendRequest and is judged by error.code in the JSON reply, with 0
 * meaning success. Export and unexport share the static isFsSnapPathVisible map, keyed by
 * deviceId, "_" and the bare file system id, so unexport hides only directories that export turned
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Internal;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Factory;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils;
using System.Text.RegularExpressions;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Service
{
    /// <summary>
    /// Holds no per-host state beyond the logger. Device identity comes from the client passed to
    /// each call, and visibility history lives in the static map on CGalvorioStorageClient, so one
    /// instance can be used for several hosts.
    /// </summary>
    public class NfsFsService
    {
        /// <summary>
        /// Used for trace and error output, and handed to every NfsShareServie and SystemService
        /// singleton lookup made here.
        /// </summary>
        private readonly IStoragePluginLogger _logger;

        /// <summary>
        /// Leaves _logger unset, so any branch that logs, or that hands _logger to getSingleton,
        /// works with null.
        /// </summary>
        public NfsFsService() { }
        public NfsFsService(IStoragePluginLogger logger) { _logger = logger; }

        /// <summary>
        /// Exposes a snapshot of the file system behind an NFS share through its .snapshot
        /// directory and returns the export holding the snapshot path. A refused auth client throws;
        /// the later steps only log their failures.
        /// </summary>
        public HwNFSSnapshotExport GetNFSSnapshotExportByShareId(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId, string nfsShareId, string[] ipAddrs
            , INFSHost nfsHost)
        {
            // The export carries only the caller's addresses until the end. SnapshotSharePath is
            // set only when the snapshot is found, so the method returns an export rather than
            // null even when the path is missing.
            HwNFSSnapshotExport nfsExport = new HwNFSSnapshotExport(ipAddrs);

            // The share supplies both VolumeId, the file system whose snapshot directory is
            // changed, and Path, the base of the snapshot share path built below.
            HwNFSShare nfsShare = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsShareByShareId(_client, _hostName, _port, nfsShareId);

            // The addresses granted access here come from nfsHost, not from ipAddrs; ipAddrs only
            // travels inside the returned export. A host with three addresses causes three
            // authorization calls, all made before the file system is touched.
            foreach (String s in nfsHost.IpAddresses)
            {
                _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: The ip {s} will be added.");
                SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).addAuthClientByShareId(_client, _hostName, _port, nfsShareId, s, 0);
            }
            // Need to export the corresponding file system
            if (nfsShare.VolumeId != null)
            {
                // Visibility is read before any change so the map can record the state this call
                // found. IsFsShowSnapDir also returns false when its query fails, so a failed
                // check is treated as hidden and leads to the PUT below.
                if (!IsFsShowSnapDir(_client, _hostName, _port, nfsShare.VolumeId))
                {
                    // Recording false marks that this export is turning the directory on, so
                    // UnexportNfsSnapshotByShareId will hide it again. Example key: deviceId "D1"
                    // and VolumeId "nfs_5" give "D1_5".
                    if (CGalvorioStorageClient.isFsSnapPathVisible.ContainsKey(_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsShare.VolumeId.Replace("nfs_", "")))
                    {
                        CGalvorioStorageClient.isFsSnapPathVisible[_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsShare.VolumeId.Replace("nfs_", "")] = false;
                    }
                    else
                    {
                        CGalvorioStorageClient.isFsSnapPathVisible.Add(_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsShare.VolumeId.Replace("nfs_", ""), false);
                    }
                    // Asks the device to show the file system's .snapshot directory. A failing
                    // reply below is only logged, and the method still goes on to look up the
                    // snapshot and build the path.
                    var param = "{\"ISSHOWSNAPDIR\":\"true\"}";

                    var uri = string.Format("https://{0}:{1}/deviceManager/rest/{2}/filesystem/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], nfsShare.VolumeId.Replace("nfs_", ""));

                    var responseContent = _client.SendRequest(uri, param, "PUT");

                    JObject jsonObj = JsonConvert.DeserializeObject<JObject>(responseContent);

                    int resCode = Convert.ToInt32(jsonObj["error"]["code"].ToString());
                    // Only code 0 counts as success. The error branch reads code and description
                    // with ?. so a reply lacking either still produces a log line.
                    if (resCode == 0)
                    {
                        _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: The nfs file system {nfsShare.VolumeId} is exported.");
                    }
                    else
                    {
                        _logger.Error($"Galvorio_log: Export nfs file system {nfsShare.VolumeId} failed with error code : {jsonObj["error"]["code"]?.ToString()} error message : {jsonObj["error"]["description"]?.ToString()}");
                    }
                }
                else
                {
                    // Recording true means the directory was already visible before this export,
                    // so the matching unexport leaves it visible.
                    if (CGalvorioStorageClient.isFsSnapPathVisible.ContainsKey(_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsShare.VolumeId.Replace("nfs_", "")))
                    {
                        CGalvorioStorageClient.isFsSnapPathVisible[_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsShare.VolumeId.Replace("nfs_", "")] = true;
                    }
                    else
                    {
                        CGalvorioStorageClient.isFsSnapPathVisible.Add(_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsShare.VolumeId.Replace("nfs_", ""), true);
                    }
                    _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: The nfs file system {nfsShare.VolumeId}is already exported.");
                }
            }
            else
            {
                _logger.Error("Galvorio_log: No corresponding file system can be found for this nfs share.");
            }

            // The snapshot lookup runs even when VolumeId was null or the PUT above failed. Only a
            // null snapshot stops the path from being set.
            HwNfsSnapshot nfsSnap = GetNfsSnapshotBySnapId(_client, _hostName, _port, snapshotId);

            if (nfsSnap != null)
            {
                // Example: share Path "/fs1" and snapshot Name "daily" give
                // "/fs1/.snapshot/daily".
                StringBuilder sharePath = new StringBuilder();
                sharePath.Append(nfsShare.Path);
                sharePath.Append("/.snapshot/");
                sharePath.Append(nfsSnap.Name);

                _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: concacted snapshot share path : {sharePath}");

                nfsExport.SnapshotSharePath = sharePath.ToString();
            }
            else
            {
                // SnapshotSharePath stays unset in this branch, and the export is still returned
                // to the caller.
                _logger.Error($"Galvorio_log: The nfs snapshot has not been generated yet.");
            }
            return nfsExport;
        }

        /// <summary>
        /// Applies the same visibility step as the share-based export, but is driven by a file
        /// system id. It does no share lookup, grants no client access, and builds no snapshot
        /// path. Unlike that version, a failed PUT or a null id throws CStorageException.
        /// </summary>
        public HwNFSSnapshotExport GetNFSSnapshotExportByNfsFsId(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId, string nfsFsId, string[] ipAddrs)
        {
            HwNFSSnapshotExport nfsExport = new HwNFSSnapshotExport(ipAddrs);
            // Need to export the corresponding file system
            if (nfsFsId != null)
            {
                if (!IsFsShowSnapDir(_client, _hostName, _port, nfsFsId))
                {
                    // The map entry is written before the PUT. If the PUT fails and throws, the
                    // entry stays false, and a later unexport will send the hide request.
                    if (CGalvorioStorageClient.isFsSnapPathVisible.ContainsKey(_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsFsId.Replace("nfs_", "")))
                    {
                        CGalvorioStorageClient.isFsSnapPathVisible[_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsFsId.Replace("nfs_", "")] = false;
                    }
                    else
                    {
                        CGalvorioStorageClient.isFsSnapPathVisible.Add(_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsFsId.Replace("nfs_", ""), false);
                    }
                    var param = "{\"ISSHOWSNAPDIR\":\"true\"}";

                    var uri = string.Format("https://{0}:{1}/deviceManager/rest/{2}/filesystem/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], nfsFsId.Replace("nfs_", ""));

                    var responseContent = _client.SendRequest(uri, param, "PUT");

                    JObject jsonObj = JsonConvert.DeserializeObject<JObject>(responseContent);

                    int resCode = Convert.ToInt32(jsonObj["error"]["code"].ToString());
                    if (resCode == 0)
                    {
                        _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: The nfs file system is exported.");
                    }
                    else
                    {
                        _logger.Error($"Galvorio_log: Export nfs snapshot failed with error code : {jsonObj["error"]["code"]?.ToString()} error message : {jsonObj["error"]["description"]?.ToString()}");
                        throw new CStorageException($"Export nfs snapshot failed with error code : {jsonObj["error"]["code"]?.ToString()} error message : {jsonObj["error"]["description"]?.ToString()}");
                   }
                }
                else
                {
                    if (CGalvorioStorageClient.isFsSnapPathVisible.ContainsKey(_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsFsId.Replace("nfs_", "")))
                    {
                        CGalvorioStorageClient.isFsSnapPathVisible[_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsFsId.Replace("nfs_", "")] = true;
                    }
                    else
                    {
                        CGalvorioStorageClient.isFsSnapPathVisible.Add(_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsFsId.Replace("nfs_", ""), true);
                    }
                    _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: The nfs file system is already exported.");
                }
            }
            else
            {
                _logger.Error("Galvorio_log: No corresponding file system can be found for this nfs share.");
                throw new CStorageException("No corresponding file system can be found for this nfs share.");
            }

            return nfsExport;
        }

        /// <summary>
        /// Reverses GetNFSSnapshotExportByShareId for the share's file system. It sends the hide
        /// request only when the directory is currently visible and the map has no entry, or a
        /// false entry, for it. A failed hide throws CStorageException; a null VolumeId is only
        /// logged.
        /// </summary>
        public void UnexportNfsSnapshotByShareId(CGalvorioRESTClient _client, string _hostName, int _port, string nfsShareId, INFSHost nfsHost)
        {
            HwNFSShare nfsShare = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsShareByShareId(_client, _hostName, _port, nfsShareId);

            // Need to exit the corresponding file system
            if (nfsShare.VolumeId != null)
            {
                // When the directory is already hidden, nothing is sent and the map is left
                // unchanged.
                if (IsFsShowSnapDir(_client, _hostName, _port, nfsShare.VolumeId))
                {
                    _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: current check key is : {_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsShare.VolumeId.Replace("nfs_", "")}");
                    // A missing key counts like false: with no recorded prior state, the directory
                    // is hidden. An entry of true, for example "D1_5" = true, keeps the directory
                    // visible, and the method returns without a request or a log line. The entry
                    // is not removed after hiding; the next export overwrites it.
                    if (!CGalvorioStorageClient.isFsSnapPathVisible.ContainsKey(_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsShare.VolumeId.Replace("nfs_", ""))
                        || !CGalvorioStorageClient.isFsSnapPathVisible[_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsShare.VolumeId.Replace("nfs_", "")])
                    {
                        // Turns the .snapshot directory off again through the same filesystem
                        // endpoint that the export uses.
                        var param = "{\"ISSHOWSNAPDIR\":\"false\"}";

                        var uri = string.Format("https://{0}:{1}/deviceManager/rest/{2}/filesystem/{3}",
                                    _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], nfsShare.VolumeId.Replace("nfs_", ""));

                        var responseContent = _client.SendRequest(uri, param, "PUT");

                        JObject jsonObj = JsonConvert.DeserializeObject<JObject>(responseContent);

                        int resCode = Convert.ToInt32(jsonObj["error"]["code"].ToString());
                        if (resCode == 0)
                        {
                            _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: The nfs file system {nfsShare.VolumeId} has been unexported.");
                        }
                        else
                        {
                            _logger.Error($"Galvorio_log: Unexport nfs file system {nfsShare.VolumeId} failed with error code : {jsonObj["error"]["code"]?.ToString()} error message : {jsonObj["error"]["description"]?.ToString()}");
                            throw new CStorageException($"Unexport nfs file system {nfsShare.VolumeId} failed with error code : {jsonObj["error"]["code"]?.ToString()} error message : {jsonObj["error"]["description"]?.ToString()}");
                        }
                    }
                }
                else
                {
                    _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: The nfs file system is already unexported or no need unexport.");
                }
            }
            else
            {
                _logger.Error("Galvorio_log: No corresponding file system can be found for this nfs share.");
            }
        }

        /// <summary>
        /// Makes the same decision as UnexportNfsSnapshotByShareId, but takes the file system id
        /// directly. The id may still carry the "nfs_" prefix, because every use of it strips the
        /// prefix. A null id is logged, not thrown.
        /// </summary>
        public void UnexportNfsSnapshotByNfsFsId(CGalvorioRESTClient _client, string _hostName, int _port, string nfsFsId)
        {
            if (nfsFsId != null)
            {
                if (IsFsShowSnapDir(_client, _hostName, _port, nfsFsId))
                {
                    _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: current check key is : {_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsFsId.Replace("nfs_", "")}");
                    if (!CGalvorioStorageClient.isFsSnapPathVisible.ContainsKey(_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsFsId.Replace("nfs_", ""))
                        || !CGalvorioStorageClient.isFsSnapPathVisible[_client.tokenSnForDevices[_hostName]["deviceId"] + "_" + nfsFsId.Replace("nfs_", "")])
                    {
                        var param = "{\"ISSHOWSNAPDIR\":\"false\"}";

                        var uri = string.Format("https://{0}:{1}/deviceManager/rest/{2}/filesystem/{3}",
                                    _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], nfsFsId.Replace("nfs_", ""));

                        var responseContent = _client.SendRequest(uri, param, "PUT");

                        JObject jsonObj = JsonConvert.DeserializeObject<JObject>(responseContent);

                        int resCode = Convert.ToInt32(jsonObj["error"]["code"].ToString());
                        if (resCode == 0)
                        {
                            _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: The nfs file system has been unexported.");
                        }
                        else
                        {
                            _logger.Error($"Galvorio_log: Unexport nfs snapshot failed with error code : {jsonObj["error"]["code"]?.ToString()} error message : {jsonObj["error"]["description"]?.ToString()}");
                            throw new CStorageException($"Unexport nfs snapshot failed with error code : {jsonObj["error"]["code"]?.ToString()} error message : {jsonObj["error"]["description"]?.ToString()}");
                        }
                    }
                }
                else
                {
                    _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: The nfs file system is already unexported.");
                }
            }
            else
            {
                _logger.Error("Galvorio_log: No corresponding file system can be found for this nfs share.");
            }
        }
        /// <summary>
        /// Reads ISSHOWSNAPDIR from the file system record and parses it with bool.Parse, which
        /// accepts "true" or "false" in any case. It returns false both for a hidden directory and
        /// for a failed or empty reply, so callers cannot tell these apart.
        /// </summary>
        public bool IsFsShowSnapDir(CGalvorioRESTClient _client, string _hostName, int _port, string fsId)
        {
            bool showSnap = false;

            // Replace removes every "nfs_" in the id, not only a leading one: "nfs_12" becomes
            // "12", and a bare "12" passes through unchanged.
            var uri = string.Format("https://{0}:{1}/deviceManager/rest/{2}/filesystem/{3}",
                        _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], fsId.Replace("nfs_", ""));

            var responseContent = _client.SendRequest(uri, null, "GET");

            JObject jsonObj = JsonConvert.DeserializeObject<JObject>(responseContent);

            int resCode = Convert.ToInt32(jsonObj["error"]["code"].ToString());
            // A success reply without data leaves showSnap false and logs nothing.
            if (resCode == 0 && jsonObj["data"] != null)
            {
                showSnap = bool.Parse(jsonObj["data"]["ISSHOWSNAPDIR"].ToString());
            }
            else
            if (resCode != 0)
            {
                _logger.Error($"Galvorio_log: Check if file system can show snapshot dir failed with error code : {jsonObj["error"]["code"]?.ToString()} error message : {jsonObj["error"]["description"]?.ToString()}");
            }
            return showSnap;


        }

        /// <summary>
        /// Fetches one file system snapshot and maps its fields into HwNfsSnapshot. Returns null
        /// when the device reports an error or sends no data.
        /// </summary>
        public HwNfsSnapshot GetNfsSnapshotBySnapId(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId)
        {
            HwNfsSnapshot nfsSnap = null;
            var uri = string.Format("https://{0}:{1}/deviceManager/rest/{2}/fssnapshot/{3}",
                                        _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], snapshotId);

            // vstoreId is appended only when it is neither "" nor "0". A vstoreId of "3" gives
            // ".../fssnapshot/42?vstoreId=3", while "0" leaves the URI as it is.
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                uri = string.Format("{0}?vstoreId={1}", uri, vstoreId);
            }
            var responseContent = _client.SendRequest(uri, null, "GET");

            JObject jsonObj = JsonConvert.DeserializeObject<JObject>(responseContent);

            int resCode = Convert.ToInt32(jsonObj["error"]["code"].ToString());
            if (resCode == 0 && jsonObj["data"] != null)
            {
                // PARENTID gets the "nfs_" prefix, so the parent id has the same form as the share
                // VolumeId values that other methods here strip. The third constructor argument is
                // always an empty string.
                nfsSnap =
                    new HwNfsSnapshot(jsonObj["data"]["NAME"].ToString(), jsonObj["data"]["ID"].ToString()
                        , "", jsonObj["data"]["TIMESTAMP"].ToString(), "nfs_" + jsonObj["data"]["PARENTID"].ToString(), jsonObj["data"]["HEALTHSTATUS"].ToString());
                nfsSnap.FsName = jsonObj["data"]["PARENTNAME"].ToString();
            }
            else
            if (resCode != 0)
            {
                _logger.Error($"Galvorio_log: Get nfs snapshot by id failed with error code : {jsonObj["error"]["code"]?.ToString()} error message : {jsonObj["error"]["description"]?.ToString()}");
            }
                return nfsSnap;
        }

        /// <summary>
        /// Creates a copy file system from a snapshot of the share's file system, then looks up the
        /// share at "/" plus the copy name and returns its details. Returns null without sending
        /// any request when the share has no VolumeId. A device error on creation throws
        /// CStorageException.
        /// </summary>
        public HwNfsShareClone CreateNfsCopyBySnapshotId(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId,
                                    string nfsFsCopyName, string nfsShareId)
        {
            HwNfsShareClone nfsShareClone = null;

            // Get corresponding file system
            HwNFSShare nfsShare = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsShareByShareId(_client, _hostName, _port, nfsShareId);

            if (nfsShare.VolumeId != null)
            {
                // Example: nfsFsCopyName "copy1", VolumeId "nfs_7" and snapshotId "42" produce
                // {"NAME":"copy1","PARENTFILESYSTEMID":"7","PARENTSNAPSHOTID":"42","ALLOCTYPE":1}.
                StringBuilder param = new StringBuilder("{\"NAME\":\"");
                param.Append(nfsFsCopyName);
                param.Append("\",\"PARENTFILESYSTEMID\":\"");
                param.Append(nfsShare.VolumeId.Replace("nfs_", ""));
                param.Append("\",\"PARENTSNAPSHOTID\":\"");
                param.Append(snapshotId);
                param.Append("\",\"ALLOCTYPE\":1}");

                var uri = string.Format("https://{0}:{1}/deviceManager/rest/{2}/filesystem", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);

                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    uri = string.Format("{0}?vstoreId={1}", uri, vstoreId);
                }
                var responseContent = _client.SendRequest(uri, param.ToString(), "POST");

                JObject jsonObj = JsonConvert.DeserializeObject<JObject>(responseContent);

                int resCode = Convert.ToInt32(jsonObj["error"]["code"].ToString());
                if (resCode == 0)
                {
                    // The path used for the share query is "/" plus the copy name, so the name
                    // "copy1" gives "/copy1".
                    StringBuilder clonedSharePath = new StringBuilder();
                    clonedSharePath.Append("/");
                    clonedSharePath.Append(nfsFsCopyName);
                    _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: cloned share path is : {clonedSharePath}");

                    // The first match supplies Id, and its Name with every "/" removed, so
                    // "/copy1" becomes "copy1". An empty result throws ArgumentOutOfRangeException
                    // at index 0, after the file system has already been created.
                    List<HwNFSShare> nfsShareQueryList = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger)
                                                            .GetNfsShareListBySharePath(_client, _hostName, _port, clonedSharePath.ToString(), null);

                    nfsShareClone = new HwNfsShareClone();
                    // A single trailing slash is trimmed. "copy1" gives "/copy1" unchanged, while
                    // an empty name gives "/" and then "".
                    nfsShareClone.CloneSharePath = clonedSharePath.ToString().EndsWith("/") ? clonedSharePath.ToString().Substring(0, clonedSharePath.ToString().Length - 1) : clonedSharePath.ToString();
                    nfsShareClone.Id = nfsShareQueryList[0].Id;
                    nfsShareClone.Name = nfsShareQueryList[0].Name.Replace("/", "");
                    nfsShareClone.NFSShareId = nfsShareId;
                    nfsShareClone.SnapshotId = snapshotId;

                    _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: The nfs file system clone is created.");
                }
                else
                {
                    _logger.Error($"Galvorio_log: Create nfs file system clone failed with error code : {jsonObj["error"]["code"]?.ToString()} error message : {jsonObj["error"]["description"]?.ToString()}");
                    throw new CStorageException($"Create nfs file system clone failed with error code : {jsonObj["error"]["code"]?.ToString()} error message : {jsonObj["error"]["description"]?.ToString()}");
                }
            }

            return nfsShareClone;
        }

        /// <summary>
        /// Switches SPLITENABLE on or off for a file system through filesystem_split_switch. fsID
        /// is sent as given, without stripping "nfs_". An error is only logged, so the outcome
        /// shows up in the log; getNfsFsByFsId reads SPLITPROGRESS.
        /// </summary>
        public void switchSplitFilesystem(CGalvorioRESTClient _client, string _hostName, int _port, bool splitEnable, string fsID)
        {
            StringBuilder param = new StringBuilder("{\"ID\":\"");
            param.Append(fsID);
            param.Append("\",\"SPLITENABLE\":");
            param.Append(splitEnable ? "true" : "false");
            // Example: splitEnable true and fsID "9" produce
            // {"ID":"9","SPLITENABLE":true,"SPLITSPEED": "4",  "ISDELETEPARENTSNAPSHOT": false};
            // SPLITSPEED and ISDELETEPARENTSNAPSHOT never vary.
            param.Append(",\"SPLITSPEED\": \"4\",  \"ISDELETEPARENTSNAPSHOT\": false}");

            var uri = string.Format("https://{0}:{1}/deviceManager/rest/{2}/filesystem_split_switch", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            var responseContent = _client.SendRequest(uri, param.ToString(), "PUT");

            JObject jsonObj = JsonConvert.DeserializeObject<JObject>(responseContent);

            int resCode = Convert.ToInt32(jsonObj["error"]["code"].ToString());
            if (resCode == 0)
            {
                _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: The nfs file system {fsID} split {(splitEnable ? "started" : "stopped")}");
            }
            else
            {
                _logger.Error($"Galvorio_log: split nfs file system {fsID} failed with error code : {jsonObj["error"]["code"]?.ToString()} error message : {jsonObj["error"]["description"]?.ToString()}");
            }
        }

        /// <summary>
        /// Removes a copy by its share id. It first deletes every share that GetNfsShareListByFs
        /// returns for the share's file system, then deletes the file system itself. Shares go
        /// first, so a failed file system DELETE, which throws CStorageException, leaves those
        /// shares already deleted.
        /// </summary>
        public void DeleteNfsCopyByNfsCloneId(CGalvorioRESTClient _client, string _hostName, int _port, string nfsShareCloneId)
        {
            HwNFSShare nfsShare = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsShareByShareId(_client, _hostName, _port, nfsShareCloneId);

            // The export host list is read once and passed to GetNfsShareListByFs; its address
            // count is only logged.
            IStorageNFSExport nfsHosts = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsExport(_client, _hostName, _port);
            _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: Export IP Addresses count is : {nfsHosts.IpAddresses.Count().ToString()}");

            // The file system id comes from the share's VolumeId with "nfs_" removed, so the share
            // must have a VolumeId for this line and the DELETE below.
            List<HwNFSShare> nfsShareCountList = SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).GetNfsShareListByFs(_client, _hostName, _port, nfsShare.VolumeId.Replace("nfs_", ""), nfsHosts);
            foreach (HwNFSShare tmpShare in nfsShareCountList)
            {
                SingletonContainer.Instance().getSingleton<NfsShareServie>(_logger).DeleteNfsShare(_client, _hostName, _port, tmpShare.Id);
            }

            var uri = string.Format("https://{0}:{1}/deviceManager/rest/{2}/filesystem/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], nfsShare.VolumeId.Replace("nfs_", ""));
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                uri = string.Format("{0}?vstoreId={1}", uri, vstoreId);
            }
            var responseContent = _client.SendRequest(uri, null, "DELETE");

            JObject jsonObj = JsonConvert.DeserializeObject<JObject>(responseContent);

            int resCode = Convert.ToInt32(jsonObj["error"]["code"].ToString());
            if (resCode == 0)
            {
                _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: Delete cloned nfs file system {nfsShare.VolumeId.Replace("nfs_", "")} successfully");
            }
            else
            {
                _logger.Error($"Galvorio_log: Delete cloned nfs file system {nfsShare.VolumeId.Replace("nfs_", "")} failed with error : {jsonObj["error"]["description"].ToString()}");
                throw new CStorageException($"Delete cloned nfs file system {nfsShare.VolumeId.Replace("nfs_", "")} failed with error : {jsonObj["error"]["description"].ToString()}");
            }
        }
        /// <summary>
        /// Reports NFS support when any of SUPPORTV3, SUPPORTV4 or SUPPORTV41 in the nfsservice
        /// record reads "true". A device error or a reply without data returns false.
        /// </summary>
        public bool checkIfSupportNfs(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            bool isSupportNfs = false;
            var uri = string.Format("https://{0}:{1}/deviceManager/rest/{2}/nfsservice", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);

            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                uri = string.Format("{0}?vstoreId={1}", uri, vstoreId);
            }
            var responseContent = _client.SendRequest(uri, null, "GET");

            JObject jsonObj = JsonConvert.DeserializeObject<JObject>(responseContent);

            int resCode = Convert.ToInt32(jsonObj["error"]["code"].ToString());
            if (resCode == 0 && jsonObj["data"] != null)
            {
                // Each field's text is compared with "true" case-sensitively, and any one match is
                // enough.
                if (jsonObj["data"]["SUPPORTV3"].ToString().Equals("true")
                    || jsonObj["data"]["SUPPORTV4"].ToString().Equals("true")
                    || jsonObj["data"]["SUPPORTV41"].ToString().Equals("true"))
                {
                    isSupportNfs = true;
                }
                _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: Check if supported nfs : {isSupportNfs.ToString()}");
            }
            else
            if (resCode != 0)
            {
                _logger.Error($"Galvorio_log: Check if supported nfs failed with error code : {jsonObj["error"]["code"]?.ToString()} error message : {jsonObj["error"]["description"]?.ToString()}");
            }

            return isSupportNfs;
        }

        /// <summary>
        /// Decides copy support from PRODUCTVERSION followed by patchVersion, both read from
        /// SystemService.GetSystemInfo. It splits the combined string at each run of letters and
        /// compares the numeric pieces. A string that does not start with "V" or "v" returns false.
        /// </summary>
        public bool checkIfSupportNfsClone(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            bool isSupportNfsClone = false;

            Dictionary<string, string> systemInfo = SingletonContainer.Instance().getSingleton<SystemService>(_logger).GetSystemInfo(_client, _hostName, _port);
            string versionStr = systemInfo["PRODUCTVERSION"] + systemInfo["patchVersion"];
            // Once the V check passes, arr[0] is empty and the numbers start at arr[1]. int.Parse
            // reads leading zeros, so "006" counts as 6.
            Regex r = new Regex("[A-Za-z]+");
            string[] arr = r.Split(versionStr);

            // "V300R006C10" plus "SPC100" splits to "", "300", "006", "10", "100": 300 is not
            // above 300 and 6 is not above 6, but 10 >= 10, so the result is true.
            // "V300R006C00SPC100" fails that test with 0 but passes the last branch through 100.
            // "V300R006C00" with no patch has four pieces and returns false.
            if (versionStr.ToUpper().StartsWith("V"))
            {
                if (int.Parse(arr[1]) > 300)
                {
                    isSupportNfsClone = true;
                }
                else if (int.Parse(arr[1]) == 300 && arr.Length > 2 && (int.Parse(arr[2]) > 6 || int.Parse(arr[2]) == 6 && arr.Length > 3 && int.Parse(arr[3]) >= 10))
                {
                    isSupportNfsClone = true;
                }
                else if (arr.Length >= 5)
                {
                    if (int.Parse(arr[1]) == 300 && int.Parse(arr[2]) == 6 && int.Parse(arr[3]) == 0 && int.Parse(arr[4]) >= 100)
                    {
                        isSupportNfsClone = true;
                    }
                }
            }
            return isSupportNfsClone;
        }

        /// <summary>
        /// Pages through all file systems and returns the list collected so far without throwing.
        /// The loop ends on a short page, an empty or missing page, an oversized page, or a device
        /// error.
        /// </summary>
        public List<HwNfsFs> GetAllNfsFs(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            List<HwNfsFs> nfsFsList = new List<HwNfsFs>();

            int i = 0;
            while (true)
            {
                // Page i asks for [i*PAGE_STEP-(i+1)*PAGE_STEP], so the first request is
                // [0-PAGE_STEP] and the second is [PAGE_STEP-2*PAGE_STEP].
                var uri = string.Format("https://{0}:{1}/deviceManager/rest/{2}/filesystem?range=[{3}-{4}]",
                                       _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], i * HwConstants.PAGE_STEP, (i + 1) * HwConstants.PAGE_STEP);
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    // The URI already has a query string, so vstoreId is joined with & instead of
                    // ?.
                    uri = string.Format("{0}&vstoreId={1}", uri, vstoreId);
                }
                var responseContent = _client.SendRequest(uri, null, "GET");

                JObject jsonObj = JsonConvert.DeserializeObject<JObject>(responseContent);

                int resCode = Convert.ToInt32(jsonObj["error"]["code"].ToString());
                if (resCode == 0 && jsonObj["data"] != null)
                {
                    var dataSize = jsonObj["data"].ToArray().Length;
                    _logger.Message(EStoragePluginLogLevels.SPL_LOG_TRACE, $"Galvorio_log: Current query result size of nfs share list : {dataSize.ToString()}");

                    // A page of exactly PAGE_STEP entries counts as full and triggers another
                    // request. A page longer than PAGE_STEP is dropped whole and ends the loop.
                    // When the total is an exact multiple of PAGE_STEP, one extra request returns
                    // nothing and ends the loop.
                    if (dataSize > 0 && dataSize <= HwConstants.PAGE_STEP)
                    {
                        for (int j = 0; j < dataSize; j++)
                        {
                            HwNfsFs nfsFs =
                                new HwNfsFs(jsonObj["data"][j]["ID"].ToString(), jsonObj["data"][j]["NAME"].ToString(), jsonObj["data"][j]["ROOT"].ToString());
                            // Size is CAPACITY times 512 in ulong arithmetic, so a CAPACITY of
                            // 2097152 gives 1073741824.
                            nfsFs.Size = ulong.Parse(jsonObj["data"][j]["CAPACITY"].ToString()) * 512ul;
                            nfsFsList.Add(nfsFs);
                        }

                        if (dataSize < HwConstants.PAGE_STEP)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    if (resCode != 0)
                    {
                        _logger.Error($"Galvorio_log: Get all nfs file system failed with error code : {jsonObj["error"]["code"]?.ToString()} error message : {jsonObj["error"]["description"]?.ToString()}");
                        break;
                    }
                    else
                    {
                        break;
                    }
                }

                i++;
            }
            return nfsFsList;
        }

        /// <summary>
        /// Fetches one file system together with its copy-related fields. Returns null on a device
        /// error or a reply without data.
        /// </summary>
        public HwNfsFs getNfsFsByFsId(CGalvorioRESTClient _client, string _hostName, int _port, string fsId)
        {
            HwNfsFs nfsFs = null;
            // The prefix is stripped here, so the Replace inside the format call below finds
            // nothing left to remove.
            fsId = fsId.Replace("nfs_", "");
            var uri = string.Format("https://{0}:{1}/deviceManager/rest/{2}/filesystem/{3}",
                                        _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], fsId.Replace("nfs_", ""));

            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                uri = string.Format("{0}?vstoreId={1}", uri, vstoreId);
            }
            var responseContent = _client.SendRequest(uri, null, "GET");

            JObject jsonObj = JsonConvert.DeserializeObject<JObject>(responseContent);

            int resCode = Convert.ToInt32(jsonObj["error"]["code"].ToString());
            if (resCode == 0 && jsonObj["data"] != null)
            {
                nfsFs =
                    new HwNfsFs(jsonObj["data"]["ID"].ToString(), jsonObj["data"]["NAME"].ToString(), jsonObj["data"]["ROOT"].ToString());
                nfsFs.Size = ulong.Parse(jsonObj["data"]["CAPACITY"].ToString()) * 512ul;
                // ISCLONEFS is lowered and trimmed before the comparison, so "True" and " true "
                // both mark a copy, and any other text gives false.
                nfsFs.IsCloneFs = jsonObj["data"]["ISCLONEFS"].ToString().ToLower().Trim().Equals("true") ? true : false;
                // SPLITPROGRESS and PARENTSNAPSHOTID are stored as raw text without parsing, and
                // the snapshot id carries no "nfs_" prefix.
                nfsFs.splitProgress = jsonObj["data"]["SPLITPROGRESS"].ToString();
                nfsFs.SnapShotId = jsonObj["data"]["PARENTSNAPSHOTID"].ToString();
            }
            else
            if (resCode != 0)
            {
                _logger.Error($"Galvorio_log: Get Nfs file system by id failed with error code : {jsonObj["error"]["code"]?.ToString()} error message : {jsonObj["error"]["description"]?.ToString()}");
            }

            return nfsFs;
        }
    }

}
