/*
 * Talks to a storage device's deviceManager REST interface to list, read, create, clone, activate,
 * deactivate and delete LUN snapshots and file system snapshots, and to read the device's time
 * zone settings. Each request URL is built from the host name, the port and the "deviceId" entry
 * that the passed client keeps for that host in tokenSnForDevices. A vstoreId parameter is added
 * when that entry's "vstoreId" is neither "" nor "0", and each reply is parsed as JSON and judged
 * by error.code, where 0 means success. List methods fetch in pages of HwConstants.PAGE_STEP until
 * a page comes back short, and LUN snapshots read by GetLunSnapshotsList or GetLunSnapshotBySnapId
 * get their TIMESTAMP shifted to UTC through getTimeZone and converTimeToUTC. DeleteLunSnapshot
 * reads a snapshot, stops it and unmaps it from its lun group before sending the DELETE. The only
 * shared state is the logger, which the methods write to, so an instance built with the
 * parameterless constructor has a null _logger.
 */
namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Globalization;
    using Factory;
    using Internal;
    using Model;
    using System.Text.RegularExpressions;
    using System.Web;
    using Utils;

    /// <summary>
    /// Holds no device state of its own: the REST client, host and port are passed into every
    /// public call. One instance can serve several devices as long as the client has a
    /// tokenSnForDevices entry for each host, since every URL is built by indexing that map with
    /// the host name.
    /// </summary>
    public class SnapshotService
    {
        /// <summary>
        /// Seconds in one hour; converTimeToUTC multiplies the offset hours by it.
        /// </summary>
        private static readonly int HOUT_SEC = 3600;
        /// <summary>
        /// Seconds in one minute; converTimeToUTC multiplies the offset minutes by it.
        /// </summary>
        private static readonly int MINUTIE_SEC = 60;
        /// <summary>
        /// Written on success and failure paths alike; only the constructor that takes a logger
        /// sets it.
        /// </summary>
        private Interaction.IStoragePluginLogger _logger;

        /// <summary>
        /// Leaves _logger null, so any call that reaches a logging line needs an instance made with
        /// the other constructor.
        /// </summary>
        public SnapshotService() { }

        public SnapshotService(Interaction.IStoragePluginLogger logger)
        {
            this._logger = logger;
        }
        #region public function
        /// <summary>
        /// get all of LUN snapshot in storage device.
        /// </summary>
        /// <param name="_client">galvorio common rest client</param>
        /// <param name="_hostName">hostname/ip address of storage</param>
        /// <param name="_port">port of rest api</param>
        /// <param name="volumeId">lun id</param>
        /// <returns>all LUN snapshot of current storage</returns>
        public List<HwLunSnapshot> GetLunSnapshotsList(CGalvorioRESTClient _client, string _hostName, int _port, String volumeId)
        {
            // Collects LUN snapshots page by page. When a later page reports a non-zero error
            // code, the pages already read stay in the list and it is returned; the error is only
            // logged, not thrown.
            List<HwLunSnapshot> snapshotsList = new List<HwLunSnapshot>();

            // Zero-based page index. The requested window is
            // [range*PAGE_STEP-(range+1)*PAGE_STEP], so with a PAGE_STEP of 100, range 2 asks for
            // range=[200-300].
            int range = 0;
            // The loop ends only through the break statements below; continue moves on to the next
            // page.
            do
            {
                string url = "";
                // A null volumeId lists snapshots of every LUN on the device. Each snapshot's
                // VolumeId is then built from its own PARENTID.
                if (volumeId != null)
                {
                    // Narrows the query to snapshots whose PARENTID is the given LUN id. volumeId
                    // goes into the filter as given and is also prefixed with LUN_PREFIX for each
                    // result, so callers pass the bare id.
                    url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/SNAPSHOT?" +
                    "filter=PARENTID::{3}&range=[{4}-{5}]", _hostName, _port, 
                        _client.tokenSnForDevices[_hostName]["deviceId"],
                        volumeId, range * HwConstants.PAGE_STEP, (range + 1) * HwConstants.PAGE_STEP);
                }
                else
                {
                    url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/SNAPSHOT?range=[{3}-{4}]", _hostName, _port,
                        _client.tokenSnForDevices[_hostName]["deviceId"],
                        range * HwConstants.PAGE_STEP, (range + 1) * HwConstants.PAGE_STEP);
                }
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                //if not default value or 0, that means storage is virtualized
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    // The URL already carries a query string here, so the parameter is joined with
                    // '&' rather than '?'.
                    url = String.Format("{0}&vstoreId={1}", url, vstoreId);
                }
                string apiResult = _client.SendRequest(url, null, "GET");
                var jsObj = JsonConvert.DeserializeObject<JObject>(apiResult);
                // A reply without an error.code member makes this lookup or conversion throw,
                // which ends the whole listing with an exception instead of returning a partial
                // list.
                var errorCode = Convert.ToInt32(jsObj["error"]["code"].ToString());
                //0 means successfully excute api.
                if (errorCode == 0 && jsObj["data"] != null)
                {
                    // Counts the entries in this page's data array.
                    var resultSize = jsObj["data"].ToArray().Length;
                    _logger.Message(Interaction.EStoragePluginLogLevels.Info, "Galvorio_log: Current query result size of lun snapshot list : " + resultSize);
                    //no data in result,for example 0 and 100
                    if (resultSize > 0 && resultSize <= HwConstants.PAGE_STEP)
                    {
                        // Reached only for a page of 1 to PAGE_STEP entries; an empty or oversized
                        // page goes to the else branch and ends the loop with nothing added from
                        // it. The device time zone is requested again for every such page, one
                        // extra request per page, and is used to shift each TIMESTAMP on it.
                        HwTimeZone deviceTimeZone = getTimeZone(_client, _hostName, _port);
                        for (int i = 0; i < resultSize; i++)
                        {
                            // The snapshot id gets LUN_SNAP_PREFIX, which DeleteVolumeSnapshot
                            // uses to choose the LUN delete path; the TIMESTAMP handed to
                            // converTimeToUTC is read there as a number of seconds.
                            HwLunSnapshot snapshot = new HwLunSnapshot(
                                jsObj["data"][i]["NAME"].ToString(),
                                HwConstants.LUN_SNAP_PREFIX + jsObj["data"][i]["ID"].ToString(),
                                jsObj["data"][i]["DESCRIPTION"].ToString(),
                                converTimeToUTC(jsObj["data"][i]["TIMESTAMP"].ToString(), deviceTimeZone, null),
                                HwConstants.LUN_PREFIX + (volumeId ?? jsObj["data"][i]["PARENTID"].ToString()),
                                jsObj["data"][i]["HEALTHSTATUS"].ToString(), jsObj["data"][i]["RUNNINGSTATUS"].ToString()
                                );
                            snapshot.SCSIUniqueId = jsObj["data"][i]["WWN"].ToString();
                            // Any casing of "true" counts as exposed; every other value, including
                            // "false", gives false.
                            snapshot.EXPOSEDTOINITIATOR = jsObj["data"][i]["EXPOSEDTOINITIATOR"].ToString().Equals("true", StringComparison.CurrentCultureIgnoreCase) ? true : false;
                            snapshotsList.Add(snapshot);
                        }
                        //as most result size is 100 on one query,so if result size is 100,then we need to continue to query remaining snapshots
                        if (resultSize == HwConstants.PAGE_STEP)
                        {
                            // A full page may mean more snapshots remain, so the next window is
                            // asked for. With a PAGE_STEP of 100 and 250 snapshots, the pages hold
                            // 100, 100 and 50, three requests; with exactly 200, a third request
                            // returns an empty page that ends the loop.
                            range++;
                            continue;
                        }
                        else
                        {
                            // A short page is the last one.
                            break;
                        }
                    }
                    else
                    {
                        //In DM manual,it said that when no data in result,DeviceManager will return list with 1 null point,but for now,not like that.
                        break;
                    }
                }
                else
                {
                    // A non-zero code is logged and the snapshots gathered so far are returned; a
                    // zero code with no data member ends the loop without a log line.
                    if (errorCode != 0)
                    {
                        _logger.Error("Galvorio_log: Get all lun snapshot failed with error code : " + jsObj["error"]["code"] +
                            " error message : " + jsObj["error"]["description"]);
                    }
                    break;
                }
            } while (true);
            // Empty when the device has no matching snapshots or when the first page fails with an
            // error code.
            return snapshotsList;
        }

        /// <summary>
        /// get all of nfs snapshot in storage device.
        /// </summary>
        /// <param name="_client">galvorio common rest client</param>
        /// <param name="_hostName">hostname/ip address of storage</param>
        /// <param name="_port">port of rest api</param>
        /// <param name="volumeId">nfs id</param>
        /// <returns>all of nfs snapshot in current storage</returns>
        public List<HwNfsSnapshot> getNfsSnapshotsListByFsId(CGalvorioRESTClient _client, string _hostName, int _port, String volumeId)
        {
            // Uses the same paging scheme as GetLunSnapshotsList, restricted to the snapshots of
            // one file system.
            List<HwNfsSnapshot> snapshotsList = new List<HwNfsSnapshot>();
            // Accepts the file system id with or without NFS_PREFIX; Replace removes every
            // occurrence of it, not only a leading one.
            volumeId = volumeId.Replace(HwConstants.NFS_PREFIX, "");
            int range = 0;
            do
            {
                // PARENTID is sent as a plain query parameter rather than a filter, and the device
                // is asked to sort by TIMESTAMP in descending order.
                var url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/FSSNAPSHOT?" +
                    "PARENTID={3}&sortby=TIMESTAMP,d&" +
                    "range=[{4}-{5}]", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], volumeId, range * HwConstants.PAGE_STEP, (range + 1) * HwConstants.PAGE_STEP);
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                //if not default value or 0, that means storage is virtualized
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    // Joined with '&' because the URL already has a query string.
                    url = String.Format("{0}&vstoreId={1}", url, vstoreId);
                }
                var apiResult = _client.SendRequest(url, null, "GET");
                var jsObj = JsonConvert.DeserializeObject<JObject>(apiResult);
                var errorCode = Convert.ToInt32(jsObj["error"]["code"].ToString());
                //0 means successfully excute api.
                if (errorCode == 0 && jsObj["data"] != null)
                {
                    var resultSize = jsObj["data"].ToArray().Length;
                    _logger.Message(Interaction.EStoragePluginLogLevels.Info, "Galvorio_log: Current query result size of NFS file system list : " + resultSize);
                    //no data in result,for example 0 and 100
                    if (resultSize > 0 && resultSize <= HwConstants.PAGE_STEP)
                    {
                        // As in the LUN listing, the time zone is fetched once for each non-empty
                        // page.
                        HwTimeZone deviceTimeZone = getTimeZone(_client, _hostName, _port);
                        for (int i = 0; i < resultSize; i++)
                        {
                            // Unlike LUN snapshots, the id stays bare without a snapshot prefix
                            // and the description is left empty. The volume id is rebuilt as
                            // NFS_PREFIX plus the stripped id, so callers passing either the
                            // prefixed or the bare form get the same prefixed value.
                            HwNfsSnapshot snapshot = new HwNfsSnapshot(jsObj["data"][i]["NAME"].ToString(), jsObj["data"][i]["ID"].ToString(),
                                "", converTimeToUTC(jsObj["data"][i]["TIMESTAMP"].ToString(), deviceTimeZone, null), HwConstants.NFS_PREFIX + volumeId,
                                jsObj["data"][i]["HEALTHSTATUS"].ToString());
                            snapshotsList.Add(snapshot);
                        }
                        //as most result size is 100 on one query,so if result size is 100,then we need to continue to query remaining snapshots
                        if (resultSize == HwConstants.PAGE_STEP)
                        {
                            // A full page leads to the next window, with the same page arithmetic
                            // as the LUN listing.
                            range++;
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        //In DM manual,it said that when no data in result,DeviceManager will return list with 1 null point,but for now,not like that.
                        break;
                    }
                }
                else
                {
                    // Errors are only logged; the snapshots read from earlier pages are still
                    // returned.
                    if (errorCode != 0)
                    {
                        _logger.Error("Galvorio_log: Get all nfs snapshots failed with error code : " + jsObj["error"]["code"] +
                            " error message : " + jsObj["error"]["description"]);
                    }
                    break;
                }
            } while (true);
            return snapshotsList;
        }

        /// <summary>
        /// Get specific LUN snapshot from storage device by snapshot id.
        /// </summary>
        /// <param name="_client">galvorio common rest client</param>
        /// <param name="_hostName">hostname/ip address of storage</param>
        /// <param name="_port">port of RestAPI</param>
        /// <param name="snapshotId">id for snapshot</param>
        /// <returns></returns>
        public HwLunSnapshot GetLunSnapshotBySnapId(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId)
        {
            // Stays null when the device answers with code 0 but no data, so callers receive null
            // rather than an exception in that case.
            HwLunSnapshot snapshot = null;

            // Accepts the id with or without LUN_SNAP_PREFIX; only the bare id goes into the URL
            // path.
            snapshotId = snapshotId.Replace(HwConstants.LUN_SNAP_PREFIX, "");
            var url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/snapshot/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], snapshotId);
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            //if not default value or 0, that means storage is virtualized
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                // The URL has no query string yet, so the vstoreId parameter starts it with '?'.
                url = String.Format("{0}?vstoreId={1}", url, vstoreId);
            }
            var apiResult = _client.SendRequest(url, null, "GET");
            var jsObj = JsonConvert.DeserializeObject<JObject>(apiResult);
            var errorCode = Convert.ToInt32(jsObj["error"]["code"].ToString());
            //0 means successfully excute api.
            if (errorCode == 0 && jsObj["data"] != null)
            {
                // One extra request reads the time zone before the TIMESTAMP is shifted to UTC.
                HwTimeZone deviceTimeZone = getTimeZone(_client, _hostName, _port);
                // This constructor takes no description or volume id, so those are filled in from
                // the reply below.
                snapshot = new HwLunSnapshot(
                    jsObj["data"]["NAME"].ToString(),
                    HwConstants.LUN_SNAP_PREFIX + jsObj["data"]["ID"].ToString(),
                    converTimeToUTC(jsObj["data"]["TIMESTAMP"].ToString(), deviceTimeZone, null),
                    jsObj["data"]["HEALTHSTATUS"].ToString(), jsObj["data"]["RUNNINGSTATUS"].ToString()
                    );
                snapshot.Description = jsObj["data"]["DESCRIPTION"].ToString();
                // LunId holds the bare parent id, while VolumeId holds the same id with
                // LUN_PREFIX.
                snapshot.LunId = jsObj["data"]["PARENTID"].ToString();
                snapshot.VolumeId = HwConstants.LUN_PREFIX + jsObj["data"]["PARENTID"].ToString();
                snapshot.SCSIUniqueId = jsObj["data"]["WWN"].ToString();
                snapshot.EXPOSEDTOINITIATOR = jsObj["data"]["EXPOSEDTOINITIATOR"].ToString().Equals("true", StringComparison.CurrentCultureIgnoreCase) ? true : false;
                // SnapshotId is the bare device id, whereas the id passed to the constructor above
                // carries LUN_SNAP_PREFIX.
                snapshot.SnapshotId = jsObj["data"]["ID"].ToString();
            }
            else
            {
                if (errorCode != 0)
                {
                    _logger.Error("Galvorio_log: Get lun snapshot by id failed with error code : " + jsObj["error"]["code"] +
                        " error message : " + jsObj["error"]["description"]);
                    // Unlike the list methods, a failed lookup throws, which also stops
                    // CreateLunSnapshot and DeleteLunSnapshot at the point where they call this.
                    throw new Interaction.CStorageException("Get lun snapshot by id failed with error code : " + jsObj["error"]["code"] +
                        " error message : " + jsObj["error"]["description"]);
                }
            }
            return snapshot;
        }

        /// <summary>
        /// create lun snapshot.
        /// </summary>
        /// <param name="_client">galvorio common rest client</param>
        /// <param name="_hostName">hostname/ip address of storage</param>
        /// <param name="_port">port of web service</param>
        /// <param name="volId">volume id</param>
        /// <param name="snapshotName">snapshot name</param>
        /// <param name="description">snapshot description</param>
        /// <param name="isNeedActive">need activate on snapshot creation</param>
        /// <returns></returns>
        public HwLunSnapshot CreateLunSnapshot(CGalvorioRESTClient _client, string _hostName, int _port,String volId, string snapshotName, string description,bool isNeedActive)
        {
            //lun snapshot name length should between 1 and 31.
            if (snapshotName.Length<1 || snapshotName.Length > 31)
            {
                // Checked before any request is sent; a 32-character name, for example, is
                // rejected here.
                throw new Interaction.CStorageException("lun snapshot name length should between 1 and 31.");
            }
            //lun snapshot description length cannot be more than 255.
            if (description.Length > 255)
            {
                // Only an upper bound applies, so an empty description is accepted.
                throw new Interaction.CStorageException("lun snapshot description length cannot be more than 255");
            }

            HwLunSnapshot snapshot = null;
            StringBuilder datasb = new StringBuilder();
            // The request body is assembled by hand as a JSON object with PARENTID, NAME and
            // DESCRIPTION string members.
            datasb.Append("{\"PARENTID\":\"");
            //because input may be lun_5, but only 5 is needed,so replace.
            datasb.Append(volId.StartsWith(HwConstants.LUN_PREFIX) ? volId.Substring(4) : volId);
            datasb.Append("\",\"NAME\":\"");
            // Name and description are escaped as JSON string content.
            datasb.Append(HttpUtility.JavaScriptStringEncode(snapshotName));
            datasb.Append("\",\"DESCRIPTION\":\"");
            datasb.Append(HttpUtility.JavaScriptStringEncode(description));
            datasb.Append("\"}");
            // Posting to the snapshot collection creates the snapshot; the reply's data.ID is the
            // new snapshot's bare id, used for activation and the read-back below.
            var url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/snapshot", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            //if not default value or 0, that means storage is virtualized
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                // No query string exists yet, so vstoreId is added after '?'.
                url = String.Format("{0}?vstoreId={1}", url, vstoreId);
            }
            var apiResult = _client.SendRequest(url, datasb.ToString(), "POST");
            var jsObj = JsonConvert.DeserializeObject<JObject>(apiResult);
            var errorCode = Convert.ToInt32(jsObj["error"]["code"].ToString());
            //0 means successfully excute api.
            if (errorCode == 0)
            {
                //active snapshot while creating
                if (isNeedActive)
                {
                    // Activation runs right after creation with the new bare id, before the
                    // snapshot is read back. ActivateLunSnapshot throws on a non-zero code, and
                    // that exception leaves this method even though the snapshot already exists on
                    // the device.
                    bool activated = ActivateLunSnapshot(_client, _hostName, _port, jsObj["data"]["ID"].ToString());
                    if (!activated)
                    {
                        _logger.Error("Galvorio_log: The lun snapshot " + snapshotName + " activated failed.");
                    }
                }
                _logger.Message(Interaction.EStoragePluginLogLevels.Info, "Galvorio_log: The lun snapshot " + snapshotName + " is created.");
                // The read-back is a separate request, which itself also reads the time zone, so
                // the caller gets the device's full record with a UTC timestamp and a prefixed id.
                snapshot = GetLunSnapshotBySnapId(_client, _hostName, _port, jsObj["data"]["ID"].ToString());
            }
            else
            {
                _logger.Error("Galvorio_log: Create lun snapshot " + snapshotName + " failed with error : " + jsObj["error"]["description"]);
                throw new Interaction.CStorageException("Create lun snapshot " + snapshotName + " failed with error : " + jsObj["error"]["description"]);
            }
            return snapshot;
        }

        /// <summary>
        /// Creates a file system snapshot; unlike CreateLunSnapshot it takes no description and
        /// builds the returned object straight from the creation reply instead of reading it back.
        /// </summary>
        public HwNfsSnapshot CreateNfsSnapshot(CGalvorioRESTClient _client, string _hostName, int _port,String volId, string snapshotName)
        {
            // The limit is 127 characters here, against 31 for LUN snapshots, and it is checked
            // before any request.
            if (snapshotName.Length < 1 || snapshotName.Length > 127)
            {
                throw new Interaction.CStorageException("file system snapshot name length should between 1 and 127");
            }

            HwNfsSnapshot snapshot = null;
            StringBuilder datasb = new StringBuilder();
            // The body carries NAME, PARENTID and PARENTTYPE; the PARENTID value loses its first
            // four characters when the id starts with NFS_PREFIX.
            datasb.Append("{\"NAME\":\"");
            datasb.Append(snapshotName);
            datasb.Append("\",\"PARENTID\":\"");
            //because input may be nfs_5, but only 5 is needed,so replace.
            datasb.Append(volId.StartsWith(HwConstants.NFS_PREFIX) ? volId.Substring(4) : volId);
            datasb.Append("\",\"PARENTTYPE\": 40}");
            var url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/FSSNAPSHOT", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            //if not default value or 0, that means storage is virtualized
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                // No query string exists yet, so vstoreId is added after '?'.
                url = String.Format("{0}?vstoreId={1}", url, vstoreId);
            }
            var apiResult = _client.SendRequest(url, datasb.ToString(), "POST");
            var jsObj = JsonConvert.DeserializeObject<JObject>(apiResult);
            var errorCode = Convert.ToInt32(jsObj["error"]["code"].ToString());
            //0 means successfully excute api.
            if (errorCode == 0)
            {
                _logger.Message(Interaction.EStoragePluginLogLevels.Info, "Galvorio_log: The nfs snapshot " + snapshotName + " is created.");
                // TIMESTAMP is stored as the device sent it, without the UTC shift the listing
                // applies. The volume id gets NFS_PREFIX only when it is missing, so a bare 7 and
                // nfs_7 both end up as nfs_7.
                snapshot = new HwNfsSnapshot(jsObj["data"]["NAME"].ToString(), jsObj["data"]["ID"].ToString(),
                    "", jsObj["data"]["TIMESTAMP"].ToString(), volId.StartsWith(HwConstants.NFS_PREFIX) ? volId : HwConstants.NFS_PREFIX + volId, jsObj["data"]["HEALTHSTATUS"].ToString());
                // PARENTNAME from the reply fills FsName, which the listing path leaves unset.
                snapshot.FsName = jsObj["data"]["PARENTNAME"].ToString();
            }
            else
            {
                _logger.Error("Galvorio_log: Create nfs snapshot " + snapshotName + " failed with error : " + jsObj["error"]["description"]);
                throw new Interaction.CStorageException("Create nfs snapshot " + snapshotName + " failed with error : " + jsObj["error"]["description"]);
            }
            return snapshot;
        }
        /// <summary>
        /// Chooses the snapshot kind from the volume id: an id starting with LUN_PREFIX gets a LUN
        /// snapshot that is activated on creation, and any other id, prefixed or not, gets a file
        /// system snapshot created without a description.
        /// </summary>
        public Interaction.IStorageSnapshot CreateVolumeSnapshot(CGalvorioRESTClient _client, string _hostName, int _port,
            string volumeId, string snapshotName, string description)
        {
            _logger.Message(Interaction.EStoragePluginLogLevels.Info, "Galvorio_log: current volume id is : " + volumeId);
            if (volumeId.StartsWith(HwConstants.LUN_PREFIX))
            {
                // Replace strips every occurrence of the prefix, so CreateLunSnapshot receives a
                // bare id.
                return CreateLunSnapshot(_client, _hostName, _port, volumeId.Replace(HwConstants.LUN_PREFIX, ""), snapshotName, description, true);
            }
            else
            {
                // The stripped id is prefixed again by CreateNfsSnapshot when it builds the
                // returned object.
                return CreateNfsSnapshot(_client, _hostName, _port, volumeId.Replace(HwConstants.NFS_PREFIX, ""), snapshotName);
            }
        }

        /// <summary>
        /// Routes by the snapshot id: only ids starting with LUN_SNAP_PREFIX take the LUN path, and
        /// any other id, including a bare LUN snapshot id, takes the file system path.
        /// </summary>
        public void DeleteVolumeSnapshot(CGalvorioRESTClient _client, string _hostName, int _port, string volumeId, string snapshotId)
        {
            if (snapshotId.StartsWith(HwConstants.LUN_SNAP_PREFIX))
            {
                DeleteLunSnapshot(_client, _hostName, _port, snapshotId);
            }
            else
            {
                // The id is passed through unchanged, which matches the bare ids produced by the
                // file system listing and create methods.
                DeleteNfsSnapshot(_client, _hostName, _port, snapshotId);
            }
        }
        public void DeleteLunSnapshot(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId)
        {
            // From here on snapshotId is the bare id used in every request and log line.
            snapshotId = snapshotId.Replace(HwConstants.LUN_SNAP_PREFIX, "");

            //check running status, if in activate status,deactivate it first
            HwLunSnapshot snapshot = GetLunSnapshotBySnapId(_client, _hostName, _port, snapshotId);
            // Becomes true once the snapshot is known to be stopped; the DELETE at the end is sent
            // only when it is true.
            bool deactivated = false;//whether to do deactivate action or not
            // Only Activated and Unactivated snapshots may be deleted. An Activated one is stopped
            // first, and any other running status throws before anything on the device changes.
            if (snapshot.RunningStatus.Equals(Model.Enum.HwRunningStatus.Activated))
            {
                // DeactivateLunSnapshot raises an exception on a non-zero code, so a failed stop
                // ends the delete at this point.
                deactivated=DeactivateLunSnapshot(_client, _hostName, _port, snapshotId);
            }
            else if (snapshot.RunningStatus.Equals(Model.Enum.HwRunningStatus.Unactivated))
            {
                //unactivated do nothing!
                deactivated = true;
            }
            else
            {
                _logger.Error("Galvorio_log: The lun snapshot cannot be deleted because is in status " +
                    snapshot.RunningStatus.ToString());
                throw new Interaction.CStorageException("The lun snapshot cannot be deleted because is in status " +
                    snapshot.RunningStatus.ToString());
            }
            //if expose to host,remove association
            if (snapshot.EXPOSEDTOINITIATOR)
            {
                //find snapshot has already been mapped to which lun group
                HwLunGroup lg = SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).GetLunGroupBySnapshotId(_client, _hostName, _port, snapshotId);
                // The lun group holding this snapshot is looked up through the LunGroupService
                // singleton, and an exposed snapshot with no lun group found makes the delete
                // throw. The snapshot has already been stopped by then, so a throw here leaves it
                // deactivated but not deleted.
                if (lg != null)
                {
                    // The DELETE is sent only after the unmap reports success; a false result
                    // throws with the lun group id in the message.
                    bool unmapSnapFromLunG = SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).removeLunGroupAssociate(_client, _hostName, _port, lg, HwConstants.REST_TYPE_SNAPSHOT, snapshotId);
                    if (!unmapSnapFromLunG)
                    {
                        _logger.Error("Galvorio_log: unmap the snapshot " + snapshotId + " from lungroup " + lg.ID + " failed");
                        throw new Interaction.CStorageException("unmap the snapshot " + snapshotId + " from lungroup " + lg.ID + " failed");
                    }
                }
                else
                {
                    _logger.Error("Galvorio_log: unmap the snapshot " + snapshotId + " from lungroup failed because lungroup is null");
                    throw new Interaction.CStorageException("unmap the snapshot " + snapshotId + " from lungroup because lungroup is null");
                }
            }
            //DELETE /rest/{deviceId}/snapshot/{ID}
            if (deactivated)
            {
                // Deletion uses the bare id in the URL path, and vstoreId starts the query with
                // '?'.
                var url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/snapshot/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], snapshotId);
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                //if not default value or 0, that means storage is virtualized
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    url = String.Format("{0}?vstoreId={1}", url, vstoreId);
                }
                var apiResult = _client.SendRequest(url, null, "DELETE");
                var jsObj = JsonConvert.DeserializeObject<JObject>(apiResult);
                var errorCode = Convert.ToInt32(jsObj["error"]["code"].ToString());
                //0 means successfully excute api.
                if (errorCode == 0)
                {
                    _logger.Message(Interaction.EStoragePluginLogLevels.Info, "Galvorio_log: Delete lun snapshot " + snapshotId + " successfully");
                }
                else
                {
                    _logger.Error("Galvorio_log: Delete lun snapshot " + snapshotId + " failed with error : " + jsObj["error"]["description"]);
                    throw new Interaction.CStorageException("Delete lun snapshot " + snapshotId + " failed with error : " + jsObj["error"]["description"]);
                }
            }
        }
        /// <summary>
        /// create lun snapshot clone
        /// </summary>
        /// <param name="_client"></param>
        /// <param name="_hostName"></param>
        /// <param name="_port"></param>
        /// <param name="snapshotId"></param>
        /// <param name="snapCopyName"></param>
        /// <returns></returns>
        public HwLunClone CreateLunSnapshotClone(CGalvorioRESTClient _client, string _hostName, int _port,String snapshotId, string snapCopyName)
        {
            // Returned as null when the device answers with code 0 but no data.
            HwLunClone clone=null;
            StringBuilder datasb = new StringBuilder();
            datasb.Append("{\"ID\":\"");
            // The source id may carry LUN_SNAP_PREFIX, but only the bare id is sent; the clone
            // name is inserted as given.
            datasb.Append(snapshotId.Replace(HwConstants.LUN_SNAP_PREFIX, ""));
            datasb.Append("\", \"NAME\":\"");
            datasb.Append(snapCopyName);
            datasb.Append("\"}");
            // Logs the whole request body, not only the name.
            _logger.Message(Interaction.EStoragePluginLogLevels.Info, "Galvorio_log: snapshot clone name is : " + datasb.ToString());
            var url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/snapshot/createcopy", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            //if not default value or 0, that means storage is virtualized
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                url = String.Format("{0}?vstoreId={1}", url, vstoreId);
            }
            var apiResult = _client.SendRequest(url, datasb.ToString(), "POST");
            var jsObj = JsonConvert.DeserializeObject<JObject>(apiResult);
            var errorCode = Convert.ToInt32(jsObj["error"]["code"].ToString());
            //0 means successfully excute api.
            if (errorCode == 0&&jsObj["data"]!=null)
            {
                clone = new HwLunClone();
                // The clone id gets LUN_SNAP_PREFIX like other LUN snapshot ids, while LunId is
                // the bare PARENTID from the reply.
                clone.Id = HwConstants.LUN_SNAP_PREFIX + jsObj["data"]["ID"].ToString();
                clone.LunId = jsObj["data"]["PARENTID"].ToString();
                clone.Name = jsObj["data"]["NAME"].ToString();
                clone.SCSIUniqueId = jsObj["data"]["WWN"].ToString();
                // SnapshotId keeps the caller's argument exactly, prefix included if one was
                // passed.
                clone.SnapshotId = snapshotId;
            }
            else
            {
                if (errorCode != 0)
                {
                    _logger.Error("Galvorio_log: Get lun snapshot clone failed with error code : " + jsObj["error"]["code"] +
                        " error message : " + jsObj["error"]["description"]);
                    throw new Interaction.CStorageException("Get lun snapshot clone failed with error code : " + jsObj["error"]["code"] +
                        " error message : " + jsObj["error"]["description"]);
                }
            }
            return clone;
        }
        /// <summary>
        /// Sends a DELETE for the file system snapshot id exactly as given, so the id must be the
        /// bare device id; a non-zero code throws after logging.
        /// </summary>
        public void DeleteNfsSnapshot(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId)
        {
            var url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/FSSNAPSHOT/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], snapshotId);
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            //if not default value or 0, that means storage is virtualized
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                url = String.Format("{0}?vstoreId={1}", url, vstoreId);
            }
            var apiResult = _client.SendRequest(url, null, "DELETE");
            var jsObj = JsonConvert.DeserializeObject<JObject>(apiResult);
            var errorCode = Convert.ToInt32(jsObj["error"]["code"].ToString());
            //0 means successfully excute api.
            if (errorCode == 0)
            {
                _logger.Message(Interaction.EStoragePluginLogLevels.Info, "Galvorio_log: Delete nfs snapshot " + snapshotId + " successfully");
            }
            else
            {
                _logger.Error("Galvorio_log: Delete nfs snapshot " + snapshotId + " failed with error : " + jsObj["error"]["description"]);
                throw new Interaction.CStorageException("Delete nfs snapshot " + snapshotId + " failed with error : " + jsObj["error"]["description"]);
            }
        }
        /// <summary>
        /// Activate lun snapshot
        /// </summary>
        /// <param name="_client">galvorio common rest client</param>
        /// <param name="_hostName">hostname/ip address of storage</param>
        /// <param name="_port">port of web service</param>
        /// <param name="snapshotId">id of snapshot id</param>
        /// <returns>result of activate operation </returns>
        public bool ActivateLunSnapshot(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId)
        {
            // Starts as false, but the method returns true or throws, because a non-zero code
            // raises CStorageException.
            Boolean result = false;

            snapshotId = snapshotId.Replace(HwConstants.LUN_SNAP_PREFIX, "");

            // The id goes unquoted into a JSON array, e.g. id 12 gives {"SNAPSHOTLIST": [12]}, so
            // it has to be numeric text for the body to stay valid JSON.
            var data = "{\"SNAPSHOTLIST\": [" + snapshotId + "]}";
            var url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/snapshot/activate", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            //if not default value or 0, that means storage is virtualized
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                url = String.Format("{0}?vstoreId={1}", url, vstoreId);
            }
            var apiResult = _client.SendRequest(url, data, "POST");
            var jsObj = JsonConvert.DeserializeObject<JObject>(apiResult);
            var errorCode = Convert.ToInt32(jsObj["error"]["code"].ToString());
            //0 means successfully excute api.
            if (errorCode == 0)
            {
                result = true;
            }
            else
            {
                _logger.Error("Galvorio_log: Activate lun snapshot failed with error code : " + jsObj["error"]["code"] +
                    " error message : " + jsObj["error"]["description"]);
                throw new Interaction.CStorageException("Activate lun snapshot failed with error code : " + jsObj["error"]["code"] +
                    " error message : " + jsObj["error"]["description"]);
            }
            return result;
        }

        /// <summary>
        /// deactivate lun snapshot
        /// </summary>
        /// <param name="_client">galvorio common rest client</param>
        /// <param name="_hostName">hostname/ip address of storage</param>
        /// <param name="_port">port of rest api</param>
        /// <param name="snapshotId">id of snapshot id</param>
        /// <returns>result of deactivate operation </returns>
        public bool DeactivateLunSnapshot(CGalvorioRESTClient _client, string _hostName, int _port, string snapshotId)
        {
            // As in ActivateLunSnapshot, the outcome is true or an exception.
            Boolean result = false;

            snapshotId = snapshotId.Replace(HwConstants.LUN_SNAP_PREFIX, "");

            // Unlike activation, the id is sent as a quoted string in a single ID member, e.g.
            // {"ID": "12"}, and the request uses PUT on snapshot/stop.
            var data = "{\"ID\": \"" + snapshotId + "\"}";
            var url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/snapshot/stop", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            //if not default value or 0, that means storage is virtualized
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                url = String.Format("{0}?vstoreId={1}", url, vstoreId);
            }
            var apiResult = _client.SendRequest(url, data, "PUT");
            var jsObj = JsonConvert.DeserializeObject<JObject>(apiResult);
            var errorCode = Convert.ToInt32(jsObj["error"]["code"].ToString());
            //0 means successfully excute api.
            if (errorCode == 0)
            {
                result = true;
            }
            else
            {
                _logger.Error("Galvorio_log: Deactivate lun snapshot failed with error code : " + jsObj["error"]["code"] +
                    " error message : " + jsObj["error"]["description"]);
                throw new Interaction.CStorageException("Deactivate lun snapshot failed with error code : " + jsObj["error"]["code"] +
                    " error message : " + jsObj["error"]["description"]);
            }
            return result;
        }
        /// <summary>
        /// check if on specific volume,there aleady exists a snapshot which has same name with new to be created snapshot
        /// </summary>
        /// <param name="_client"></param>
        /// <param name="_hostName"></param>
        /// <param name="_port"></param>
        /// <param name="volumeId"></param>
        /// <param name="snapshotName"></param>
        /// <returns></returns>
        public Boolean checkIfSnapNameDuplicate(CGalvorioRESTClient _client, string _hostName, int _port,String volumeId,String snapshotName)
        {
            // Starts as true and turns false only when the name is absent, so a volume id with
            // neither prefix leaves the list empty and reports no duplicate.
            Boolean result = true;
            List<String> snapNameList = new List<string>();
            if (volumeId.StartsWith(HwConstants.LUN_PREFIX))
            {
                // For LUNs every snapshot on the device is listed (null volumeId), so a name used
                // on any LUN counts as a duplicate, not only one on volumeId's LUN.
                var luns = GetLunSnapshotsList(_client, _hostName, _port,null);
                snapNameList = luns.Select(s => s.Name).ToList<String>();
            }
            if (volumeId.StartsWith(HwConstants.NFS_PREFIX))
            {
                // For file systems only this file system's snapshots are checked; Substring(4)
                // drops the prefix before the call.
                var nfss = getNfsSnapshotsListByFsId(_client, _hostName, _port,volumeId.Substring(4));
                snapNameList = nfss.Select(s => s.Name).ToList<String>();
            }
            // List.Contains compares exactly and case-sensitively.
            if (!snapNameList.Contains(snapshotName))
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Lists LUN snapshots associated with another object given by type and id, with an
        /// optional filter, using the same paging and vstoreId rules as GetLunSnapshotsList. The
        /// results carry only name, bare id, WWN and host LUN id; no time zone request is made and
        /// no prefix is added to the id.
        /// </summary>
        public List<HwLunSnapshot> associateQueryLunSnapshot(CGalvorioRESTClient _client, string _hostName, int _port,
            String associateType,String associateId,String filterStr)
        {
            List<HwLunSnapshot> snapshotsList = new List<HwLunSnapshot>();

            int range = 0;
            do
            {
                string url = "";
                // A null filterStr leaves out the filter parameter; any non-null value, even an
                // empty one, is appended as given.
                if (filterStr == null)
                {
                    url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/snapshot/associate?" +
                        "range=[{3}-{4}]&ASSOCIATEOBJTYPE={5}&ASSOCIATEOBJID={6}", _hostName, _port,
                            _client.tokenSnForDevices[_hostName]["deviceId"],
                            range * HwConstants.PAGE_STEP, (range + 1) * HwConstants.PAGE_STEP,
                            associateType, associateId);
                }
                else
                {
                    url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/snapshot/associate?" +
                        "range=[{3}-{4}]&ASSOCIATEOBJTYPE={5}&ASSOCIATEOBJID={6}"+
                        "&filter={7}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"],
                        range * HwConstants.PAGE_STEP, (range + 1) * HwConstants.PAGE_STEP,
                        associateType, associateId,filterStr);
                }
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                //if not default value or 0, that means storage is virtualized
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    // The URL already has a query string, so the parameter is joined with '&'.
                    url = String.Format("{0}&vstoreId={1}", url, vstoreId);
                }
                var apiResult = _client.SendRequest(url, null, "GET");
                var jsObj = JsonConvert.DeserializeObject<JObject>(apiResult);
                var errorCode = Convert.ToInt32(jsObj["error"]["code"].ToString());
                // Logs the error code of every page, successful ones included.
                _logger.Message(Interaction.EStoragePluginLogLevels.Info, "Galvorio_log: associateQueryLunSnapshot error Code is : " + errorCode);
                //0 means successfully excute api.
                if (errorCode == 0 && jsObj["data"] != null)
                {
                    var resultSize = jsObj["data"].ToArray().Length;
                    _logger.Message(Interaction.EStoragePluginLogLevels.Info, "Galvorio_log: Current query result size of lun snapshot list : " + resultSize);
                    //no data in result,for example 0 and 100
                    if (resultSize > 0 && resultSize <= HwConstants.PAGE_STEP)
                    {
                        for (int i = 0; i < resultSize; i++)
                        {
                            HwLunSnapshot snapshot = new HwLunSnapshot(
                                jsObj["data"][i]["NAME"].ToString(),
                                jsObj["data"][i]["ID"].ToString());
                            snapshot.SCSIUniqueId = jsObj["data"][i]["WWN"].ToString();
                            // The host LUN id is cut out of the metadata text by removing the
                            // {"HostLUNID": opening and every closing brace; for the text
                            // {"HostLUNID":3} the result is 3.
                            if (jsObj["data"][i]["ASSOCIATEMETADATA"] != null)//there is associate metadata
                            {
                                string assoMetadata = jsObj["data"][i]["ASSOCIATEMETADATA"].ToString();
                                assoMetadata = assoMetadata.Replace("{\"HostLUNID\":","");
                                assoMetadata = assoMetadata.Replace("}", "");
                                snapshot.HostLunId = assoMetadata;
                            }
                            snapshotsList.Add(snapshot);
                        }
                        //as most result size is 100 on one query,so if result size is 100,then we need to continue to query remaining snapshots
                        if (resultSize == HwConstants.PAGE_STEP)
                        {
                            // A full page leads to the next window, with the same page arithmetic
                            // as GetLunSnapshotsList.
                            range++;
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        //In DM manual,it said that when no data in result,DeviceManager will return list with 1 null point,but for now,not like that.
                        break;
                    }
                }
                else
                {
                    // Errors are only logged; snapshots from earlier pages are still returned.
                    if (errorCode != 0)
                    {
                        _logger.Error("Galvorio_log: Associate query lun snapshots failed with error code : " + jsObj["error"]["code"] +
                            " error message : " + jsObj["error"]["description"]);
                    }
                    break;
                }
            } while (true);
            return snapshotsList;
        }
        #endregion

        #region data time handle functions
        /// <summary>
        /// get device time zone object,in order to convert device time UTC
        /// </summary>
        /// <param name="_client"></param>
        /// <param name="_hostName"></param>
        /// <param name="_port"></param>
        /// <returns></returns>
        public HwTimeZone getTimeZone(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            // Stays null when the device returns code 0 without data, and converTimeToUTC then
            // leaves timestamps unchanged.
            HwTimeZone deviceTimeZone = null;
            // No vstoreId parameter is added here, unlike the snapshot requests.
            var url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/system_timezone", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            var apiResult = _client.SendRequest(url, null, "GET");
            var jsObj = JsonConvert.DeserializeObject<JObject>(apiResult);
            var errorCode = Convert.ToInt32(jsObj["error"]["code"].ToString());
            //0 means successfully excute api.
            if (errorCode == 0 && jsObj["data"] != null)
            {
                deviceTimeZone = new HwTimeZone();
                // Only the first entry of the data array is read. TimeZone holds the offset text
                // that converTimeToUTC parses; converTimeToUTC reads no other field of this
                // object.
                deviceTimeZone.TimeZone = jsObj["data"][0]["CMO_SYS_TIME_ZONE"].ToString();
                deviceTimeZone.TimeZoneName = jsObj["data"][0]["CMO_SYS_TIME_ZONE_NAME"].ToString();
                deviceTimeZone.TimeZoneStyle = jsObj["data"][0]["CMO_SYS_TIME_ZONE_NAME_STYLE"].ToString();
                deviceTimeZone.TimeZoneDST = jsObj["data"][0]["CMO_SYS_TIME_ZONE_USE_DST"].ToString();
            }
            else
            {
                if (errorCode != 0)
                {
                    _logger.Error("Galvorio_log: Get time zone failed with error code : " + jsObj["error"]["code"] +
                        " error message : " + jsObj["error"]["description"]);
                    // Throwing here makes a whole snapshot listing fail when the time zone cannot
                    // be read, since the list methods call this for each page.
                    throw new Interaction.CStorageException("Get time zone failed with error code : " + jsObj["error"]["code"] +
                        " error message : " + jsObj["error"]["description"]);
                }
            }
            return deviceTimeZone;
        }

        /// <summary>
        ///  get device DST time object,in order to convert device  DST time UTC
        /// </summary>
        /// <param name="_client"></param>
        /// <param name="_hostName"></param>
        /// <param name="_port"></param>
        /// <param name="deviceTimeZone"></param>
        /// <returns></returns>
        public HwDateDST getTimeDST(CGalvorioRESTClient _client, string _hostName, int _port, HwTimeZone deviceTimeZone)
        {
            // Reads the daylight saving settings for the named zone, so deviceTimeZone must be
            // non-null with TimeZoneName set.
            HwDateDST deviceDST = null;
            var url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/system_dst_config?CMO_SYS_DST_CONF_TIME_ZONE_NAME={3}"
                , _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], deviceTimeZone.TimeZoneName);
            var apiResult = _client.SendRequest(url, null, "GET");
            var jsObj = JsonConvert.DeserializeObject<JObject>(apiResult);
            var errorCode = Convert.ToInt32(jsObj["error"]["code"].ToString());
            //0 means successfully excute api.
            if (errorCode == 0 && jsObj["data"] != null)
            {
                deviceDST = new HwDateDST();
                // Here data is read as a single object, not as an array as in getTimeZone.
                // isInDSTTime prefixes the BEGIN and END texts with a year before parsing them.
                deviceDST.DST_CONF_ADJUST_TIME = jsObj["data"]["CMO_SYS_DST_CONF_ADJUST_TIME"].ToString();
                deviceDST.DST_CONF_DATE_TIME_BEGIN = jsObj["data"]["CMO_SYS_DST_CONF_DATE_TIME_BEGIN"].ToString();
                deviceDST.DST_CONF_DATE_TIME_END = jsObj["data"]["CMO_SYS_DST_CONF_DATE_TIME_END"].ToString();
                deviceDST.DST_CONF_MODE = jsObj["data"]["CMO_SYS_DST_CONF_MODE"].ToString();
                deviceDST.SYS_DST_CONF_TIME_ZONE_NAME = jsObj["data"]["CMO_SYS_DST_CONF_TIME_ZONE_NAME"].ToString();
            }
            else
            {
                if (errorCode != 0)
                {
                    _logger.Error("Galvorio_log: Get DST time failed with error code : " + jsObj["error"]["code"] +
                        " error message : " + jsObj["error"]["description"]);
                    throw new Interaction.CStorageException("Get DST time failed with error code : " + jsObj["error"]["code"] +
                        " error message : " + jsObj["error"]["description"]);
                }
            }
            return deviceDST;
        }

        /// <summary>
        /// Shifts a device-local timestamp, given as a seconds count in text form, to UTC by the
        /// device time zone offset. With no time zone, a TimeZone of "0" or one without a + or -
        /// sign, the input is returned unchanged.
        /// </summary>
        public string converTimeToUTC(string localTIMESTAMP, HwTimeZone deviceTimeZone, HwDateDST deviceDST = null)
        {
            string result = localTIMESTAMP;

            if (deviceTimeZone == null || deviceTimeZone.TimeZone == null)
            {//no device timezone info, don't coverse
                return result;
            }
            // Keeps only the + and - characters, so "+08:00" gives "+" and "-05:30" gives "-".
            var isPositive = Regex.Replace(deviceTimeZone.TimeZone, "[^\\+-]+", "");
            if (deviceTimeZone.TimeZone.Equals("0") || isPositive.Length == 0)
            {//device timezone is UTC, don't coverse
                return result;
            }
            // Strips leading signs, leaving for example "08:00".
            var offsetText = Regex.Replace(deviceTimeZone.TimeZone, "^[\\+-]+", "");
            DateTimeFormatInfo dtFormat = new DateTimeFormatInfo();
            dtFormat.ShortDatePattern = "HH:mm";
            // DateTime.Parse turns the offset text into a DateTime whose Hour and Minute hold the
            // offset; its date part is never read.
            DateTime offset = DateTime.Parse(offsetText, dtFormat);
            // A zone ahead of UTC is subtracted: "+08:00" with 1700000000 gives 1700000000 -
            // 8*3600 - 0*60 = 1699971200.
            if (isPositive.Equals("+"))
            {
                result = (double.Parse(localTIMESTAMP) - offset.Hour * HOUT_SEC - offset.Minute * MINUTIE_SEC).ToString();
            }
            else
            {
                // A zone behind UTC is added: "-05:30" with 1000000 gives 1000000 + 5*3600 + 30*60
                // = 1019800.
                result = (double.Parse(localTIMESTAMP) + offset.Hour * HOUT_SEC + offset.Minute * MINUTIE_SEC).ToString();
            }

            return result;
        }
        /// <summary>
        /// Decides whether a device-local timestamp falls inside the daylight saving window of
        /// deviceDST, with both ends excluded. The begin and end texts are prefixed with the
        /// timestamp's year and parsed against a yyyy-MM-dd HH:mm:ss pattern, so they are expected
        /// in month, day and time form.
        /// </summary>
        private Boolean isInDSTTime(HwDateDST deviceDST, string localTIMESTAMP)
        {
            // DateTimeUtil turns the timestamp number into a DateTime, whose year anchors both
            // ends of the window.
            DateTime localDateTime = DateTimeUtil.ConvertDoubleToDateTime(double.Parse(localTIMESTAMP));
            string beginDateTimePre = localDateTime.Year.ToString() + "-" + deviceDST.DST_CONF_DATE_TIME_BEGIN;
            string endDateTimePre = localDateTime.Year.ToString() + "-" + deviceDST.DST_CONF_DATE_TIME_END;

            DateTimeFormatInfo dtFormat = new DateTimeFormatInfo();
            dtFormat.ShortDatePattern = "yyyy-MM-dd HH:mm:ss";

            DateTime beginDateTime = DateTime.Parse(beginDateTimePre, dtFormat);
            DateTime endDateTime = DateTime.Parse(endDateTimePre, dtFormat);
            // When begin is later than end, the window runs past the year end, so end is moved to
            // the next year before comparing; a window from October to March is checked as October
            // of the timestamp's year to March of the following year.
            if (DateTime.Compare(beginDateTime, endDateTime) > 0)
            {
                //if begintime compare with endtime betterthen zero,then beginTime is int this year,endtime is next year
                String nextYearStr = (localDateTime.Year + 1).ToString();
                endDateTimePre = nextYearStr + "-" + deviceDST.DST_CONF_DATE_TIME_END;
                endDateTime = DateTime.Parse(endDateTimePre, dtFormat);
                // Strict comparisons mean a timestamp exactly at begin or end is outside the
                // window.
                if (DateTime.Compare(localDateTime, beginDateTime) > 0 && DateTime.Compare(localDateTime, endDateTime) < 0)
                {
                    return true;
                }
            }
            else if (DateTime.Compare(beginDateTime, endDateTime) < 0)
            {//else if,then begintime and endtime are in the same year
                // A window within one year; a begin equal to end matches neither branch and gives
                // false.
                if (DateTime.Compare(localDateTime, beginDateTime) > 0 && DateTime.Compare(localDateTime, endDateTime) < 0)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
