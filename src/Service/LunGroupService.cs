/*
 * Manages LUN groups on a storage array through its REST interface and uses them to export
 * snapshots to iSCSI and Fibre Channel hosts, and to remove those exports. Each request URL is
 * built from the host name, the port and the deviceId stored for that host name in the client's
 * tokenSnForDevices, and each JSON reply is judged by its error.code, where 0 means success. To
 * export, the code resolves or registers the host, then finds or creates a chain of host group
 * (name prefix "HwCylenoHostGroup_"), mapping view and LUN group for it. It then adds the
 * snapshot, or a "cyleno_clone_" clone of it, to that LUN group, reads back the host LUN id and
 * builds the export objects. Unexporting removes the snapshot from its group or deletes the clone,
 * and the host-wide teardown deletes the whole chain once its LUN group is empty. Other services,
 * and this class itself, are fetched through SingletonContainer with the same logger.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Factory;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Internal;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils;
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Service
{
    /// <summary>
    /// Keeps no state besides the logger, so one instance can serve any number of arrays. Every
    /// method takes the REST client, host name and port on each call. The client must already hold
    /// a "deviceId" entry under that host name in tokenSnForDevices, because every URL below reads
    /// it.
    /// </summary>
    public class LunGroupService
    {
        /// <summary>
        /// Set only by the logger constructor. Each SingletonContainer service lookup in this class
        /// passes it along, and every method writes its progress and device errors to it.
        /// </summary>
        private readonly IStoragePluginLogger _logger = null;

        public LunGroupService()
        {
        }

        public LunGroupService(IStoragePluginLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Reads all LUN groups page by page. Request n asks for range
        /// [n*PAGE_STEP-(n+1)*PAGE_STEP], so the first three requests cover [0-PAGE_STEP],
        /// [PAGE_STEP-2*PAGE_STEP] and [2*PAGE_STEP-3*PAGE_STEP]. Only a page with exactly
        /// PAGE_STEP entries leads to another request. A short page, an empty page, a missing data
        /// field or a nonzero error code ends the loop. A device error returns the groups gathered
        /// so far; it throws no exception.
        /// </summary>
        public List<HwLunGroup> getAllLunGroups(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            List<HwLunGroup> lungroupList = new List<HwLunGroup>();
            int times = 0;
            while (true)
            {
                string urlRes = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lungroup?range=[{3}-{4}]", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], times * HwConstants.PAGE_STEP, (times + 1) * HwConstants.PAGE_STEP);
                string postResInfo = _client.SendRequest(urlRes, null, "GET");
                JObject postInfo = JsonConvert.DeserializeObject<JObject>(postResInfo);

                int resultCode = Convert.ToInt32(postInfo["error"]["code"].ToString());
                if (0 == resultCode && null != postInfo["data"])
                {
                    int resultSize = postInfo["data"].ToArray().Length;
                    _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Current query result size of lun group list : " + resultSize);
                    // A page with more than PAGE_STEP entries is handled like an empty one: it
                    // ends the loop and none of its entries are added.
                    if (resultSize > 0 && resultSize <= HwConstants.PAGE_STEP)
                    {
                        for (int index = 0; index < resultSize; index++)
                        {
                            // Only NAME and ID are kept from each entry; every other field of the
                            // reply is dropped.
                            HwLunGroup hwLunGroup = new HwLunGroup((postInfo["data"][index]["NAME"]).ToString(), (postInfo["data"][index]["ID"]).ToString());
                            lungroupList.Add(hwLunGroup);
                        }
                        // A short page must be the last one. For example, 3 entries on the first
                        // page means every group was read with a single request.
                        if (resultSize != HwConstants.PAGE_STEP) { break; }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    // Code 0 with no data ends paging without a log entry. Only a nonzero code is
                    // logged, and it also stops paging; it throws nothing.
                    if (0 != resultCode)
                    {
                        _logger.Error("Galvorio_log: Get all lun group failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
                        break;
                    }
                    break;
                }
                times++;
            }
            return lungroupList;
        }

        //新增发布出口
        public HwIScsiSnapshotExport GetRescanIScsiSnapshotExport(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId, string lunId, HwISCSIHost iscsiHost)
        {
            //先执行clone function 2131081742 导出 检索的快照
            HwLunClone lunCopy = null;
            // Finds or creates the clone of the snapshot and exports the clone to the iSCSI host,
            // not the snapshot itself. Any failure while looking up or creating the clone is
            // logged and rethrown as CStorageException. Failures in the export step that follows
            // the try block propagate unwrapped.
            try
            {
                // The clone name is built from the full snapshot id. For example, "lun_snap_42"
                // gives "cyleno_clone_lun_snap_42". UnMapRescanIscsiSnapshot and
                // UnMapRescanFCSnapshot look the clone up by this same name, so the format must
                // stay the same in all of them.
                string lunSnapshotCopyName = string.Format("cyleno_clone_{0}", snapshotId);

                //方法1
                HwLunSnapshot lunSnapshot = getExistHwLunSnapshot(_client, _hostName, _port, lunSnapshotCopyName, lunId);
                // A hit means a snapshot of lunId already has exactly the clone name. It is
                // reused, so repeated rescans of the same snapshot do not create a second clone
                // with the same name.
                if (null != lunSnapshot)
                {
                    _logger.Message(string.Format("Galvorio_log: Found the snapshot clone {0} is aready here!", lunSnapshotCopyName));
                    // The found snapshot is copied into an HwLunClone so both paths hand the same
                    // shape to the export step. Id and LunId describe the clone, while SnapshotId
                    // keeps the caller's source snapshot id.
                    lunCopy = new HwLunClone();
                    lunCopy.SCSIUniqueId = lunSnapshot.SCSIUniqueId;
                    lunCopy.Name = lunSnapshot.Name;
                    lunCopy.Id = lunSnapshot.Id;
                    lunCopy.LunId = lunSnapshot.LunId;
                    lunCopy.SnapshotId = snapshotId;
                }
                else
                {
                    //方法2
                    // 执行到这里说明已经无法检索到指定快照的克隆副本LUN，需要重新执行CreateLunSnapshotClone方式创建临时克隆副本
                    _logger.Message(string.Format("Galvorio_log: Create a new create snapshot clone {0} to export!", lunSnapshotCopyName));
                    // The clone name passed here is the same one getExistHwLunSnapshot searches
                    // for, so a later call with the same snapshotId and lunId takes the reuse path
                    // above.
                    lunCopy = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).CreateLunSnapshotClone(_client, _hostName, _port, snapshotId, lunSnapshotCopyName);
                }
            }
            catch (Exception e)
            {
                _logger.Error("Galvorio_log: Create lun snapshot clone failed with error : " + e.ToString());
                // Only e.Message goes into the new exception. The full exception text, including
                // the stack, is kept only in the error log entry written just before.
                throw new CStorageException(e.Message);
            }
            
            // The clone's Id is passed as the snapshotId of GetIScsiSnapshotExport, which strips
            // any "lun_snap_" prefix itself, so the id works with or without that prefix.
            return GetIScsiSnapshotExport(_client, _hostName, _port, lunCopy.Id, lunCopy.LunId, iscsiHost);
        }

        //新增检索快照
        //通过克隆的
        public HwLunSnapshot getExistHwLunSnapshot(CGalvorioRESTClient _client, string _hostName, int _port, string lunSnapshotCopyName, string lunId)
        {
            // Lists the snapshots of the given LUN through SnapshotService. A null or empty list
            // is logged as an error and gives null, the same result as a list without a name
            // match, so callers treat both as "no clone yet".
            List<HwLunSnapshot> lunSnapshotList = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).GetLunSnapshotsList(_client, _hostName, _port, lunId);
            if (null == lunSnapshotList || lunSnapshotList.Count < 1)
            {
                _logger.Error(string.Format("Galvorio_log: can not find any snapshots from the lun {0} ", lunId));
                return null;//如果出现这种没找到克隆的快照，直接返回空，上一级处理
            }
            // List.Find returns the first snapshot whose Name equals the clone name, compared
            // ordinally and case-sensitively, or null when none matches.
            return lunSnapshotList.Find((HwLunSnapshot s) => s.Name.Equals(lunSnapshotCopyName));
        }

        /// <summary>
        /// Makes a snapshot visible to an iSCSI host and describes the result. The host is looked
        /// up by IQN, and registered on the array if it is absent. This also sets iscsiHost.ID,
        /// which the association queries below read, so that lookup must run first. If the snapshot
        /// is not yet exposed to this host, it is added to the host's LUN group. Either way the
        /// host LUN id is read back and stamped on every iSCSI export. When no LUN group comes
        /// back, the method only logs a warning and returns null.
        /// </summary>
        public HwIScsiSnapshotExport GetIScsiSnapshotExport(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId, string lunId, HwISCSIHost iscsiHost)
        {
            HwIScsiSnapshotExport iscsiExport = null;
            string postBody = "";
            // IsSnapshotMapped only tells whether the snapshot is exposed to any initiator. The
            // per-host check in the condition below decides whether this particular host already
            // sees it.
            bool isMapped = IsSnapshotMapped(_client, _hostName, _port, snapshotId);
            string iscsiHostid = getIscsiHostIdByIqn(_client, _hostName, _port, iscsiHost);
            // All iSCSI exports of the array are fetched before mapping. Each one later gets the
            // same LUN number, the snapshot's host LUN id, and all of them go into the result.
            List<HwIScsiExport> exports = SingletonContainer.Instance().getSingleton<ISCSIService>(_logger).getAllIscisExports(_client, _hostName, _port);
            // The association is added when the snapshot is exposed to no initiator, or is exposed
            // but not to this host. Otherwise the existing mapping is kept and only its host LUN
            // id is read.
            if (!isMapped || (isMapped && !isSnapshotMappedToHost(_client, _hostName, _port, snapshotId, iscsiHostid)))
            {
                // Despite its name, GetLunGroupByIScsiIqn takes the resolved host id. It may
                // create the prefixed host group, a mapping view and a LUN group on the array as a
                // side effect.
                HwLunGroup lunGroup = GetLunGroupByIScsiIqn(_client, _hostName, _port, iscsiHostid);
                if (null != lunGroup)
                {
                    // The body carries the LUN group ID, object type 27 and the bare snapshot id.
                    // For example, "lun_snap_42" becomes ASSOCIATEOBJID "42". The unmap methods
                    // send the same type value in their DELETE requests.
                    postBody = "{\"ID\":\"" + lunGroup.ID + "\", \"ASSOCIATEOBJTYPE\":27, \"ASSOCIATEOBJID\":\"" + snapshotId.Replace("lun_snap_", "") + "\"}";
                    string urlRes = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lungroup/associate", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
                    string postResInfo = _client.SendRequest(urlRes, postBody, "POST");
                    JObject postInfo = JsonConvert.DeserializeObject<JObject>(postResInfo);

                    int resultCode = Convert.ToInt32(postInfo["error"]["code"].ToString());
                    if (0 == resultCode)
                    {
                        // Queries the snapshots associated with the host (association type "21"
                        // and the host's ID), filtered to this snapshot id. An empty list means
                        // the array does not yet show the snapshot under this host.
                        List<HwLunSnapshot> hwLunCopyList = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).associateQueryLunSnapshot(_client, _hostName, _port, "21", iscsiHost.ID, "ID::" + snapshotId.Replace("lun_snap_", ""));
                        // 执行associateQueryLunCopy方法查询是否关联成功
                        for (int times = 0; times < 25 && 0 == hwLunCopyList.Count; times++)
                        {
                            // Polls after the association: the first query plus at most 25
                            // retries, each after a 2000 ms sleep. That is a wait of up to about
                            // 50 seconds before giving up.
                            Thread.Sleep(2000);
                            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: associateQueryLunSnapshot: try time: " + times);
                            hwLunCopyList = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).associateQueryLunSnapshot(_client, _hostName, _port, "21", iscsiHost.ID, "ID::" + snapshotId.Replace("lun_snap_", ""));
                        }
                        // Still empty after every retry: the association was accepted but never
                        // appeared for this host. This is raised as an error instead of returning
                        // an export without a LUN number.
                        if (0 == hwLunCopyList.Count)
                        {
                            throw new CStorageException("Cannot find snapshot " + snapshotId.Replace("lun_snap_", "") + " under host " + iscsiHostid);
                        }
                        foreach (HwIScsiExport export in exports)
                        {
                            // HostLunId arrives as a string and is parsed as an integer. The first
                            // match in the list supplies the number for every export.
                            export.LUNNumber = int.Parse(hwLunCopyList[0].HostLunId);
                        }
                        IStorageiSCSIExport[] isArr = exports.ToArray();
                        // The export also carries the SCSI unique id of that same first match, so
                        // the LUN number and the id always describe one snapshot.
                        iscsiExport = new HwIScsiSnapshotExport(isArr, hwLunCopyList[0].SCSIUniqueId);
                    }
                    else
                    {
                        // A nonzero code on the associate request is logged with the array's code
                        // and description, but the exception thrown carries only a generic
                        // message.
                        _logger.Error("Galvorio_log: Export IScsi snapshot failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
                        throw new CStorageException("Export IScsi snapshot failed");
                    }
                }
                else
                {
                    _logger.Warning("Galvorio_log: The iscsi lun is not mapped");
                }
            }
            else
            {
                // Already exposed to this host: no associate request is sent, and the host LUN id
                // is read once without polling, because the mapping already exists.
                List<HwLunSnapshot> hwLunCopyList = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).associateQueryLunSnapshot(_client, _hostName, _port, "21", iscsiHost.ID, "ID::" + snapshotId.Replace("lun_snap_", ""));
                if (0 == hwLunCopyList.Count)
                {
                    throw new CStorageException("Cannot find snapshot " + snapshotId.Replace("lun_snap_", "") + " under host " + iscsiHostid);
                }
                foreach (HwIScsiExport export in exports)
                {
                    export.LUNNumber = int.Parse(hwLunCopyList[0].HostLunId);
                }
                IStorageiSCSIExport[] isArr = exports.ToArray();
                iscsiExport = new HwIScsiSnapshotExport(isArr, hwLunCopyList[0].SCSIUniqueId);
            }
            return iscsiExport;
        }

        //方便复用
        private bool isSnapshotMappedToHost(CGalvorioRESTClient _client,string _hostName, int _port,string snapshotId,string hostId) {
            // Asks HostService for the hosts associated with the snapshot (REST_TYPE_SNAPSHOT and
            // the snapshot id). Returns whether hostId is among their IDs, compared as exact
            // strings. An empty host list gives false.
            List<HwHost> hostList = SingletonContainer.Instance().getSingleton<HostService>(_logger).associateQueryHost(_client, _hostName, _port, HwConstants.REST_TYPE_SNAPSHOT, snapshotId);
            List<string> hostIdlist = hostList.Select(v => v.ID).ToList();
            return hostIdlist.Contains(hostId);
        }

        /// <summary>
        /// The Fibre Channel counterpart of GetRescanIScsiSnapshotExport. It reuses or creates the
        /// "cyleno_clone_" clone and exports the clone rather than the snapshot itself.
        /// </summary>
        public HwFcSnapshotExport GetRescanFcSnapshotExport(CGalvorioRESTClient _client, string _hostName, int _port, HwFcHost fcHost, string snapshotId, string lunId, IEnumerable<int> occupiedLunNumbers)
        {
            //先执行clone function 2131081742 导出 检索的快照
            HwLunClone lunCopy = null;
            // Same clone reuse-or-create logic as the iSCSI rescan path, with the same wrapping of
            // failures into CStorageException. occupiedLunNumbers is not used here; it is passed
            // through to GetFcSnapshotExport, where it decides whether the host LUN id must
            // change.
            try
            {
                string lunSnapshotCopyName = string.Format("cyleno_clone_{0}", snapshotId);

                //方法1
                HwLunSnapshot lunSnapshot = getExistHwLunSnapshot(_client, _hostName, _port, lunSnapshotCopyName, lunId);
                if (null != lunSnapshot)
                {
                    _logger.Message(string.Format("Galvorio_log: Found the snapshot clone {0} is aready here!", lunSnapshotCopyName));
                    lunCopy = new HwLunClone();
                    lunCopy.SCSIUniqueId = lunSnapshot.SCSIUniqueId;
                    lunCopy.Name = lunSnapshot.Name;
                    lunCopy.Id = lunSnapshot.Id;
                    lunCopy.LunId = lunSnapshot.LunId;
                    lunCopy.SnapshotId = snapshotId;
                }
                else 
                {
                    //方法2
                    // 执行到这里说明已经无法检索到指定快照的克隆副本LUN，需要重新执行CreateLunSnapshotClone方式创建临时克隆副本
                    _logger.Message(string.Format("Galvorio_log: Create a new create snapshot clone {0} to export!", lunSnapshotCopyName));
                    lunCopy = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).CreateLunSnapshotClone(_client, _hostName, _port, snapshotId, lunSnapshotCopyName);
                }            
            }
            catch (Exception e)
            {
                _logger.Error("Galvorio_log: Create lun snapshot clone failed with error : " + e.ToString());
                throw new CStorageException(e.Message);
            }
            // The clone's Id is passed as GetFcSnapshotExport's snapshotId. That method strips the
            // "lun_snap_" prefix before its first request.
            return GetFcSnapshotExport(_client, _hostName, _port, fcHost, lunCopy.Id, lunCopy.LunId, occupiedLunNumbers);
        }



        /// <summary>
        /// Exposes a snapshot to a Fibre Channel host and builds one export for each matching
        /// initiator/target WWN pair. The host is found through its adapters' WWPNs, which also
        /// writes the array's host id into fcHost.ID. The host group, mapping view and LUN group
        /// chain is resolved or created before the mapped check, so both branches may create
        /// objects on the array. If the host LUN id is one the caller reports as occupied, it is
        /// replaced with a free one.
        /// </summary>
        public HwFcSnapshotExport GetFcSnapshotExport(CGalvorioRESTClient _client, string _hostName, int _port, HwFcHost fcHost, string snapshotId, string lunId, IEnumerable<int> occupiedLunNumbers)
        {
            HwFcSnapshotExport fcExport = null;
            // The prefix is stripped once here, so every request and query below uses the bare id.
            // For example, "lun_snap_7" becomes "7".
            snapshotId = snapshotId.Replace("lun_snap_", "");
            string postBody = "";
            bool isMapped = IsSnapshotMapped(_client, _hostName, _port, snapshotId);
            // Throws CStorageException when no host matches the WWPNs. On success fcHost.ID holds
            // the host id that isSnapshotMappedToHost and the association queries below read.
            Tuple<string, IFibreChannelAdapter> hostIdTuple = getHostTupleByFcWWPN(_client, _hostName, _port, fcHost);
            // Item2 is the LUN group the snapshot is added to. Item3 is the mapping view whose id
            // is needed if the host LUN id has to be changed.
            Tuple<IFibreChannelAdapter, HwLunGroup, HwMappingView> lunGroupTuple = GetLunGroupByFcWWPN(_client, _hostName, _port, hostIdTuple);
            if (!isMapped || (isMapped && !isSnapshotMappedToHost(_client, _hostName, _port, snapshotId, fcHost.ID)))
            {
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Into if branch means not mapped, lun : " + lunId +" snapshot : "+snapshotId
                    +" occupied host lun id : "+JsonConvert.SerializeObject(occupiedLunNumbers));
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Host id is : " + fcHost.ID);
                HwLunGroup lunGroup = lunGroupTuple.Item2;
                if (null != lunGroup)
                {
                    // Same association body as the iSCSI path: group ID, type 27 and the already
                    // stripped snapshot id.
                    postBody = "{\"ID\":\"" + lunGroup.ID + "\", \"ASSOCIATEOBJTYPE\":27, \"ASSOCIATEOBJID\":\"" + snapshotId + "\"}";
                    string urlRes = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lungroup/associate", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
                    string postResInfo = _client.SendRequest(urlRes, postBody, "POST");
                    JObject postInfo = JsonConvert.DeserializeObject<JObject>(postResInfo);

                    int resultCode = Convert.ToInt32(postInfo["error"]["code"].ToString());
                    if (0 == resultCode)
                    {
                        List<HwLunSnapshot> hwLunCopyList = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).associateQueryLunSnapshot(_client, _hostName, _port, "21", fcHost.ID, "ID::" + snapshotId);
                        // 执行associateQueryLunCopy方法查询是否关联成功
                        for (int times = 0; times < 25 && 0 == hwLunCopyList.Count; times++)
                        {
                            // Same polling as the iSCSI path: the first query plus at most 25
                            // retries, 2000 ms apart.
                            Thread.Sleep(2000);
                            _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: associateQueryLunSnapshot： try time； " + times);
                            hwLunCopyList = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).associateQueryLunSnapshot(_client, _hostName, _port, "21", fcHost.ID, "ID::" + snapshotId);
                        }
                        if (0 == hwLunCopyList.Count)
                        {
                            throw new CStorageException("The snapshot cannot be found from device.");
                        }

                        // 分配虚拟化磁盘lun id冲突时，自动指定唯一虚拟化磁盘lun id
                        if (null != occupiedLunNumbers && occupiedLunNumbers.Contains(int.Parse(hwLunCopyList[0].HostLunId)))
                        {
                            // Runs only when the id the array assigned is in the caller's occupied
                            // set. The mapping view is read fresh for its AvailableHostLUNIdList.
                            // The search starts at 1 and steps up until an id is listed as
                            // available and is not occupied. For example, occupied {1, 2} with 1,
                            // 2 and 3 available gives 3.
                            HwMappingView mappingView = SingletonContainer.Instance().getSingleton<MappingViewService>(_logger).GetMappingViewById(_client, _hostName, _port, lunGroupTuple.Item3.ID);
                            int resultId = 1;
                            while (!mappingView.AvailableHostLUNIdList.Contains(resultId) || occupiedLunNumbers.Contains(resultId)) 
                            {
                                resultId++;
                            }
                            // The local entry is updated first so the exports built below carry
                            // the new id. modifyHostLunId then changes it on the array, and a
                            // false result aborts with an exception.
                            hwLunCopyList[0].HostLunId = resultId.ToString() ?? "";
                            bool isOk = SingletonContainer.Instance().getSingleton<MappingViewService>(_logger).modifyHostLunId(_client, _hostName, _port, lunGroupTuple.Item3.ID, snapshotId, resultId, HwConstants.REST_TYPE_SNAPSHOT);
                            if (!isOk)
                                throw new CStorageException("Modify host lun id failed for snapshot : " + snapshotId + " lun id : " + lunId);
                        }
                            // A pair from GetFcInitTarWwn yields an export when its
                            // INITIATORPORTWWN equals one of the host's adapter WWNs, compared
                            // case-insensitively with culture rules. The export gets the
                            // upper-cased target WWN and the adapter's WWN as given. For example,
                            // one matching initiator listed with two targets gives two exports. A
                            // host whose adapters match no pair gets an export with an empty list.
                            List<HwFcExport> fcExportList = new List<HwFcExport>();
                        List<Dictionary<string, string>> fcInitTarWwns = SingletonContainer.Instance().getSingleton<FibreChannelService>(_logger).GetFcInitTarWwn(_client, _hostName, _port, fcHost.ID);
                        foreach (Dictionary<string, string> map in fcInitTarWwns)
                        {
                            foreach (IFibreChannelAdapter adapter in fcHost.Adapters)
                            {
                                if (map["INITIATORPORTWWN"].Equals(adapter.PortWWN, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    HwFcExport export = new HwFcExport(int.Parse(hwLunCopyList[0].HostLunId), map["TARGETPORTWWN"].ToUpper(), adapter.PortWWN);
                                    fcExportList.Add(export);
                                }
                            }
                        }
                        IStorageFibreChannelExport[] isArr = fcExportList.ToArray();
                        fcExport = new HwFcSnapshotExport(isArr, hwLunCopyList[0].SCSIUniqueId);
                    }
                    else
                    {
                        // Unlike the iSCSI path, the array's code and description go into the
                        // thrown message as well as the log.
                        _logger.Error("Galvorio_log: Export fc snapshot failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
                        throw new CStorageException("Export fc snapshot failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
                    }
                }
                else
                {
                    _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The fc snapshot is not mapped");
                }
            }
            else
            {
                // Already mapped to this host: no association is sent and the host LUN id is read
                // once, without polling. The occupied-id handling and the building of exports
                // match the other branch.
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Into else branch means mapped, lun : " + lunId +" snapshot : "+snapshotId
                    +" occupied host lun id : " + JsonConvert.SerializeObject(occupiedLunNumbers));
                if (null == hostIdTuple)
                {
                    throw new CStorageException("No FC host can be found or the FC initiators are all down.");
                }
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Host id is : " + fcHost.ID);
                List<HwLunSnapshot> hwLunCopyList = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).associateQueryLunSnapshot(_client, _hostName, _port, "21", fcHost.ID, "ID::" + snapshotId);
                if (0 == hwLunCopyList.Count)
                {
                    throw new CStorageException("The snapshot cannot be found from device.");
                }

                // 分配虚拟化磁盘lun id冲突时，自动指定唯一虚拟化磁盘lun id
                if (null != occupiedLunNumbers && occupiedLunNumbers.Contains(int.Parse(hwLunCopyList[0].HostLunId)))
                {
                    // Same search as in the other branch: the lowest id from 1 upward that the
                    // mapping view lists as available and that the caller does not occupy.
                    HwMappingView mappingView = SingletonContainer.Instance().getSingleton<MappingViewService>(_logger).GetMappingViewById(_client, _hostName, _port, lunGroupTuple.Item3.ID);
                    int resultId = 1;
                    while (!mappingView.AvailableHostLUNIdList.Contains(resultId) || occupiedLunNumbers.Contains(resultId))
                    {
                        resultId++;
                    }
                    hwLunCopyList[0].HostLunId = resultId.ToString() ?? "";
                    bool isOk = SingletonContainer.Instance().getSingleton<MappingViewService>(_logger).modifyHostLunId(_client, _hostName, _port, lunGroupTuple.Item3.ID, snapshotId, resultId, HwConstants.REST_TYPE_SNAPSHOT);
                    if (!isOk)
                        throw new CStorageException("Modify host lun id failed for snapshot : " + snapshotId + " lun id : " + lunId);
                }

                List<HwFcExport> fcExportList = new List<HwFcExport>();
                List<Dictionary<string, string>> fcInitTarWwns = SingletonContainer.Instance().getSingleton<FibreChannelService>(_logger).GetFcInitTarWwn(_client, _hostName, _port, fcHost.ID);
                // Both counts are logged because an export appears only where an initiator WWN
                // from the array matches one of the host's adapters.
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: fcInitTarWwns size : " + fcInitTarWwns.Count + " fchost adapter size : "+fcHost.Adapters.Length);
                foreach (Dictionary<string, string> map in fcInitTarWwns)
                {
                    foreach (IFibreChannelAdapter adapter in fcHost.Adapters)
                    {
                        if (map["INITIATORPORTWWN"].Equals(adapter.PortWWN, StringComparison.CurrentCultureIgnoreCase))
                        {
                            HwFcExport export = new HwFcExport(int.Parse(hwLunCopyList[0].HostLunId), map["TARGETPORTWWN"].ToUpper(), adapter.PortWWN);
                            fcExportList.Add(export);
                        }
                    }
                }
                IStorageFibreChannelExport[] isArr = fcExportList.ToArray();
                fcExport = new HwFcSnapshotExport(isArr, hwLunCopyList[0].SCSIUniqueId);
            }
            return fcExport;
        }

        /// <summary>
        /// Reads the snapshot record, with the prefix stripped so that "lun_snap_5" and "5" both
        /// work. Returns its EXPOSEDTOINITIATOR flag, which must be text that bool.Parse accepts. A
        /// nonzero error code is logged and, like a reply without data, gives false instead of an
        /// exception, so callers treat an unreadable snapshot as not mapped.
        /// </summary>
        public bool IsSnapshotMapped(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId)
        {
            bool isMapped = false;
            string urlHost = string.Format("https://{0}:{1}/deviceManager/rest/{2}/snapshot/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], snapshotId.Replace("lun_snap_", ""));
            string postHostResInfo = _client.SendRequest(urlHost, null, "GET");
            JObject postHostInfo = JsonConvert.DeserializeObject<JObject>(postHostResInfo);
            int resultCode = Convert.ToInt32(postHostInfo["error"]["code"].ToString());
            if (0 == resultCode && null != postHostInfo["data"])
            {
                isMapped = bool.Parse((postHostInfo["data"]["EXPOSEDTOINITIATOR"]).ToString());//解析是否挂载到主机
            }
            else if (0 != resultCode)
            {
                _logger.Error("Galvorio_log: Check snapshot mapped failed with error code : " + postHostInfo["error"]["code"] + " error message : " + postHostInfo["error"]["description"]);
            }
            return isMapped;
        }

        /// <summary>
        /// Reads the same snapshot record and returns true when ISSCHEDULEDSNAP parses to any
        /// nonzero integer. For example, "1" gives true and "0" gives false. Errors and missing
        /// data give false, as in IsSnapshotMapped.
        /// </summary>
        public bool IsTimingSnapshot(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId)
        {
            bool isTiming = false;
            string urlHost = string.Format("https://{0}:{1}/deviceManager/rest/{2}/snapshot/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], snapshotId.Replace("lun_snap_", ""));
            string postHostResInfo = _client.SendRequest(urlHost, null, "GET");
            JObject postHostInfo = JsonConvert.DeserializeObject<JObject>(postHostResInfo);
            int resultCode = Convert.ToInt32(postHostInfo["error"]["code"].ToString());
            if (0 == resultCode && null != postHostInfo["data"])
            {
                isTiming = 0 != int.Parse(postHostInfo["data"]["ISSCHEDULEDSNAP"].ToString());
            }
            else if (0 != resultCode)
            {
                _logger.Error("Galvorio_log: Check snapshot mapped failed with error code : " + postHostInfo["error"]["code"] + " error message : " + postHostInfo["error"]["description"]);
            }
            return isTiming;
        }

        /// <summary>
        /// 解挂快照 iscsi模式
        /// </summary>
        /// <param name="_client">REST客户端</param>
        /// <param name="_hostName">IP</param>
        /// <param name="_port">端口</param>
        /// <param name="snapshotId">快照ID</param>
        public void UnMapRescanIscsiSnapshot(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId, string lunId, string lungroupId = null)
        {
            // Deletes the clone made for a rescan export, found by the same "cyleno_clone_" name.
            // When no such clone exists, the method returns without doing anything. The clone's Id
            // gets the "lun_snap_" prefix before DeleteVolumeSnapshot; for example, Id "88" is
            // passed as "lun_snap_88". Failures are logged and rethrown as CStorageException
            // carrying only the message.
            try
            {
                string lunSnapshotCopyName = string.Format("cyleno_clone_{0}", snapshotId);
                HwLunSnapshot copy = getExistHwLunSnapshot(_client, _hostName, _port, lunSnapshotCopyName, lunId);
                if(null == copy) {
                    return;
                }
                string copyId = "lun_snap_" + copy.Id;
                _logger.Message(string.Format("Galvorio_log: begin delete the snapshot clone {0} and the id is {1}.", copy.Name, copy.Id));
                SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).DeleteVolumeSnapshot(_client, _hostName, _port, lunId, copyId);
            }
            catch (Exception e)
            {
                _logger.Error("Galvorio_log: Delete production snapshot failed with error : " + e.ToString());
                throw new CStorageException(e.Message);
            }
        }

        /// <summary>
        /// Removes the snapshot from a LUN group only when the array reports it exposed to some
        /// initiator. The group comes from GetCylenoCreatedLunGroupBySnapshotId. A non-null
        /// lungroupId from the caller takes precedence, and the looked-up group then only gates
        /// whether the DELETE is sent. A nonzero code from the DELETE is logged and thrown.
        /// </summary>
        public void UnMapIScsiSnapshot(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId, string lunId, string lungroupId = null)
        {
            snapshotId = snapshotId.Replace("lun_snap_", "");
            if (IsSnapshotMapped(_client, _hostName, _port, snapshotId))
            {
                // A LUN group whose name starts with "HwCylenoLunGroup_" is preferred over any
                // other group the snapshot belongs to.
                HwLunGroup lungroup = GetCylenoCreatedLunGroupBySnapshotId(_client, _hostName, _port, snapshotId);
                if (null != lungroup)
                {
                    if (null == lungroupId)
                    {
                        lungroupId = lungroup.ID;
                    }
                    // The association is removed with a DELETE whose parameters travel in the
                    // query string: group ID, type 27 and the bare snapshot id.
                    string urlRes = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lungroup/associate?ID={3}&ASSOCIATEOBJTYPE=27&ASSOCIATEOBJID={4}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], lungroupId, snapshotId);
                    string postResInfo = _client.SendRequest(urlRes, null, "DELETE");
                    JObject postInfo = JsonConvert.DeserializeObject<JObject>(postResInfo);

                    int resultCode = Convert.ToInt32(postInfo["error"]["code"].ToString());
                    if (0 == resultCode)
                    {
                        _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The iscsi snapshot has been unexported.");
                    }
                    else
                    {
                        _logger.Error("Galvorio_log: Unexport IScsi snapshot failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
                        throw new CStorageException("Unexport IScsi snapshot failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
                    }
                }
                else
                {
                    _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The lun is not mapped");
                }
            }
            else
            {
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The iscsi snapshot is not mapped, No need to be unmapped.");
            }
        }

        /// <summary>
        /// Like UnMapIScsiSnapshot, but the LUN group is taken from this host's Cyleno host group
        /// chain. That removes the snapshot only from the group serving this host.
        /// </summary>
        public void UnMapIScsiSnapshotFromiscsiHost(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId, string lunId, IISCSIHost iscsiHost, string lungroupId = null)
        {
            snapshotId = snapshotId.Replace("lun_snap_", "");
            if (IsSnapshotMapped(_client, _hostName, _port, snapshotId))
            {
                HwISCSIHost myHost = new HwISCSIHost(iscsiHost);
                // getIscsiHostIdByIqn registers the host on the array if its IQN is unknown, so
                // this removal path can create a host.
                string iscsiHostid = getIscsiHostIdByIqn(_client, _hostName, _port, myHost);
                // ?.Item2 is null both when the host has no prefixed host group and when none of
                // its mapping views holds a LUN group. Both cases end in the "not mapped" log
                // entry.
                HwLunGroup lungroup = GetCylenoHostGroupLunGroupMappingViewByHostID(_client, _hostName, _port, iscsiHostid)?.Item2;

                if (null != lungroup)
                {
                    if (null == lungroupId)
                    {
                        lungroupId = lungroup.ID;
                    }
                    string urlRes = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lungroup/associate?ID={3}&ASSOCIATEOBJTYPE=27&ASSOCIATEOBJID={4}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], lungroupId, snapshotId);
                    string postResInfo = _client.SendRequest(urlRes, null, "DELETE");
                    JObject postInfo = JsonConvert.DeserializeObject<JObject>(postResInfo);

                    int resultCode = Convert.ToInt32(postInfo["error"]["code"].ToString());
                    if (0 == resultCode)
                    {
                        _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: UnMapIScsiSnapshotFromiscsiHost: The iscsi snapshot has been unexported.");
                    }
                    else
                    {
                        _logger.Error("Galvorio_log: Unexport IScsi snapshot failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
                        throw new CStorageException("Unexport IScsi snapshot failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);

                    }
                }
                else
                {
                    _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The lun is not mapped");
                }
            }
            else
            {
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The iscsi snapshot is not mapped, No need to be unmapped.");
            }
        }

        /// <summary>
        /// Tears down this host's prefixed chain once its LUN group is empty. When the group still
        /// holds any LUN or snapshot, nothing is deleted, and every existing mapping through that
        /// group stays in place.
        /// </summary>
        public void UnexportIScsiMappingsFromiscsiHost(CGalvorioRESTClient _client, string _hostName, int _port, IISCSIHost iscsiHost)
        {
            HwISCSIHost myHost = new HwISCSIHost(iscsiHost);
            string iscsiHostid = getIscsiHostIdByIqn(_client, _hostName, _port, myHost);
            var CylenoHostGroupLunGroupMappingView = GetCylenoHostGroupLunGroupMappingViewByHostID(_client, _hostName, _port, iscsiHostid);
            // Nothing to take down when the host has no Cyleno host group with a LUN group.
            if (CylenoHostGroupLunGroupMappingView?.Item2 == null)
            {
                return;
            }
            // A non-null LUN group in the tuple always comes paired with the mapping view it was
            // found in, so Item3 is set whenever this point is reached.
            List<HwLun> lunList = SingletonContainer.Instance().getSingleton<LunService>(_logger).associateQueryLun(_client, _hostName, _port, HwConstants.REST_TYPE_LUN_GROUP, CylenoHostGroupLunGroupMappingView.Item2.ID);
            List<HwLunSnapshot> lunCopyList = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).associateQueryLunSnapshot(_client, _hostName, _port, HwConstants.REST_TYPE_LUN_GROUP, CylenoHostGroupLunGroupMappingView.Item2.ID, null);

            if (lunList.Count() < 1 && lunCopyList.Count() < 1)
            {
                // Deletion order is mapping view, then host group, then LUN group. deleteLunGroup
                // queries the group's members again and removes any it finds before deleting the
                // group itself. Its boolean result is not checked here.
                SingletonContainer.Instance().getSingleton<MappingViewService>(_logger).deleteMappingView(_client, _hostName, _port, CylenoHostGroupLunGroupMappingView.Item3.ID);
                SingletonContainer.Instance().getSingleton<HostService>(_logger).deleteHostGroup(_client, _hostName, _port, CylenoHostGroupLunGroupMappingView.Item1.ID);
                SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).deleteLunGroup(_client, _hostName, _port, CylenoHostGroupLunGroupMappingView.Item2);
            }
        }

        /// <summary>
        /// The Fibre Channel counterpart of UnMapRescanIscsiSnapshot. It deletes the clone found by
        /// the "cyleno_clone_" name and does nothing when there is none.
        /// </summary>
        public void UnMapRescanFCSnapshot(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId, string lunId, string lungroupId = null)
        {
            // Same as the iSCSI rescan unmap: only the clone named "cyleno_clone_" plus the
            // snapshot id is deleted, and a missing clone is not an error.
            try
            {
                string lunSnapshotCopyName = string.Format("cyleno_clone_{0}", snapshotId);
                HwLunSnapshot copy = getExistHwLunSnapshot(_client, _hostName, _port, lunSnapshotCopyName, lunId);
                if(null == copy) {
                    return;
                }
                string copyId = "lun_snap_" + copy.Id;
                _logger.Message(string.Format("Galvorio_log: begin delete the snapshot clone {0} and the id is {1}.", copy.Name, copy.Id));
                SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).DeleteVolumeSnapshot(_client, _hostName, _port, lunId, copyId);
            }
            catch (Exception e)
            {
                _logger.Error("Galvorio_log: Delete production snapshot failed with error : " + e.ToString());
                throw new CStorageException(e.Message);
            }
        }

        /// <summary>
        /// 解挂快照 fc模式
        /// </summary>
        /// <param name="_client">REST客户端</param>
        /// <param name="_hostName">IP</param>
        /// <param name="_port">端口</param>
        /// <param name="snapshotId">快照ID</param>
        /// <param name="lungroupId">默认为null,此时会进行测试关联的lungroup操作</param>
        public void UnMapFcSnapshot(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId, string lunId, string lungroupId = null)
        {
            // FC counterpart of UnMapIScsiSnapshot with the same group choice. The caller's
            // lungroupId wins when given. Otherwise the first prefixed group holding the snapshot
            // is used, or else the first group listed.
            snapshotId = snapshotId.Replace("lun_snap_", "");
            if (IsSnapshotMapped(_client, _hostName, _port, snapshotId))
            {
                HwLunGroup lungroup = GetCylenoCreatedLunGroupBySnapshotId(_client, _hostName, _port, snapshotId);
                if (null != lungroup)
                {
                    if (null == lungroupId)
                    {
                        lungroupId = lungroup.ID;
                    }
                    string urlRes = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lungroup/associate?ID={3}&ASSOCIATEOBJTYPE=27&ASSOCIATEOBJID={4}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], lungroupId, snapshotId);
                    string postResInfo = _client.SendRequest(urlRes, null, "DELETE");
                    JObject postInfo = JsonConvert.DeserializeObject<JObject>(postResInfo);

                    int resultCode = Convert.ToInt32(postInfo["error"]["code"].ToString());
                    if (0 == resultCode)
                    {
                        _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The fc snapshot has been unexported.");
                    }
                    else
                    {
                        _logger.Error("Galvorio_log: Unexport fc snapshot failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
                        throw new CStorageException("Unexport fc snapshot failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
                    }
                }
                else
                {
                    _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The lun is not mapped");
                }
            }
            else
            {
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The fc snapshot is not mapped, No need to be unmapped.");
            }
        }

        /// <summary>
        /// Like UnMapFcSnapshot, but the LUN group is taken from the Cyleno host group of the host
        /// matched by the adapters' WWPNs.
        /// </summary>
        public void UnMapFcSnapshotFromfcHost(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId, string lunId, IFibreChannelHost fcHost, string lungroupId = null)
        {
            snapshotId = snapshotId.Replace("lun_snap_", "");
            if (IsSnapshotMapped(_client, _hostName, _port, snapshotId))
            {
                HwFcHost myHost = new HwFcHost(fcHost);
                // The FC host is matched by WWPN. When no host matches, getHostTupleByFcWWPN
                // throws, so the method fails instead of logging "not mapped".
                string fcHostid = getHostTupleByFcWWPN(_client, _hostName, _port, myHost).Item1;
                // The group comes from the host's own prefixed chain. Other LUN groups that also
                // hold the snapshot are left untouched.
                HwLunGroup lungroup = GetCylenoHostGroupLunGroupMappingViewByHostID(_client, _hostName, _port, fcHostid)?.Item2;

                if (null != lungroup)
                {
                    if (null == lungroupId)
                    {
                        lungroupId = lungroup.ID;
                    }
                    string urlRes = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lungroup/associate?ID={3}&ASSOCIATEOBJTYPE=27&ASSOCIATEOBJID={4}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], lungroupId, snapshotId);
                    string postResInfo = _client.SendRequest(urlRes, null, "DELETE");
                    JObject postInfo = JsonConvert.DeserializeObject<JObject>(postResInfo);

                    int resultCode = Convert.ToInt32(postInfo["error"]["code"].ToString());
                    if (0 == resultCode)
                    {
                        _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The fc snapshot has been unexported.");
                    }
                    else
                    {
                        _logger.Error("Galvorio_log: Unexport fc snapshot failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
                        throw new CStorageException("Unexport fc snapshot failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);

                    }
                }
                else
                {
                    _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The lun is not mapped");
                }
            }
            else
            {
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The fc snapshot is not mapped, No need to be unmapped.");
            }
        }

        /// <summary>
        /// Same teardown as the iSCSI variant, but the host is found through its adapters' WWPNs.
        /// An unmatched host throws from getHostTupleByFcWWPN before any group is checked.
        /// </summary>
        public void UnexportFcMappingsFromfcHost(CGalvorioRESTClient _client, string _hostName, int _port, IFibreChannelHost fcHost)
        {
            HwFcHost myHost = new HwFcHost(fcHost);
            Tuple<string, IFibreChannelAdapter> hostTuple = getHostTupleByFcWWPN(_client, _hostName, _port, myHost);
            string fcHostid = hostTuple.Item1;
            var CylenoHostGroupLunGroupMappingView = GetCylenoHostGroupLunGroupMappingViewByHostID(_client, _hostName, _port, fcHostid);
            // Nothing to take down when the host has no Cyleno host group with a LUN group.
            if (CylenoHostGroupLunGroupMappingView?.Item2 == null)
            {
                return;
            }
            // The group must hold neither plain LUNs nor snapshots before any of the three objects
            // is deleted.
            List<HwLun> lunList = SingletonContainer.Instance().getSingleton<LunService>(_logger).associateQueryLun(_client, _hostName, _port, HwConstants.REST_TYPE_LUN_GROUP, CylenoHostGroupLunGroupMappingView.Item2.ID);
            List<HwLunSnapshot> lunCopyList = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).associateQueryLunSnapshot(_client, _hostName, _port, HwConstants.REST_TYPE_LUN_GROUP, CylenoHostGroupLunGroupMappingView.Item2.ID, null);

            if (lunList.Count() < 1 && lunCopyList.Count() < 1)
            {
                SingletonContainer.Instance().getSingleton<MappingViewService>(_logger).deleteMappingView(_client, _hostName, _port, CylenoHostGroupLunGroupMappingView.Item3.ID);
                SingletonContainer.Instance().getSingleton<HostService>(_logger).deleteHostGroup(_client, _hostName, _port, CylenoHostGroupLunGroupMappingView.Item1.ID);
                SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).deleteLunGroup(_client, _hostName, _port, CylenoHostGroupLunGroupMappingView.Item2);
            }
        }

        /// <summary>
        /// Returns the first LUN group, in reply order, that holds the snapshot, queried with type
        /// 27. snapshotId goes into the URL as given, with no prefix stripping. A reply without
        /// data yields an empty HwLunGroup rather than null. A nonzero code is logged and thrown.
        /// </summary>
        public HwLunGroup GetLunGroupBySnapshotId(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId)
        {
            HwLunGroup hwLunGroup = new HwLunGroup();
            var urlRes = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lungroup/associate?ASSOCIATEOBJTYPE=27&ASSOCIATEOBJID={3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], snapshotId);
            string postResInfo = _client.SendRequest(urlRes, null, "GET");
            JObject postInfo = JsonConvert.DeserializeObject<JObject>(postResInfo);

            int resultCode = Convert.ToInt32(postInfo["error"]["code"].ToString());
            if (0 == resultCode && null != postInfo["data"])
            {
                hwLunGroup = new HwLunGroup();
                hwLunGroup.Name = (postInfo["data"][0]["NAME"]).ToString();
                hwLunGroup.ID = (postInfo["data"][0]["ID"]).ToString();                
            }
            else if (0 != resultCode)
            {
                _logger.Error("Galvorio_log: Get Lungroup by snapshot id " + snapshotId + " failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
                throw new CStorageException("Get Lungroup by snapshot id " + snapshotId + " failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);

            }
            return hwLunGroup;
        }

      
        /// <summary>
        /// Among the LUN groups containing the snapshot, the first one named with the
        /// "HwCylenoLunGroup_" prefix is returned. Otherwise the first group listed is returned.
        /// Missing "data" again yields an empty HwLunGroup, not null.
        /// </summary>
        public HwLunGroup GetCylenoCreatedLunGroupBySnapshotId(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId)
        {
            HwLunGroup hwLunGroup = new HwLunGroup();
            var urlRes = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lungroup/associate?ASSOCIATEOBJTYPE=27&ASSOCIATEOBJID={3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], snapshotId);
            string postResInfo = _client.SendRequest(urlRes, null, "GET");
            JObject postInfo = JsonConvert.DeserializeObject<JObject>(postResInfo);

            int resultCode = Convert.ToInt32(postInfo["error"]["code"].ToString());
            if (0 == resultCode && null != postInfo["data"])
            {
                // Scans in reply order and stops at the first name starting with the prefix. For
                // example, groups "g1", "HwCylenoLunGroup_ab" and "HwCylenoLunGroup_cd" give
                // "HwCylenoLunGroup_ab".
                int resultSize = postInfo["data"].ToArray().Length;
                bool isCylenoLunGroup = false;
                for (int loop = 0; loop < resultSize; loop++)
                {
                    if (postInfo["data"][loop]["NAME"].ToString().StartsWith("HwCylenoLunGroup_"))
                    {
                        hwLunGroup = new HwLunGroup();
                        hwLunGroup.Name = (postInfo["data"][loop]["NAME"]).ToString();
                        hwLunGroup.ID = (postInfo["data"][loop]["ID"]).ToString();
                        isCylenoLunGroup = true;
                        break;
                    }
                }
                if (!isCylenoLunGroup)
                {
                    hwLunGroup = new HwLunGroup();
                    hwLunGroup.Name = (postInfo["data"][0]["NAME"]).ToString();
                    hwLunGroup.ID = (postInfo["data"][0]["ID"]).ToString();
                }
            }
            else if (0 != resultCode)
            {
                _logger.Error("Galvorio_log: Get Lungroup by snapshot id " + snapshotId + " failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
                throw new CStorageException("Get Lungroup by snapshot id " + snapshotId + " failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);

            }
            return hwLunGroup;
        }

        /// <summary>
        /// Paged like getAllLunGroups, but only returns groups associated with one object, given by
        /// association type and id. With REST_TYPE_MAPPING_VIEW it finds the LUN groups inside a
        /// mapping view. Errors end paging and return what was gathered so far.
        /// </summary>
        public List<HwLunGroup> assoiateQueryLungroup(CGalvorioRESTClient _client, string _hostName, int _port, string assoiateType, string assoiateId)
        {
            List<HwLunGroup> lungroupList = new List<HwLunGroup>();
            int times = 0;
            while (true)
            {
                // Both the range and the association filter go into the query string of every page
                // request, so each page stays filtered.
                string urlRes = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lungroup/associate?range=[{3}-{4}]&ASSOCIATEOBJTYPE={5}&ASSOCIATEOBJID={6}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], times * HwConstants.PAGE_STEP, (times + 1) * HwConstants.PAGE_STEP, assoiateType, assoiateId);
                string postResInfo = _client.SendRequest(urlRes, null, "GET");
                JObject postInfo = JsonConvert.DeserializeObject<JObject>(postResInfo);

                int resultCode = Convert.ToInt32(postInfo["error"]["code"].ToString());
                if (0 == resultCode && null != postInfo["data"])
                {
                    int resultSize = postInfo["data"].ToArray().Length;
                    _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: Current query result size of lun group list : " + resultSize);
                    if (resultSize > 0 && resultSize <= HwConstants.PAGE_STEP)
                    {
                        for (int index = 0; index < resultSize; index++)
                        {
                            HwLunGroup hwLunGroup = new HwLunGroup((postInfo["data"][index]["NAME"]).ToString(), (postInfo["data"][index]["ID"]).ToString());
                            lungroupList.Add(hwLunGroup);
                        }
                        if (resultSize != HwConstants.PAGE_STEP) { break; }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    if (0 != resultCode)
                    {
                        _logger.Error("Galvorio_log: Get all lun groups failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
                        break;
                    }
                    break;
                }
                times++;
            }
            return lungroupList;
        }

        /// <summary>
        /// Takes a host id already resolved from the IQN, runs the find-or-create chain and keeps
        /// only the LUN group, dropping the mapping view.
        /// </summary>
        public HwLunGroup GetLunGroupByIScsiIqn(CGalvorioRESTClient _client,string _hostName, int _port, string hostId)
        {
            Tuple<HwLunGroup, HwMappingView> lunGroupTuple = GetLunGroupByCreateIfCannotFound(_client, _hostName, _port, hostId);
            return lunGroupTuple.Item1;
        }

        /// <summary>
        /// An empty string from getHostIdByIScsiIQN means no host has this IQN. The host is then
        /// created and its id read back from myHost.ID. When a host is found, its id is written
        /// into myHost.ID. Either way the returned id equals myHost.ID afterwards, which
        /// GetIScsiSnapshotExport relies on when it queries by iscsiHost.ID.
        /// </summary>
        public string getIscsiHostIdByIqn(CGalvorioRESTClient _client,string _hostName, int _port, HwISCSIHost myHost)
        {
            string hostId = SingletonContainer.Instance().getSingleton<HostService>(_logger).getHostIdByIScsiIQN(_client, _hostName, _port, myHost.IQN);
            if (hostId.Equals(""))
            {
                SingletonContainer.Instance().getSingleton<HostService>(_logger).createIScsiHostByIqn(_client, _hostName, _port, myHost);
                hostId = myHost.ID;
            }
            else
            {
                myHost.ID = hostId;
            }
            return hostId;
        }

        //自动关联LUN、lun cope（快照）、hostgroup、mappingview的链路管理，如果LunGroupFortoken为空就创建一个.
        private Tuple<HwLunGroup, HwMappingView> GetLunGroupByCreateIfCannotFound(CGalvorioRESTClient _client, string _hostName, int _port, string hostId)
        {
            // Resolves the chain host, prefixed host group, mapping view, LUN group, creating on
            // the array whatever is missing, and returns the LUN group with its mapping view. Host
            // groups without the "HwCylenoHostGroup_" prefix are ignored. Each failing create or
            // associate step throws CStorageException.
            Tuple<HwLunGroup, HwMappingView> lunGroupTuple = null;
            List<HwHostGroup> cylenoHostGroups = new List<HwHostGroup>();
            //Associated query
            List<HwHostGroup> hostGroups = SingletonContainer.Instance().getSingleton<HostService>(_logger).associateQueryHostGroup(_client, _hostName, _port, "21", hostId);
            // 获取前缀为HwCylenoHostGroup_的主机组
            foreach (HwHostGroup hGroup in hostGroups)
            {
                // Only prefixed host groups count. A host that belongs only to other groups still
                // gets a new prefixed group of its own below.
                if (hGroup.Name.StartsWith("HwCylenoHostGroup_"))
                {
                    cylenoHostGroups.Add(hGroup);
                }
            }
            // An empty or null host id is rejected before anything is created on the array.
            if ((null == hostId || hostId.Equals("")))
            {
                throw new CStorageException("Create new host group failed. hostId cannot be null");
            }
            // 如果结果为空，则创建前缀为HwCylenoHostGroup_的主机组
            if (cylenoHostGroups.Count < 1)
            {
                // The new host group is added to the list only after the host was made its member,
                // so the later steps work with a group that contains the host.
                HwHostGroup hostGroup = SingletonContainer.Instance().getSingleton<HostService>(_logger).createHostGroup(_client, _hostName, _port);
                if (null != hostGroup)
                {
                    // 创建主机组成员，associate service2131081609
                    bool isCreateMemberSuccess = SingletonContainer.Instance().getSingleton<HostService>(_logger).createHostGroupAssociate(_client, _hostName, _port, hostId, hostGroup.ID);
                    if (!isCreateMemberSuccess)
                    {
                        throw new CStorageException("Create host group associate failed.");
                    }
                    cylenoHostGroups.Add(hostGroup);
                }
                else
                {
                    throw new CStorageException("Create new host group failed. No host group can be found.");
                }
            }
            // Mapping views of all prefixed host groups are pooled in order. When several exist,
            // the first view with a LUN group wins.
            List<HwMappingView> mps = new List<HwMappingView>();
            // associateQueryMappingView2131081606		HostGroupID = host[0].ID，hostgroup关联到的mappingview，主机组关联映射视图
            foreach (HwHostGroup hg in cylenoHostGroups)
            {
                List<HwMappingView> mappingViews = SingletonContainer.Instance().getSingleton<MappingViewService>(_logger).assoiateQueryMappingView(_client, _hostName, _port, HwConstants.REST_TYPE_HOST_GROUP, hg.ID);
                mps.AddRange(mappingViews);
            }
            // 如果结果为空，则按照创建lungroup createLunGroup，创建映射视图createMappingView
            if (mps.Count < 1)
            {
                // No mapping view at all: a new LUN group and a new mapping view are created, and
                // the view is tied to the first prefixed host group and to the new LUN group. Both
                // associations must succeed, or the call throws.
                HwLunGroup lungroup = createLunGroup(_client, _hostName, _port);
                HwMappingView mappingView = SingletonContainer.Instance().getSingleton<MappingViewService>(_logger).createMappingView(_client, _hostName, _port);
                if (null != lungroup && null != mappingView)
                {
                    //增加映射视图<->主机组
                    bool b1 = SingletonContainer.Instance().getSingleton<MappingViewService>(_logger).createMappingViewAssociate(_client, _hostName, _port, HwConstants.REST_TYPE_HOST_GROUP, cylenoHostGroups[0].ID, mappingView.ID);
                    //增加映射视图<->iscsilungroup
                    bool b2 = SingletonContainer.Instance().getSingleton<MappingViewService>(_logger).createMappingViewAssociate(_client, _hostName, _port, HwConstants.REST_TYPE_LUN_GROUP, lungroup.ID, mappingView.ID);
                    lunGroupTuple = new Tuple<HwLunGroup, HwMappingView>(lungroup, mappingView);
                    if (b2 && b1)
                    {
                        return lunGroupTuple;
                    }
                    else
                    {
                        throw new CStorageException("GetLunGroupByCreateIfCannotFound 4-1 Create mapping view associate failed.");
                    }
                }
                else
                {
                    throw new CStorageException("Create lun group or mapping view failed. No lun group or mapping view can be found.");
                }
            }
            else
            {
                // Any LUN group found in a pooled view is accepted, whatever its name. The first
                // group of the first view that has one is returned.
                foreach (HwMappingView mpView in mps)
                {
                    // 检索映射视图关联的lungroup associateQueryLungroup
                    List<HwLunGroup> cylenoLunGroups = SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).assoiateQueryLungroup(_client, _hostName, _port, HwConstants.REST_TYPE_MAPPING_VIEW, mpView.ID);
                    if (cylenoLunGroups.Count != 0)
                    {
                        lunGroupTuple = new Tuple<HwLunGroup, HwMappingView>(cylenoLunGroups[0], mpView);
                        return lunGroupTuple;
                    }
                }
                //4-3 在用第一个mapping view创建iscsi lungroup，成功之后关联
                HwLunGroup lungroup1 = createLunGroup(_client, _hostName, _port);
                bool b3 = SingletonContainer.Instance().getSingleton<MappingViewService>(_logger).createMappingViewAssociate(_client, _hostName, _port, HwConstants.REST_TYPE_LUN_GROUP, lungroup1.ID, mps[0].ID);
                lunGroupTuple = new Tuple<HwLunGroup, HwMappingView>(lungroup1, mps[0]);
                if (b3)
                {
                    return lunGroupTuple;
                }
                else
                {
                    throw new CStorageException("GetLunGroupByCreateIfCannotFound 4-3 Create mapping view associate failed.");
                }
            }
        }

        
        /*取关联的host group*/
        private Tuple<HwHostGroup, HwLunGroup, HwMappingView> GetCylenoHostGroupLunGroupMappingViewByHostID(CGalvorioRESTClient _client, string _hostName, int _port, string hostId)
        {
            // Read-only counterpart of GetLunGroupByCreateIfCannotFound for the unmap and teardown
            // paths. It returns null when the host has no prefixed host group, and (group, null,
            // null) when those groups have no mapping view. It returns (group, LUN group, view)
            // for the first view that holds a LUN group, and otherwise (group, null, first view).
            // The host group in the tuple is always the first prefixed one, even when the view
            // belongs to a later one.
            Tuple<HwHostGroup, HwLunGroup, HwMappingView> lunGroupTuple = null;
            List<HwHostGroup> cylenoHostGroups = new List<HwHostGroup>();
            //check host 
            List<HwHostGroup> hostGroups = SingletonContainer.Instance().getSingleton<HostService>(_logger).associateQueryHostGroup(_client, _hostName, _port, "21", hostId);
            foreach (HwHostGroup hGroup in hostGroups)
            {
                if (hGroup.Name.StartsWith("HwCylenoHostGroup_"))
                {
                    cylenoHostGroups.Add(hGroup);
                }
            }
            if (1 > cylenoHostGroups.Count)
            {
                return lunGroupTuple;
            }
            else
            {
                // 查询映射视图信息
                List<HwMappingView> mps = new List<HwMappingView>();
                foreach (HwHostGroup hg in cylenoHostGroups)
                {
                    List<HwMappingView> mappingViews = SingletonContainer.Instance().getSingleton<MappingViewService>(_logger).assoiateQueryMappingView(_client, _hostName, _port, HwConstants.REST_TYPE_HOST_GROUP, hg.ID);
                    mps.AddRange(mappingViews);
                }
                if (1 > mps.Count)
                {
                    lunGroupTuple = new Tuple<HwHostGroup, HwLunGroup, HwMappingView>(cylenoHostGroups[0], null, null);
                    return lunGroupTuple;
                }
                else
                {
                    foreach (HwMappingView mpView in mps)
                    {
                        // 检索映射视图关联的lungroup associateQueryLungroup
                        List<HwLunGroup> cylenoLunGroups = SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).assoiateQueryLungroup(_client, _hostName, _port, HwConstants.REST_TYPE_MAPPING_VIEW, mpView.ID);
                        if (0 != cylenoLunGroups.Count)
                        {
                            lunGroupTuple = new Tuple<HwHostGroup, HwLunGroup, HwMappingView>(cylenoHostGroups[0], cylenoLunGroups[0], mpView);
                            return lunGroupTuple;
                        }
                        else
                        {
                            // The first view is kept as the fallback while the loop keeps looking
                            // for a view that holds a LUN group.
                            lunGroupTuple = new Tuple<HwHostGroup, HwLunGroup, HwMappingView>(cylenoHostGroups[0], null, mps[0]);
                        }
                    }
                    return lunGroupTuple;
                }
            }
        }
        /// <summary>
        /// Runs the find-or-create chain for the host id in Item1 and passes the adapter from Item2
        /// through unchanged, giving (adapter, LUN group, mapping view).
        /// </summary>
        public Tuple<IFibreChannelAdapter, HwLunGroup, HwMappingView> GetLunGroupByFcWWPN(CGalvorioRESTClient _client, string _hostName, int _port, Tuple<string, IFibreChannelAdapter> hostIdTuple)
        {
            Tuple<HwLunGroup, HwMappingView> lunGroupMapTuple = GetLunGroupByCreateIfCannotFound(_client, _hostName, _port, hostIdTuple.Item1);
            return new Tuple<IFibreChannelAdapter, HwLunGroup, HwMappingView>(hostIdTuple.Item2, lunGroupMapTuple.Item1, lunGroupMapTuple.Item2);
        }

        /// <summary>
        /// HostService matches the adapters' WWPNs to a host on the array and returns its id with
        /// an adapter. A null or empty id throws. On success the id is written into fcHost.ID,
        /// which later association queries read.
        /// </summary>
        public Tuple<string, IFibreChannelAdapter> getHostTupleByFcWWPN(CGalvorioRESTClient _client, string _hostName, int _port, HwFcHost fcHost)
        {
            Tuple<string, IFibreChannelAdapter> hostIdAdapterNodeTuple = SingletonContainer.Instance().getSingleton<HostService>(_logger).getHostIdByFcWWPN(_client, _hostName, _port, fcHost.Adapters);
            if (null == hostIdAdapterNodeTuple.Item1 || "".Equals(hostIdAdapterNodeTuple.Item1))
            {
                throw new CStorageException("No FC host can be found or the FC initiators are all down.");
            }
            fcHost.ID = hostIdAdapterNodeTuple.Item1;
            return hostIdAdapterNodeTuple;
        }

        public HwLunGroup createLunGroup(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            HwLunGroup lungroup = null;
            // The name may be at most 31 characters long. The 17-character prefix plus a
            // 32-character GUID is cut to 31, which keeps 14 GUID characters. The prefix must stay
            // unchanged, because lookups elsewhere recognise plugin-made groups by it.
            string lunGroupName = string.Format("{0}{1}", "HwCylenoLunGroup_", Guid.NewGuid().ToString("N").Trim()).Substring(0, 31).Trim();//名字长度31
            System.Text.StringBuilder bodyBuilder = new System.Text.StringBuilder("{\"NAME\":\"");
            bodyBuilder.Append(lunGroupName);
            bodyBuilder.Append("\",\"APPTYPE\":\"0\"}");
            string urlRes = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lungroup", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string postResInfo = _client.SendRequest(urlRes, bodyBuilder.ToString(), "POST");
            JObject postInfo = JsonConvert.DeserializeObject<JObject>(postResInfo);
            int resultCode = Convert.ToInt32(postInfo["error"]["code"].ToString());
            // On success the name and ID come from the reply's data, not from the name that was
            // sent. A nonzero code is logged and null is returned without an exception.
            if (0 == resultCode)
            {
                lungroup = new HwLunGroup((postInfo["data"]["NAME"]).ToString(), (postInfo["data"]["ID"]).ToString());
            }
            else
            {
                _logger.Error("Galvorio_log: Create lun group failed with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
            }
            return lungroup;
        }

        /*移除lungroup的关联*/
        public bool removeLunGroupAssociate(CGalvorioRESTClient _client,string _hostName, int _port, HwLunGroup lungroup, string associateType, string associateId)
        {
            // Removes one object from the group with a DELETE that carries the group ID, the type
            // and the object id in the query string. Success returns true. A nonzero code is
            // logged and thrown, so false is never returned.
            bool result = false;
            var urlRes = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lungroup/associate?ID={3}&ASSOCIATEOBJTYPE={4}&ASSOCIATEOBJID={5}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], lungroup.ID, associateType, associateId);
            string postResInfo = _client.SendRequest(urlRes, null, "DELETE");
            JObject postInfo = JsonConvert.DeserializeObject<JObject>(postResInfo);
            int resultCode = Convert.ToInt32(postInfo["error"]["code"].ToString());
            if (0 == resultCode)
            {
                result = true;
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The lun group " + lungroup.Name + " associate is removed.");
            }
            else
            {
                _logger.Error("Galvorio_log: Remove the lun group " + lungroup.Name + " associate with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
                throw new CStorageException("Remove the lun group " + lungroup.Name + " associate with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
            }
            return result;
        }

        /// <summary>
        /// 删除lun group
        /// </summary>
        /// <param name="_client">REST客户端</param>
        /// <param name="_hostName">IP</param>
        /// <param name="_port">端口</param>
        /// <param name="lungroup">lungroup</param>
        /// <returns>是否删除成功</returns>
        public bool deleteLunGroup(CGalvorioRESTClient _client, string _hostName, int _port, HwLunGroup lungroup)
        {
            // Empties the group before deleting it: every LUN (REST_TYPE_LUN) and every snapshot
            // (REST_TYPE_SNAPSHOT) still associated is removed, then the group is deleted. A
            // failed removal throws out of removeLunGroupAssociate, so the group DELETE is not
            // sent in that case. A failed group DELETE is only logged and reported as false.
            bool result = true;
            List<HwLun> lunList = SingletonContainer.Instance().getSingleton<LunService>(_logger).associateQueryLun(_client, _hostName, _port, HwConstants.REST_TYPE_LUN_GROUP, lungroup.ID);
            List<HwLunSnapshot> lunCopyList = SingletonContainer.Instance().getSingleton<SnapshotService>(_logger).associateQueryLunSnapshot(_client, _hostName, _port, HwConstants.REST_TYPE_LUN_GROUP, lungroup.ID, null);
            foreach (HwLun lun in lunList)
            {
                bool removeFlag = removeLunGroupAssociate(_client, _hostName, _port, lungroup, HwConstants.REST_TYPE_LUN, lun.Id);
                if (!removeFlag)
                {
                    result = false;
                }
            }

            foreach (HwLunSnapshot lunCopy in lunCopyList)
            {
                bool removeFlag = removeLunGroupAssociate(_client, _hostName, _port, lungroup, HwConstants.REST_TYPE_SNAPSHOT, lunCopy.Id);
                if (!removeFlag)
                {
                    result = false;
                }
            }
            var urlRes =string.Format("https://{0}:{1}/deviceManager/rest/{2}/lungroup/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], lungroup.ID);
            string postResInfo = _client.SendRequest(urlRes, null, "DELETE");
            JObject postInfo = JsonConvert.DeserializeObject<JObject>(postResInfo);
            int resultCode = Convert.ToInt32(postInfo["error"]["code"].ToString());
            if (0 == resultCode)
            {
                _logger.Message(EStoragePluginLogLevels.Normal, "Galvorio_log: The LunGroup (ID : " + lungroup.ID + " ) is deleted.");
            }
            else
            {
                result = false;
                _logger.Error("Galvorio_log: Delete LunGroup (ID : " + lungroup.ID + " ) with error code : " + postInfo["error"]["code"] + " error message : " + postInfo["error"]["description"]);
            }
            return result;
        }
    }
}
