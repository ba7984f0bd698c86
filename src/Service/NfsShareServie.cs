/*
 * Wraps the storage array's deviceManager REST endpoints for NFS shares, the logical interfaces
 * that export them, and the per-share client access list. Each REST call builds an HTTPS URL from
 * the host, the port and the deviceId cached for that host in the client's tokenSnForDevices. It
 * appends the user's vstoreId when that is neither empty nor "0", sends the request through the
 * client and reads the JSON reply's error.code. The paged list queries fetch PAGE_STEP entries at
 * a time and return what they gathered, logging rather than throwing on an error code; the other
 * calls throw CStorageException on most error codes. Snapshot-level access methods resolve the
 * snapshot's file system through NfsFsService, list its shares and then add or remove each host
 * address on each share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Internal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils;
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Service
{
    /// <summary>
    /// Holds no state but the logger. The REST client, host and port are passed into every method,
    /// so one instance can serve several devices.
    /// </summary>
    public class NfsShareServie
    {
        /// <summary>
        /// The methods log through this field, and only the logger overload sets it; an instance
        /// built with the parameterless constructor leaves it null.
        /// </summary>
        private IStoragePluginLogger _logger { get; set; }

        public NfsShareServie()
        {
        }
        public NfsShareServie(IStoragePluginLogger logger)
        {
            this._logger = logger;
        }

        /// <summary>
        /// Lists every NFS share on the device, page by page, with no filter. Each share gets the
        /// caller's export and the reply's raw FSID as its volume id, whereas GetNfsShareByShareId
        /// prefixes FSID with "nfs_".
        /// </summary>
        public List<HwNFSShare> GetAllNfsShares(CGalvorioRESTClient _client, string _hostName, int _port, HwNFSExport hwNfsExport)
        {
            List<HwNFSShare> result = new List<HwNFSShare>();
            // Page counter. Page n asks for range [n*PAGE_STEP-(n+1)*PAGE_STEP], so page 0 is
            // [0-PAGE_STEP] and page 2 is [2*PAGE_STEP-3*PAGE_STEP].
            int currentStartIndex = 0;
            while (true)
            {
                // Expects tokenSnForDevices to already hold an entry for _hostName with deviceId
                // and vstoreId, which every method here reads; deviceId fills the path segment
                // after rest/.
                string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/nfshare?range=[{3}-{4}]", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], currentStartIndex * HwConstants.PAGE_STEP, (currentStartIndex + 1) * HwConstants.PAGE_STEP);
                //get vstoreId of the user
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                // A vstoreId of "" or "0" adds nothing to the query. Any other value scopes the
                // request to that vstore and is appended with "&", since this URL already carries
                // a query string.
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    url = string.Format("{0}&vstoreId={1}", url, vstoreId);
                }

                string resultstr = _client.SendRequest(url, null, "GET");

                JObject obj = JsonConvert.DeserializeObject<JObject>(resultstr);
                // The reply is read as a JSON object with error.code. A reply that is not JSON,
                // lacks that field or holds a non-numeric code makes parsing throw here, rather
                // than taking the logged error path below.
                int errorCode = Convert.ToInt32(obj["error"]["code"].ToString());
                if (errorCode == 0 && obj["data"] != null)
                {
                    int resultCount = obj["data"].ToArray().Length;
                    _logger.Message(EStoragePluginLogLevels.Detailed, "Galvorio_log: Current query result size of NFS share list : " + resultCount);
                    // A page counts only when it holds 1 to PAGE_STEP entries. An empty page ends
                    // the walk, as does an oversized one, so nothing is added from a page larger
                    // than PAGE_STEP.
                    if (resultCount > 0 && resultCount <= HwConstants.PAGE_STEP)
                    {
                        for (int i = 0; i < resultCount; i++)
                        {
                            string sharePath = obj["data"][i]["SHAREPATH"].ToString().Trim();
                            // Name strips every "/" from NAME, so "/exports/data" becomes
                            // "exportsdata", while Path keeps NAME unchanged.
                            HwNFSShare hwNfsShare = new HwNFSShare(obj["data"][i]["NAME"].ToString().Replace("/", ""), obj["data"][i]["ID"].ToString(), obj["data"][i]["NAME"].ToString(), hwNfsExport, obj["data"][i]["FSID"].ToString());
                            result.Add(hwNfsShare);
                        }
                        // A short page is taken as the last one. Only a page of exactly PAGE_STEP
                        // entries leads to another request, so a total that is a multiple of
                        // PAGE_STEP ends on the following empty or data-less reply.
                        if (resultCount != HwConstants.PAGE_STEP)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else if (errorCode != 0)
                {
                    // An error code ends the walk with only a log entry, so the caller receives
                    // whatever earlier pages gave, possibly an empty list.
                    _logger.Error("Galvorio_log: Get all nfs share failed with error code : " + obj["error"]["code"]?.ToString() + " error message : " + obj["error"]["description"]?.ToString());
                    break;
                }
                else 
                {
                    // A zero code with no data field is treated as the end of the list.
                    break;
                }
                currentStartIndex++;
            }
            return result;
        }
        /// <summary>
        /// Lists the shares of one file system, with the same paging and stop rules as
        /// GetAllNfsShares. nfsFsId may carry an "nfs_" prefix or not: the filter always uses the
        /// bare id, and each share's volume id always carries the prefix. So "nfs_42" and "42" both
        /// query FSID::42 and yield volume id "nfs_42". The export argument goes straight into each
        /// share and may be null, as getAllSharesBySnapId passes it.
        /// </summary>
        public List<HwNFSShare> GetNfsShareListByFs(CGalvorioRESTClient _client, string _hostName, int _port, string nfsFsId,IStorageNFSExport  hwNfsExport)
        {
            List<HwNFSShare> result = new List<HwNFSShare>();
            int currentStartIndex = 0;
            while (true)
            {
                string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/nfshare?filter=FSID::{3}&range=[{4}-{5}]", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"],nfsFsId.StartsWith("nfs_")? nfsFsId.Substring(4): nfsFsId, currentStartIndex * HwConstants.PAGE_STEP, (currentStartIndex + 1) * HwConstants.PAGE_STEP);
                //get vstoreId of the user
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    url = string.Format("{0}&vstoreId={1}", url, vstoreId);
                }

                string resultstr = _client.SendRequest(url, null, "GET");
                JObject obj = JsonConvert.DeserializeObject<JObject>(resultstr);
                int errorCode = Convert.ToInt32(obj["error"]["code"].ToString());
                if (errorCode == 0 && obj["data"] != null)
                {
                    int resultCount = obj["data"].ToArray().Length;
                    _logger.Message(EStoragePluginLogLevels.Detailed, "Galvorio_log: Current query result size of NFS share list : " + resultCount);
                    if (resultCount > 0 && resultCount <= HwConstants.PAGE_STEP)
                    {
                        for (int i = 0; i < resultCount; i++)
                        {
                            string sharePath = obj["data"][i]["SHAREPATH"].ToString().Trim();
                            // Unlike the other list methods, the volume id here comes from the
                            // argument rather than from each entry's FSID field.
                            HwNFSShare hwNfsShare = new HwNFSShare(obj["data"][i]["NAME"].ToString().Replace("/",""),
                                obj["data"][i]["ID"].ToString(),
                                obj["data"][i]["NAME"].ToString(), 
                                hwNfsExport, 
                                nfsFsId.StartsWith("nfs_")? nfsFsId : "nfs_" + nfsFsId);
                            result.Add(hwNfsShare);
                        }
                        if (resultCount != HwConstants.PAGE_STEP)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else if (errorCode != 0)
                {
                    // The error is only logged, and the shares gathered from earlier pages are
                    // returned.
                    _logger.Error("Galvorio_log: Get nfs share list by fs failed with error code : " + obj["error"]["code"]?.ToString() + " error message : " + obj["error"]["description"]?.ToString());
                    break;
                }
                else
                {
                    break;
                }
                currentStartIndex++;
            }
            return result;
        }
        
        /// <summary>
        /// Lists shares whose SHAREPATH matches the given path, with the same paging and stop rules
        /// as GetAllNfsShares. sharePath is placed into the filter as given, and each share keeps
        /// the reply's raw FSID as its volume id.
        /// </summary>
        public List<HwNFSShare> GetNfsShareListBySharePath(CGalvorioRESTClient _client, string _hostName, int _port, string sharePath, HwNFSExport hwNfsExport)
        {
            List<HwNFSShare> result = new List<HwNFSShare>();
            int currentStartIndex = 0;
            while (true)
            {
                string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/nfshare?filter=SHAREPATH::{3}&range=[{4}-{5}]", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], sharePath, currentStartIndex * HwConstants.PAGE_STEP, (currentStartIndex + 1) * HwConstants.PAGE_STEP);
                //get vstoreId of the user
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    url = string.Format("{0}&vstoreId={1}", url, vstoreId);
                }

                string resultstr = _client.SendRequest(url, null, "GET");
                JObject obj = JsonConvert.DeserializeObject<JObject>(resultstr);
                int errorCode = Convert.ToInt32(obj["error"]["code"].ToString());
                if (errorCode == 0 && obj["data"] != null)
                {
                    int resultCount = obj["data"].ToArray().Length;
                    _logger.Message(EStoragePluginLogLevels.Detailed, "Galvorio_log: Current query result size of NFS share list : " + resultCount);
                    if (resultCount > 0 && resultCount <= HwConstants.PAGE_STEP)
                    {
                        for (int i = 0; i < resultCount; i++)
                        {
                            var sharepath = obj["data"][i]["SHAREPATH"].ToString().Trim();
                            // NAME feeds both Name, with every "/" removed, and Path, which stays
                            // unchanged.
                            var name = obj["data"][i]["NAME"].ToString().Replace("/", "");
                            var id = obj["data"][i]["ID"].ToString();
                            var path =  obj["data"][i]["NAME"].ToString();
                            var fsid = obj["data"][i]["FSID"].ToString();
                            
                            HwNFSShare hwNfsShare = new HwNFSShare(name,id,path, hwNfsExport, fsid);
                            result.Add(hwNfsShare);
                        }
                        if (resultCount != HwConstants.PAGE_STEP)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else if (errorCode != 0)
                {
                    _logger.Error("Galvorio_log: Get nfs share list by share path failed with error code : " + obj["error"]["code"]?.ToString() + " error message : " + obj["error"]["description"]?.ToString());
                    break;
                }
                else
                {
                    break;
                }
                currentStartIndex++;
            }
            return result;
        }
        
        
        /// <summary>
        /// Reads one share by id and attaches the device's current NFS export addresses.
        /// GetNfsExport runs first, so an export error throws before the share is requested.
        /// Returns null when the reply has a zero code but no data, and throws CStorageException on
        /// any nonzero code.
        /// </summary>
        public HwNFSShare GetNfsShareByShareId(CGalvorioRESTClient _client, string _hostName, int _port, string nfsShareId)
        {
            HwNFSExport hwNfsExport = GetNfsExport(_client, _hostName, _port);
            HwNFSShare result = null;
            string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/nfshare/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], nfsShareId);
            //get vstoreId of the user
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                // This URL has no query string yet, so vstoreId is appended with "?" instead of
                // "&".
                url = string.Format("{0}?vstoreId={1}", url, vstoreId);
            }
            
            string resultstr = _client.SendRequest(url, null, "GET");
            // The raw reply is logged at Detailed level before parsing.
            _logger.Message(EStoragePluginLogLevels.Detailed, "Galvorio_log: result string : " + resultstr);

            JObject obj = JsonConvert.DeserializeObject<JObject>(resultstr);
            int errorCode = Convert.ToInt32(obj["error"]["code"].ToString());
            if (errorCode == 0 && obj["data"] != null)
            {
                        // Here data is a single object, not an array, so fields are read directly
                        // from it.
                        string sharepath = obj["data"]["SHAREPATH"].ToString().Trim();
                        result = new HwNFSShare();
                        result.Name = obj["data"]["NAME"].ToString().Replace("/", "");
                        result.Id = obj["data"]["ID"].ToString();
                        result.Path = obj["data"]["NAME"].ToString();
                        // The volume id gets the "nfs_" prefix, matching what GetNfsShareListByFs
                        // produces, so FSID 42 becomes "nfs_42".
                        result.VolumeId = "nfs_" + obj["data"]["FSID"].ToString();
                        result.Exports = hwNfsExport;
            }
            else if (errorCode != 0)
            {
                _logger.Error("Galvorio_log: Get nfs share by id failed with error code : " + obj["error"]["code"]?.ToString() + " error message : " + obj["error"]["description"]?.ToString());
                throw new CStorageException("Get nfs share by id failed with error code : " + obj["error"]["code"]?.ToString() + " error message : " + obj["error"]["description"]?.ToString());

            }
            return result;
        }
        /// <summary>
        /// Builds the export from the device's logical interfaces, collecting the IPv4 address of
        /// each interface that passes the filter below. Only one request is made, so only the first
        /// page of interfaces is considered. Error codes throw, and a zero code with no data yields
        /// an export with an empty address array.
        /// </summary>
        public HwNFSExport GetNfsExport(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            HwNFSExport hwNfsExport = new HwNFSExport();
            List<string> iPAddresses = new List<string>();
            int currentStartIndex = 0;
            // The upper bound is PAGE_STEP itself; with currentStartIndex fixed at 0, this matches
            // the first-page range the paged methods use.
            string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lif?range=[{3}-{4}]", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], currentStartIndex * HwConstants.PAGE_STEP, HwConstants.PAGE_STEP);
            //get vstoreId of the user
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                url = string.Format("{0}&vstoreId={1}", url, vstoreId);
            }
            
            string resultstr = _client.SendRequest(url, null, "GET");
            JObject obj = JsonConvert.DeserializeObject<JObject>(resultstr);
            int errorCode = Convert.ToInt32(obj["error"]["code"].ToString());
            if (errorCode == 0 && obj["data"] != null)
            {
                int resultCount = obj["data"].ToArray().Length;
                _logger.Message(EStoragePluginLogLevels.Detailed, "Galvorio_log: Current query result size of logic IPs list : " + resultCount);

                for (int i = 0; i < resultCount; i++)
                {
                    // A missing or empty vstoreId field becomes "", so such interfaces pass the
                    // vstore test below.
                    string vsId = obj["data"][i]["vstoreId"] == null ? "" : obj["data"][i]["vstoreId"].ToString().Equals("") ? "" : obj["data"][i]["vstoreId"].ToString();
                    // An interface is kept only if all five tests hold: RUNNINGSTATUS is "10";
                    // OPERATIONALSTATUS reads "true" in any letter case after trimming;
                    // SUPPORTPROTOCOL is "1" or "3"; the vstore is none, "0" or the user's own;
                    // and IPV4ADDR is not blank. The address is then added as returned, without
                    // trimming.
                    if((obj["data"][i]["RUNNINGSTATUS"].ToString().Equals("10")) &&
                        (obj["data"][i]["OPERATIONALSTATUS"].ToString().ToLower().Trim().Equals("true")) &&
                        (obj["data"][i]["SUPPORTPROTOCOL"].ToString().Trim().Equals("1") || obj["data"][i]["SUPPORTPROTOCOL"].ToString().Trim().Equals("3")) &&
                        (vsId.Equals("") || vsId.Equals("0") || vsId.Equals(_client.tokenSnForDevices[_hostName]["vstoreId"])) &&
                        (!obj["data"][i]["IPV4ADDR"].ToString().Trim().Equals("")))
                    {
                        iPAddresses.Add(obj["data"][i]["IPV4ADDR"].ToString());
                    }
                }
                _logger.Message(EStoragePluginLogLevels.Detailed, "Galvorio_log: Afterfilter logic IPs list size : " + iPAddresses.Count().ToString());

            }
            else if (errorCode != 0)
            {
                _logger.Error("Galvorio_log: Get nfs export failed with error code : " + obj["error"]["code"]?.ToString() + " error message : " + obj["error"]["description"]?.ToString());
                throw new CStorageException("Get nfs export failed with error code : " + obj["error"]["code"]?.ToString() + " error message : " + obj["error"]["description"]?.ToString());
            }
            // Set on the success, no-data and zero-result paths alike, so a returned export always
            // has a non-null, possibly empty, address array.
            hwNfsExport.IpAddresses = iPAddresses.ToArray();
            return hwNfsExport;
        }
        /// <summary>
        /// Deletes one share by id with an HTTP DELETE. Success only logs; any nonzero code is
        /// logged and thrown with the reply's description.
        /// </summary>
        public void DeleteNfsShare(CGalvorioRESTClient _client, string _hostName, int _port, string shareId)
        {
            string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/NFSHARE/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], shareId);
            //get vstoreId of the user
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                url = string.Format("{0}?vstoreId={1}", url, vstoreId);
            }
            
            string resultstr = _client.SendRequest(url, null, "DELETE");
            JObject obj = JsonConvert.DeserializeObject<JObject>(resultstr);
            int errorCode = Convert.ToInt32(obj["error"]["code"].ToString());
            if (errorCode == 0)
            {
                _logger.Message(EStoragePluginLogLevels.Detailed, "Galvorio_log: Delete nfs share " + shareId + " successfully");
            }
            else
            {
                _logger.Error("Galvorio_log: Delete nfs share " + shareId + " failed with error : " + obj["error"]["description"].ToString());
                throw new CStorageException("Delete nfs share " + shareId + " failed with error : " + obj["error"]["description"].ToString());
            }
        }
        /// <summary>
        /// Galvorio_ used to manage auth client to the nfs following the share
        /// </summary>
        /// <param name="_client">REST client for Galvorio</param>
        /// <param name="_hostName">node name for Galvorio</param>
        /// <param name="_port">port for Galvorio</param>
        /// <param name="shareId">id of Galvorio_ nfs share</param>
        /// <param name="hostIP">ip address to set ACL</param>
        public void addAuthClientByShareId(CGalvorioRESTClient _client, string _hostName, int _port, string shareId, string hostIP,int accessVal)
        {
            // The body is assembled by concatenation: shareId and hostIP go in as JSON strings and
            // accessVal as a number, while SYNC is fixed at 0 and ALLSQUASH, ROOTSQUASH and SECURE
            // at 1. For shareId "7", hostIP "hostA" and accessVal 0, it carries
            // "PARENTID":"7","NAME":"hostA","ACCESSVAL":0.
            string postBodyStr = @"{""TYPE"":16409,""PARENTID"":""" + shareId + @""",""NAME"":""" + hostIP + @""",""ACCESSVAL"":" + accessVal + @",""SYNC"":0,""ALLSQUASH"":1,""ROOTSQUASH"":1,""SECURE"":1}";
            string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/NFS_SHARE_AUTH_CLIENT", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            //get vstoreId of the user
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                url = string.Format("{0}?vstoreId={1}", url, vstoreId);
            }
            
            // The client is created with a POST to the collection URL, with vstoreId added by "?"
            // as above.
            string resultstr = _client.SendRequest(url, postBodyStr, "POST");
            JObject obj = JsonConvert.DeserializeObject<JObject>(resultstr);
            int errorCode = Convert.ToInt32(obj["error"]["code"].ToString());
            if (errorCode == 0)
            {
                _logger.Message(EStoragePluginLogLevels.Detailed, "Galvorio_log: add auth client to nfs share " + shareId + " successfully");
            }
            else if(errorCode == 1077939727)
            {
                // This one nonzero code, which the log line reports as an already existing client,
                // is accepted without throwing, so adding the same address to a share twice does
                // not fail the call.
                _logger.Message(EStoragePluginLogLevels.Detailed, "Galvorio_log: The host name, IP address, or network group of the NFS share ( share ID: "+ shareId + " ) client already exists.");
            }
            else 
            {
                // Any other nonzero code is logged and thrown with the reply's description.
                _logger.Error("Galvorio_log: add auth client to nfs share " + shareId + " failed with error : " + obj["error"]["description"].ToString());
                throw new CStorageException("add auth client to nfs share " + shareId + " failed with error : " + obj["error"]["description"].ToString());
            }
        }
        
        /// <summary>
        /// Galvorio_ used to get current auth client list of one nfs share
        /// </summary>
        /// <param name="_client">REST client for Galvorio</param>
        /// <param name="_hostName">node name for Galvorio</param>
        /// <param name="_port">port for Galvorio</param>
        /// <param name="shareId">id of Galvorio_ nfs share</param>
        public List<HwAuthClient> getAuthClientByShareId(CGalvorioRESTClient _client, string _hostName, int _port, string shareId)
        {
            List<HwAuthClient> result = new List<HwAuthClient>();
            int currentStartIndex = 0;
            while (true)
            {
                // Auth clients are found by PARENTID, the share id, and paged like the share
                // lists. Full pages continue; a short, empty or oversized page ends the walk; and
                // an error code is only logged, returning what was already collected.
                string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/nfs_share_auth_client?filter=PARENTID::{3}&range=[{4}-{5}]"
                    , _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"],shareId, currentStartIndex * HwConstants.PAGE_STEP, (currentStartIndex + 1) * HwConstants.PAGE_STEP);
                //get vstoreId of the user
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    url = string.Format("{0}&vstoreId={1}", url, vstoreId);
                }
                
                string resultstr = _client.SendRequest(url, null, "GET");
                JObject obj = JsonConvert.DeserializeObject<JObject>(resultstr);
                int errorCode = Convert.ToInt32(obj["error"]["code"].ToString());
                if (errorCode == 0 && obj["data"] != null)
                {
                    int resultCount = obj["data"].ToArray().Length;
                    _logger.Message(EStoragePluginLogLevels.Detailed, "Galvorio_log: Current query result size of NFS share auth client list : " + resultCount);
                    if (resultCount > 0 && resultCount <= HwConstants.PAGE_STEP)
                    {
                        for (int i = 0; i < resultCount; i++)
                        {
                            // Each entry keeps ID, NAME and PARENTID. NAME holds the value sent as
                            // NAME when the client was added, which is what
                            // deleteAuthClientByShareId matches against.
                            HwAuthClient client = new HwAuthClient(obj["data"][i]["ID"].ToString(), obj["data"][i]["NAME"].ToString(), obj["data"][i]["PARENTID"].ToString());
                            result.Add(client);
                        }
                        if (resultCount != HwConstants.PAGE_STEP)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else if (errorCode != 0)
                {
                    _logger.Error("Galvorio_log: Get nfs share auth client list by fs failed with error code : " + obj["error"]["code"]?.ToString() + " error message : " + obj["error"]["description"]?.ToString());
                    break;
                }
                else
                {
                    break;
                }
                currentStartIndex++;
            }
            return result;
        }
        /// <summary>
        /// Removes one address from a share's access list by first reading the whole list to map
        /// the address to a client ID, then deleting that ID. The match trims both sides and is
        /// case-sensitive.
        /// </summary>
        public void deleteAuthClientByShareId(CGalvorioRESTClient _client, string _hostName, int _port, string shareId, string hostIp)
        {
            List<HwAuthClient> authClients = getAuthClientByShareId(_client,_hostName,_port,shareId);
            string clientId="";
            // If several clients share the name, the last one found wins. If none match, there is
            // nothing to delete.
            foreach (HwAuthClient authClient in authClients)
            {
                if (hostIp.Trim().Equals(authClient.name.Trim()))
                {
                    clientId = authClient.ID;
                }
            }
            if ("".Equals(clientId))
            {
                _logger.Message(EStoragePluginLogLevels.Detailed, "Galvorio_log: " + hostIp + " is not an auth client of nfs share " + shareId);
                return;
            }
            // The delete URL takes the client ID found above, not the share id, and adds vstoreId
            // with "?".
            string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/nfs_share_auth_client/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], clientId);
            //get vstoreId of the user
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                url = string.Format("{0}?vstoreId={1}", url, vstoreId);
            }
            
            string resultstr = _client.SendRequest(url, null, "DELETE");
            JObject obj = JsonConvert.DeserializeObject<JObject>(resultstr);
            int errorCode = Convert.ToInt32(obj["error"]["code"].ToString());
            if (errorCode == 0)
            {
                _logger.Message(EStoragePluginLogLevels.Detailed, "Galvorio_log: Delete auth client " + hostIp + " from nfs share " + shareId + " successfully");
            }
            else
            {
                // A failed delete throws, which stops callers such as deleteAuthClientBySnapId
                // partway through their loops.
                _logger.Error("Galvorio_log: delete auth client " + hostIp + " from nfs share " + shareId + " failed with error : " + obj["error"]["description"].ToString());
                throw new CStorageException("delete auth client " + hostIp + " from nfs share " + shareId + " failed with error : " + obj["error"]["description"].ToString());
            }
        }
        
        /// <summary>
        /// Galvorio_ used to manage auth client to the nfs following the snap
        /// </summary>
        /// <param name="_client">REST client for Galvorio</param>
        /// <param name="_hostName">node name for Galvorio</param>
        /// <param name="_port">port for Galvorio</param>
        /// <param name="snapId">id of Galvorio_ snapshot</param>
        /// <param name="nfsHost">definition of Galvorio_ nfs host</param>
        public void addAuthClientBySnapId(CGalvorioRESTClient _client, string _hostName, int _port, string snapId, INFSHost nfsHost)
        {
            // Every address is added with ACCESSVAL 0 on every share of the snapshot's file
            // system; an add the array refuses throws and stops the loop.
            List<HwNFSShare> shareList = getAllSharesBySnapId(_client, _hostName, _port, snapId);
            // With no shares, or a host with no addresses, nothing is sent.
            if (shareList.Count > 0) 
            {
                foreach (HwNFSShare share in shareList)
                {
                    if (nfsHost.IpAddresses.Length > 0)
                    {
                        foreach (string ip in nfsHost.IpAddresses)
                        {
                            addAuthClientByShareId(_client, _hostName, _port, share.Id, ip,0);
                        }
                        // Logged once per share after all its addresses went through, including
                        // ones the array reported as already present.
                        _logger.Message(EStoragePluginLogLevels.Detailed, "Galvorio_log: add auth client to nfs share " + share.Id + " successfully");
                    } 
                }
            }
        }
        /// <summary>
        /// Galvorio_ used to manage auth client to the nfs following the snap
        /// </summary>
        /// <param name="_client">REST client for Galvorio</param>
        /// <param name="_hostName">node name for Galvorio</param>
        /// <param name="_port">port for Galvorio</param>
        /// <param name="snapId">id of Galvorio_ snapshot</param>
        /// <param name="nfsHost">definition of Galvorio_ nfs host</param>
        public void deleteAuthClientBySnapId(CGalvorioRESTClient _client, string _hostName, int _port, string snapId, INFSHost nfsHost)
        {
            // Mirrors addAuthClientBySnapId: each address is removed from each share of the
            // snapshot's file system. An address that is not a client of a share is only logged,
            // while a failed delete throws and leaves later shares untouched.
            List<HwNFSShare> shareList = getAllSharesBySnapId(_client, _hostName, _port, snapId);
            if (shareList.Count > 0)
            {
                foreach (HwNFSShare share in shareList)
                {
                    if (nfsHost.IpAddresses.Length > 0)
                    {
                        foreach (string ip in nfsHost.IpAddresses)
                        {
                            deleteAuthClientByShareId(_client, _hostName, _port, share.Id, ip);
                        }
                        // Logged per share even when some addresses were not clients, so nothing
                        // was deleted for them.
                        _logger.Message(EStoragePluginLogLevels.Detailed, "Galvorio_log: remove auth client to nfs share " + share.Id + " successfully");
                    }
                }
            }
        }
        
        /// <summary>
        /// get all nfs share list for Galvorio_ snapshot
        /// </summary>
        /// <param name="_client">REST client for Galvorio</param>
        /// <param name="_hostName">node name for Galvorio</param>
        /// <param name="_port">port for Galvorio</param>
        /// <param name="snapId">id of Galvorio_ snapshot</param>
        public List<HwNFSShare> getAllSharesBySnapId(CGalvorioRESTClient _client, string _hostName, int _port, string snapId)
        {
            // The snapshot lookup goes through the shared NfsFsService singleton, obtained with
            // this instance's logger; the snapshot's VolumeId names the file system whose shares
            // are listed.
            HwNfsSnapshot snapshot = Factory.SingletonContainer.Instance().getSingleton<NfsFsService>(_logger).GetNfsSnapshotBySnapId(_client, _hostName, _port, snapId);
            // The export is null here, so the returned shares carry no addresses. The volume id
            // works with or without its "nfs_" prefix, since GetNfsShareListByFs handles both
            // forms.
            return GetNfsShareListByFs(_client, _hostName, _port, snapshot.VolumeId, null);
        }
    }
}
