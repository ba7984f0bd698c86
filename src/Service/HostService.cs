/*
 * Wraps the storage array's deviceManager REST API for hosts, host groups and their links. Each
 * call builds an HTTPS URL from the device entry the client keeps per array address, sends it, and
 * reads the JSON reply's error.code and error.description before mapping the data payload into the
 * plugin's model types. List queries walk the results page by page. Most calls add a vstoreId
 * parameter when the client's entry holds a vstore other than empty or "0". Cleanup runs in a
 * fixed order: deleteHost detaches iSCSI initiators before deleting the host, and deleteHostGroup
 * unlinks its hosts before deleting the group. Related work goes to the ISCSIService, LunService,
 * SystemService and FibreChannelService singletons, which receive this service's logger.
 */
namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Factory;
    using Internal;
    using Model;
    using Model.Enum;
    using Utils;
    using Interaction;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Holds no state beyond the logger. The client, array address and port are passed into each
    /// call, so one instance can serve several arrays as long as the client has a tokenSnForDevices
    /// entry for each address.
    /// </summary>
    public class HostService
    {

        /// <summary>
        /// Host service
        /// </summary>
        public HostService()
        { }


        /// <summary>
        /// Host service
        /// </summary>
        /// <param name="logger">Storage Plugin Loger</param>
        public HostService(IStoragePluginLogger logger)
        {
            // The same logger is also handed to each getSingleton call below.
            this._logger = logger;
        }

        /// <summary>
        /// Stays null when the parameterless constructor is used. Most methods here call the logger
        /// directly on some path, which throws NullReferenceException when it is null.
        /// </summary>
        private IStoragePluginLogger _logger { get; set; }

        /// <summary>
        /// Get host link targets of a host
        /// </summary>
        /// <param name="_client">The REST client.</param>
        /// <param name="_hostName">Host name.</param>
        /// <param name="_port">Host port.</param>
        /// <param name="hostId">Host id.</param>
        /// <returns>Target name list</returns>
        public List<string> GetTargetsByHost(CGalvorioRESTClient _client, string _hostName, int _port, string hostId)
        {
            // Returns the TARGET_PORT_WWN of each host link found for the host. An error code from
            // the array gives an empty list rather than an exception.
            List<string> hostLinkTargetNameList = new List<string>();
            // This query is not paged and carries no vstoreId, so only what the single reply holds
            // is returned.
            string sRequest = string.Format(@"https://{0}:{1}/deviceManager/rest/{2}/host_link?INITIATOR_TYPE=222&PARENTID={3}", new object[]
            {
              _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], hostId
            });
            string mes = _client.SendRequest(sRequest, null, "GET");
            JObject jo = JsonConvert.DeserializeObject<JObject>(mes);
            // The reply must contain an error object with a numeric code. A reply without one
            // throws here before any branch runs, because the code is parsed with Convert.ToInt32.
            int errorCode = Convert.ToInt32(jo["error"]["code"].ToString());
            // Code 0 with no data falls to the else branch, which logs nothing and returns the
            // empty list.
            if (errorCode == 0 && jo["data"] != null)
            {
                int arrLength = jo["data"].ToArray().Length;
                this._logger.Message(EStoragePluginLogLevels.slInfo, "Galvorio_log: Current query result size of iSCSI host link list : " + arrLength.ToString() + " host id is : " + hostId);
                for (int i = 0; i < arrLength; ++i)
                {
                    string hostLinkName = jo["data"][i]["TARGET_PORT_WWN"].ToString();
                    // Links whose WWN is an empty string are skipped, so the list can be shorter
                    // than the count logged above.
                    if (hostLinkName != null && !"".Equals(hostLinkName))
                        hostLinkTargetNameList.Add(hostLinkName);
                }
            }
            else
            {
                if (errorCode != 0)
                {
                    // Failures are only logged, so the caller can't tell an error from a host with
                    // no links.
                    this._logger.Error("Galvorio_log: Get host link Target info failed with error code : " + jo["error"]["code"] + " error message : " + jo["error"]["description"]);
                }
            }
            return hostLinkTargetNameList;
        }


        /// <summary>
        /// Returns a list that always holds exactly one entry: the IP addresses of all iSCSI
        /// exports together with the ids of all LUNs on the array. There is no per-target matching
        /// between the two.
        /// </summary>
        public List<HwISCSITargetLUNsInfo> getAllIScsiPathAndLunsInfo(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            List<HwISCSITargetLUNsInfo> result = new List<HwISCSITargetLUNsInfo>();
            List<HwIScsiExport> hwIScsiExports = SingletonContainer.Instance().getSingleton<ISCSIService>(this._logger).getAllIscisExports(_client, _hostName, _port);
            List<HwLun> hwlunInfoList = SingletonContainer.Instance().getSingleton<LunService>(this._logger).getAllLuns(_client, _hostName, _port);
            // Each array keeps the order the helper services returned. An empty export or LUN list
            // gives an empty array inside the single entry, not a missing entry.
            result.Add(new HwISCSITargetLUNsInfo(
                hwIScsiExports.Select(l => l.IPAddress).ToArray(),
                hwlunInfoList.Select(l => l.Id).ToArray()
                ));
            return result;
        }

        /// <summary>
        /// Get All Host
        /// </summary>
        /// <param name="_client">The REST client.</param>
        /// <param name="_hostName">Host name.</param>
        /// <param name="_port">Host port.</param>        
        /// <returns>HwHost List</returns>
        public List<HwHost> getAllHosts(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            // Collects every host by fetching pages until a reply is short, empty, oversized or
            // failed.
            List<HwHost> result = new List<HwHost>();
            // The loop has no bound and stops only through the breaks below. If PAGE_STEP were
            // 100, for example, page 0 would ask for range [0-100], page 1 for [100-200], and so
            // on.
            for (int currentPage = 0; ; currentPage++)
            {
                string sRequest = string.Format(@"https://{0}:{1}/deviceManager/rest/{2}/host?range=[{3}-{4}]", new object[]
                {
                  _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], currentPage * HwConstants.PAGE_STEP, (currentPage + 1) * HwConstants.PAGE_STEP
                });
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                // vstoreId is appended only for a real vstore, since both empty and "0" leave the
                // parameter off. The separator is & because the URL already has a query string.
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    sRequest = string.Format("{0}&vstoreId={1}", sRequest, vstoreId);
                }
                string mes = _client.SendRequest(sRequest, null, "GET");
                JObject jo = JsonConvert.DeserializeObject<JObject>(mes);
                int errorCode = Convert.ToInt32(jo["error"]["code"].ToString());
                if (errorCode == 0 && jo["data"] != null)
                {
                    int arrLength = jo["data"].ToArray().Length;
                    this._logger.Message(EStoragePluginLogLevels.slInfo, "Galvorio_log: Current query result size of host list : " + arrLength.ToString());
                    // A page larger than PAGE_STEP falls to the else branch and ends the walk
                    // without adding any of its items. An empty page ends it as well.
                    if (arrLength > 0 && arrLength <= HwConstants.PAGE_STEP)
                    {
                        for (int i = 0; i < arrLength; ++i)
                        {
                            HwHost h = new HwHost(jo["data"][i]["NAME"].ToString(), 
                                jo["data"][i]["ID"].ToString());
                            result.Add(h);
                        }
                        // A full page means more may follow, so the next range is requested; a
                        // short page is the last one. When the total is an exact multiple of
                        // PAGE_STEP, one extra request returns an empty page and stops the loop.
                        if (arrLength == HwConstants.PAGE_STEP)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else {
                    // Errors are logged at info level, not as errors, and end paging. Hosts
                    // already gathered from earlier pages are still returned.
                    if (errorCode != 0)
                    {
                        this._logger.Message(EStoragePluginLogLevels.slInfo, "Galvorio_log: Get all hosts failed with error code : " + jo["error"]["code"] + " error message : " + jo["error"]["description"]);                        
                        break;
                    }
                    break;
                }
            }
            return result;

        }
                
        /// <summary>
        /// Builds a display name from the array's system NAME, followed by a dot and the vstore
        /// name when the client's entry has a vstoreId. Unlike the other queries here, an error
        /// code throws CStorageException instead of returning an empty value.
        /// </summary>
        public string GetStorageName(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            StringBuilder storageName = new StringBuilder();
            string sRequest = string.Format(@"https://{0}:{1}/deviceManager/rest/{2}/system/", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string mes = _client.SendRequest(sRequest, null, "GET");
            JObject jo = JsonConvert.DeserializeObject<JObject>(mes);
            int errorCode = Convert.ToInt32(jo["error"]["code"].ToString());
            if (errorCode == 0 && jo["data"] != null)
            {
                storageName.Append(jo["data"]["NAME"].ToString());
                // Only an empty vstoreId suppresses the suffix; "0" is not excluded here, so it
                // still triggers the GetVstoreName call. For example, system name ARRAY1 and
                // vstore name VS1 give ARRAY1.VS1.
                if (!_client.tokenSnForDevices[_hostName]["vstoreId"].Equals(""))
                {
                    storageName.Append(".");
                    storageName.Append(SingletonContainer.Instance().getSingleton<SystemService>(this._logger).GetVstoreName(_client, _hostName, _port, _client.tokenSnForDevices[_hostName]["vstoreId"]));
                }
                this._logger.Message(EStoragePluginLogLevels.slInfo, "Galvorio_log: Get storage name is : " + storageName);
            }
            else
            {
                // Code 0 with no data returns an empty string without logging or throwing.
                if (errorCode != 0)
                {
                    this._logger.Error("Galvorio_log: Get storage name failed with error code : " + jo["error"]["code"] + " error message : " + jo["error"]["description"]);
                    // The exception message carries only the array's error description; the code
                    // goes to the log.
                    throw new CStorageException(jo["error"]["description"].ToString());
                }
            }
            return storageName.ToString();
        }


        /// <summary>
        /// Associate query host group
        /// </summary>
        /// <param name="_client">The REST client.</param>
        /// <param name="_hostName">Host name.</param>
        /// <param name="_port">Host port.</param>
        /// <param name="associateType">Associated object type.</param>
        /// <param name="associateId">Associated object id.</param>
        /// <returns>Host group list</returns>
        public List<HwHostGroup> associateQueryHostGroup(CGalvorioRESTClient _client, string _hostName, int _port, string associateType, string associateId)
        {
            // Lists the host groups linked to one object, given as the array's ASSOCIATEOBJTYPE
            // and ASSOCIATEOBJID. It uses the same paging and stop rules as getAllHosts.
            List<HwHostGroup> result = new List<HwHostGroup>();
            for (int curentPage = 0; ; curentPage++)
            {
                // Every page repeats the association filter; only the range moves between
                // requests.
                string sRequest = string.Format(@"https://{0}:{1}/deviceManager/rest/{2}/hostgroup/associate?range=[{3}-{4}]&ASSOCIATEOBJTYPE={5}&ASSOCIATEOBJID={6}", new object[]
                {
                  _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"],curentPage * HwConstants.PAGE_STEP, (curentPage + 1) * HwConstants.PAGE_STEP, associateType, associateId
                });
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    sRequest = string.Format("{0}&vstoreId={1}", sRequest, vstoreId);
                }
                string mes = _client.SendRequest(sRequest, null, "GET");
                JObject jo = JsonConvert.DeserializeObject<JObject>(mes);
                int errorCode = Convert.ToInt32(jo["error"]["code"].ToString());
                if (errorCode == 0 && jo["data"] != null)//success
                {
                    int arrLength = jo["data"].ToArray().Length;
                    this._logger.Message(EStoragePluginLogLevels.slInfo, "Galvorio_log: Current query result size of host group list : " + arrLength.ToString());
                    if (arrLength > 0 && arrLength <= HwConstants.PAGE_STEP)
                    {
                        for (int i = 0; i < arrLength; ++i)
                        {
                            HwHostGroup h = new HwHostGroup(jo["data"][i]["NAME"].ToString(), jo["data"][i]["ID"].ToString());
                            result.Add(h);
                        }
                        if (arrLength == HwConstants.PAGE_STEP)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else {
                    if (errorCode != 0)//error
                    {
                        // As in getAllHosts, a failure is logged at info level and returns
                        // whatever pages were already read.
                        this._logger.Message(EStoragePluginLogLevels.slInfo, "Galvorio_log: Associate query host group failed with error code : " + jo["error"]["code"] + " error message : " + jo["error"]["description"]);
                        break;
                    }
                    break;
                }
            }
            return result;
        }



        /// <summary>
        /// Associate query host
        /// </summary>
        /// <param name="_client">The REST client.</param>
        /// <param name="_hostName">Host name.</param>
        /// <param name="_port">Host port.</param>
        /// <param name="associateType">Associated object type.</param>
        /// <param name="associateId">Associated object id.</param>
        /// <returns>Host list</returns>
        public List<HwHost> associateQueryHost(CGalvorioRESTClient _client, string _hostName, int _port, string associateType, string associateId)
        {
            // Same page walk as associateQueryHostGroup, but for hosts linked to the given object.
            // deleteHostGroup uses it to find a group's members.
            List<HwHost> result = new List<HwHost>();
            for (int curentPage = 0; ; curentPage++)
            {
                // Every "lun_snap_" substring is removed from associateId before it goes into the
                // URL, so "lun_snap_12" is sent as "12". Ids without that text pass through
                // unchanged. associateId must not be null, since Replace is called on it.
                string sRequest = string.Format(@"https://{0}:{1}/deviceManager/rest/{2}/host/associate?range=[{3}-{4}]&ASSOCIATEOBJTYPE={5}&ASSOCIATEOBJID={6}", new object[]
                {
                  _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], curentPage * HwConstants.PAGE_STEP, (curentPage + 1) * HwConstants.PAGE_STEP, associateType, associateId.Replace("lun_snap_", "")
                });
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    sRequest = string.Format("{0}&vstoreId={1}", sRequest, vstoreId);
                }
                string mes = _client.SendRequest(sRequest, null, "GET");
                JObject jo = JsonConvert.DeserializeObject<JObject>(mes);
                int errorCode = Convert.ToInt32(jo["error"]["code"].ToString());
                if (errorCode == 0 && jo["data"] != null)//success
                {
                    int arrLength = jo["data"].ToArray().Length;
                    this._logger.Message(EStoragePluginLogLevels.slInfo, "Galvorio_log: Current query result size of host list : " + arrLength.ToString());
                    if (arrLength > 0 && arrLength <= HwConstants.PAGE_STEP)
                    {
                        for (int i = 0; i < arrLength; ++i)
                        {
                            HwHost h = new HwHost(jo["data"][i]["NAME"].ToString(), jo["data"][i]["ID"].ToString());
                            result.Add(h);
                        }
                        if (arrLength == HwConstants.PAGE_STEP)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }

                    }
                    else
                    {
                        break;
                    }
                }
                else {
                    if (errorCode != 0)//error
                    {
                        // Unlike the two list methods above, failure here is logged at error
                        // level. The loop still ends and returns the hosts found so far.
                        this._logger.Error("Galvorio_log: Associate query hosts failed with error code : " + jo["error"]["code"] + " error message : " + jo["error"]["description"]);
                    }
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Get host id by host name
        /// </summary>
        /// <param name="_client">The REST client.</param>
        /// <param name="_hostName">Host name.</param>
        /// <param name="_port">Host port.</param>
        /// <param name="hostName">hostName</param>
        /// <returns>Host id</returns>
        public string getHostIdByHostName(CGalvorioRESTClient _client, string _hostName, int _port, string hostName)
        {
            // Returns "" when no host matches or the query fails, so callers have to test for the
            // empty string rather than null.
            string hostId = "";
            // Filtering by NAME on the array side means one request is made instead of a paged
            // walk.
            string sRequest = string.Format(@"https://{0}:{1}/deviceManager/rest/{2}/host?filter=NAME::{3}", new object[]
            {
              _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], hostName
            });
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                sRequest = string.Format("{0}&vstoreId={1}", sRequest, vstoreId);
            }
            string mes = _client.SendRequest(sRequest, null, "GET");
            JObject jo = JsonConvert.DeserializeObject<JObject>(mes);
            int errorCode = Convert.ToInt32(jo["error"]["code"].ToString());
            // HasValues guards the [0] index below, so an empty data array with code 0 returns ""
            // instead of throwing.
            if (errorCode == 0 && jo["data"] != null && jo["data"].HasValues)
            {
                // The first match is taken.
                hostId = jo["data"][0]["ID"].ToString();
            }
            else
            {
                if (errorCode != 0)
                {
                    this._logger.Error("Galvorio_log: Get host id by host name failed with error code : " + jo["error"]["code"] + " error message : " + jo["error"]["description"]);
                }
            }
            return hostId;
        }

        /// <summary>
        /// Get host id by host  IQN
        /// </summary>
        /// <param name="_client">The REST client.</param>
        /// <param name="_hostName">Host name.</param>
        /// <param name="_port">Host port.</param>
        /// <param name="iqn">(sample :iqn.first test iqn）</param>
        /// <returns>Host id</returns>
        public string getHostIdByIScsiIQN(CGalvorioRESTClient _client, string _hostName, int _port, string iqn)
        {
            // Looks the IQN up among the initiators returned by ISCSIService. Null is passed as
            // the host-id argument, where deleteHost passes a host id. Returns "" when no
            // initiator matches.
            string hostId = "";
            List<HwISCSIInitiator> hwIScsiInitiators = SingletonContainer.Instance().getSingleton<ISCSIService>(this._logger).GetAllISCSIInitiator(_client, _hostName, _port, null);
            foreach (HwISCSIInitiator iscsiInit in hwIScsiInitiators)
            {
                // Both sides are trimmed and compared with the default case-sensitive ordinal
                // rule, so IQNs that differ only in case do not match. A null iqn or initiator ID
                // throws NullReferenceException. The first match ends the search.
                if (iscsiInit.ID.Trim().Equals(iqn.Trim()))
                {
                    hostId = iscsiInit.ParentHostID;
                    break;
                }
            }
            return hostId;
        }


        /// <summary>
        /// Get host id by fcinit
        /// </summary>
        /// <param name="_client">The REST client.</param>
        /// <param name="_hostName">Host name.</param>
        /// <param name="_port">Host port.</param>
        /// <param name="fcAdapters">Fibre channel adapters.</param>
        /// <returns>Host id and the matching adapter</returns>
        public Tuple<string, IFibreChannelAdapter> getHostIdByFcWWPN(CGalvorioRESTClient _client, string _hostName, int _port, IFibreChannelAdapter[] fcAdapters)
        {
            // Stays null when no adapter matches, so the caller gets null rather than an empty
            // tuple.
            Tuple<string, IFibreChannelAdapter> result = null;
            List<HwFcInitiator> hwFcInitiators = SingletonContainer.Instance().getSingleton<FibreChannelService>(this._logger).GetAllFcInitiator(_client, _hostName, _port, null);
            // The break below only leaves the inner loop, so every adapter is checked. A later
            // matching adapter replaces an earlier result, so the tuple holds the last adapter in
            // fcAdapters that matched.
            foreach(IFibreChannelAdapter adapter in fcAdapters)
            {
                foreach (HwFcInitiator initiator in hwFcInitiators)
                {
                    // A WWPN match counts only when the initiator is both Normal in health and
                    // Online; a known but offline initiator is ignored. Both values are trimmed
                    // and compared ignoring case under the current culture, so "10:00:AB" matches
                    // " 10:00:ab ".
                    if (adapter.PortWWN.Trim().Equals(initiator.ID.Trim(), StringComparison.CurrentCultureIgnoreCase) && (initiator.HealthStatus.Equals(HwHealthStatus.Normal) && initiator.RunningStatus.Equals(HwRunningStatus.Online)))
                    {
                        result = new Tuple<string, IFibreChannelAdapter>(initiator.ParentHostID, adapter);
                        break;
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Create iSCSI host by IQN
        /// </summary>
        /// <param name="_client">The REST client.</param>
        /// <param name="_hostName">Host name.</param>
        /// <param name="_port">Host port.</param>
        /// <param name="iScsiHost">The iSCSI host.</param>
        public void createIScsiHostByIqn(CGalvorioRESTClient _client, string _hostName, int _port, HwISCSIHost iScsiHost)
        {
            // The prefix is 13 characters and the "N" GUID adds 32, giving 45. Cutting to 31 keeps
            // the prefix plus 18 hex digits. That fits an assumed 31-character name limit and
            // still keeps names almost certainly unique.
            string hostName = string.Format("{0}{1}", "HwCylenoHost_", Guid.NewGuid().ToString("N").Trim()).Substring(0,31).Trim();
            // The JSON body is built by hand. NAME is the generated name, and OPERATIONSYSTEM is
            // the numeric value of iScsiHost.OS written without quotes.
            StringBuilder parme = new StringBuilder("{\"NAME\":\"");
            parme.Append(hostName);
            parme.Append("\", \"OPERATIONSYSTEM\":"+((int)iScsiHost.OS)+"}");
            // No query string exists yet, so vstoreId is added with ? here rather than &.
            string sRequest = string.Format(@"https://{0}:{1}/deviceManager/rest/{2}/host", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                sRequest = string.Format("{0}?vstoreId={1}", sRequest, vstoreId);
            }
            string mes = _client.SendRequest(sRequest, parme.ToString(), "POST");
            JObject jo = JsonConvert.DeserializeObject<JObject>(mes);
            int errorCode = Convert.ToInt32(jo["error"]["code"].ToString());
            // The initiator is linked to the new host, using the id from this reply, before
            // iScsiHost is updated. If linking fails, the exception leaves iScsiHost's ID and Name
            // unchanged, and this method does not delete the host just created.
            if (errorCode == 0)
            {
                // add ISCSI to host
                bool success = SingletonContainer.Instance().getSingleton<ISCSIService>(this._logger).addIScsiInit2Host(_client, _hostName, _port, iScsiHost.IQN, jo["data"]["ID"].ToString());
                if (!success)
                {
                    throw new CStorageException("Add iscsi initiator to the host failed");
                }
                // ID and Name are copied from the reply, so iScsiHost holds what the array stored.
                iScsiHost.ID = jo["data"]["ID"].ToString();
                iScsiHost.Name = jo["data"]["NAME"].ToString();
                // Get Eth Ports
                List<HwEthPort> ethPorts = SingletonContainer.Instance().getSingleton<ISCSIService>(this._logger).GetEthPorts(_client, _hostName, _port);
                List<string> ips = new List<string>();
                foreach (HwEthPort p in ethPorts)
                {
                    // Only ports that are Normal, LinkUp and marked as host service ports supply
                    // addresses. If none match, IpAddresses becomes an empty array.
                    if (p.HealthStatus.Equals(HwHealthStatus.Normal) && p.RunningStatus.Equals(HwRunningStatus.LinkUp) && p.PortSelectType.Equals(HwPortSelectType.HostServicePort))
                    {
                        ips.Add(p.IPV4ADDR);
                    }
                }
                iScsiHost.IpAddresses = ips.ToArray();
            }
            else
            {
                // On an error code nothing is thrown and iScsiHost is left as it was, so the
                // failure shows only in the log and in the unchanged ID.
                this._logger.Error("Galvorio_log: Create iScsi host failed with error code : " + jo["error"]["code"] + " error message : " + jo["error"]["description"]);
            }
        }

        /// <summary>
        /// Delete Host
        /// </summary>
        /// <param name="_client">The REST client.</param>
        /// <param name="_hostName">Host name.</param>
        /// <param name="_port">Host port.</param>
        /// <param name="hostId">Host id.</param>        
        /// <returns>Whether it is successful or not</returns>
        public bool deleteHost(CGalvorioRESTClient _client, string _hostName, int _port, string hostId)
        {
            // Starts true and turns false only if the final DELETE fails; the initiator removals
            // below do not affect it.
            bool result = true;
            // First remove the ISCSI initiators added to the Host from it
            List<HwISCSIInitiator> hwISCSIInitiators = SingletonContainer.Instance().getSingleton<ISCSIService>(this._logger).GetAllISCSIInitiator(_client, _hostName, _port, hostId);
            // The return value of deleteIScsiFromHost is ignored, so a failed detach still lets
            // the host DELETE go ahead.
            foreach (HwISCSIInitiator init in hwISCSIInitiators)
            {
                SingletonContainer.Instance().getSingleton<ISCSIService>(this._logger).deleteIScsiFromHost(_client, _hostName, _port, init.ID);
            }
            // delete the host
            string sRequest = string.Format(@"https://{0}:{1}/deviceManager/rest/{2}/host/{3}", new object[]
            {
              _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], hostId
            });
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                // The separator is ? here because the path has no query string yet.
                sRequest = string.Format("{0}?vstoreId={1}", sRequest, vstoreId);
            }
            string mes = _client.SendRequest(sRequest, null, "DELETE");
            JObject jo = JsonConvert.DeserializeObject<JObject>(mes);
            int errorCode = Convert.ToInt32(jo["error"]["code"].ToString());
            if (errorCode == 0)
            {
                this._logger.Message(EStoragePluginLogLevels.slInfo, "Galvorio_log: The host is removed.");
            }
            else {
                result = false;
                this._logger.Error("Galvorio_log: Remove the host with error code : " + jo["error"]["code"] + " error message : " + jo["error"]["description"]);
            }
            return result;
        }

        /// <summary>
        /// Get host group
        /// </summary>
        /// <param name="_client">The REST client.</param>
        /// <param name="_hostName">Host name.</param>
        /// <param name="_port">Host port.</param>
        /// <returns>Host group list</returns>
        public List<HwHostGroup> getAllHostGroups(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            // Same page walk as getAllHosts, but over all host groups on the array, with errors
            // logged at error level.
            List<HwHostGroup> result = new List<HwHostGroup>();
            for (int curentPage = 0; ; curentPage++)
            {
                string sRequest = string.Format(@"https://{0}:{1}/deviceManager/rest/{2}/hostgroup?range=[{3}-{4}]", new object[]
                {
                  _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"],curentPage * HwConstants.PAGE_STEP, (curentPage + 1) * HwConstants.PAGE_STEP
                });
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    sRequest = string.Format("{0}&vstoreId={1}", sRequest, vstoreId);
                }
                string mes = _client.SendRequest(sRequest, null, "GET");
                JObject jo = JsonConvert.DeserializeObject<JObject>(mes);
                int errorCode = Convert.ToInt32(jo["error"]["code"].ToString());
                if (errorCode == 0 && jo["data"] != null)//success
                {
                    int arrLength = jo["data"].ToArray().Length;
                    this._logger.Message(EStoragePluginLogLevels.slInfo, "Galvorio_log: Current query result size of host group list : " + arrLength.ToString());
                    if (arrLength > 0 && arrLength <= HwConstants.PAGE_STEP)
                    {
                        for (int i = 0; i < arrLength; ++i)
                        {
                            HwHostGroup h = new HwHostGroup(jo["data"][i]["NAME"].ToString(), jo["data"][i]["ID"].ToString());
                            result.Add(h);
                        }
                        if (arrLength == HwConstants.PAGE_STEP)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else {
                    if (errorCode != 0)//error
                    {
                        this._logger.Error("Galvorio_log: Get all host groups failed with error code : " + jo["error"]["code"] + " error message : " + jo["error"]["description"]);
                    }
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Create host group
        /// </summary>
        /// <param name="_client">The REST client.</param>
        /// <param name="_hostName">Host name.</param>
        /// <param name="_port">Host port.</param>
        /// <returns>Host group</returns>
        public HwHostGroup createHostGroup(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            // Null is returned when the array reports an error, so callers must check for null
            // before using the result.
            HwHostGroup hostGroup = null;
            // Same naming rule as the host: an 18-character prefix plus 13 hex digits of the GUID,
            // trimmed to 31 characters.
            string name = string.Format("{0}{1}", "HwCylenoHostGroup_", Guid.NewGuid().ToString("N").Trim()).Substring(0, 31).Trim();
            StringBuilder parme = new StringBuilder("{\"NAME\":\"");
            parme.Append(name);
            // DESCRIPTION is sent as an empty string.
            parme.Append("\",\"DESCRIPTION\":\"\"}");
            string sRequest = string.Format(@"https://{0}:{1}/deviceManager/rest/{2}/hostgroup", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                sRequest = string.Format("{0}?vstoreId={1}", sRequest, vstoreId);
            }
            string mes = _client.SendRequest(sRequest, parme.ToString(), "POST");
            JObject jo = JsonConvert.DeserializeObject<JObject>(mes);
            int errorCode = Convert.ToInt32(jo["error"]["code"].ToString());
            if (errorCode == 0)
            {
                // The returned group takes its name and id from the reply rather than from the
                // locally generated name.
                hostGroup = new HwHostGroup(jo["data"]["NAME"].ToString(), jo["data"]["ID"].ToString());
            }
            else
            {
                this._logger.Error("Galvorio_log: Create host group failed with error code : " + jo["error"]["code"] + " error message : " + jo["error"]["description"]);
            }
            return hostGroup;
        }

        /// <summary>
        /// Create host group association
        /// </summary>
        /// <param name="_client">The REST client.</param>
        /// <param name="_hostName">Host name.</param>
        /// <param name="_port">Host port.</param>
        /// <param name="hostId">The Host ID.</param>
        /// <param name="hostGroupId">The Host group Id.</param>
        /// <returns>Whether it is successful or not</returns>
        public bool createHostGroupAssociate(CGalvorioRESTClient _client, string _hostName, int _port, string hostId, string hostGroupId)
        {
            // Only error code 0 sets true; any other code is logged and returns false.
            bool result = false;
            StringBuilder parme = new StringBuilder("{\"ID\":\"");
            parme.Append(hostGroupId);
            // The body puts the group id in ID and the host id in ASSOCIATEOBJID, with a fixed
            // ASSOCIATEOBJTYPE. Both ids are written into the JSON text exactly as given.
            parme.Append("\", \"ASSOCIATEOBJID\":\"" + hostId + "\",\"ASSOCIATEOBJTYPE\":21}");
            string sRequest = string.Format(@"https://{0}:{1}/deviceManager/rest/{2}/hostgroup/associate", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                sRequest = string.Format("{0}?vstoreId={1}", sRequest, vstoreId);
            }
            string mes = _client.SendRequest(sRequest, parme.ToString(), "POST");
            JObject jo = JsonConvert.DeserializeObject<JObject>(mes);
            int errorCode = Convert.ToInt32(jo["error"]["code"].ToString());
            if (errorCode == 0)//success
            {
                result = true;
            }
            else {
                this._logger.Error("Galvorio_log: Create host group associate failed with error code : " + jo["error"]["code"] + " error message : " + jo["error"]["description"]);
            }
            return result;
        }

        /// <summary>
        /// Remove host group association
        /// </summary>
        /// <param name="_client">The REST client.</param>
        /// <param name="_hostName">Host name.</param>
        /// <param name="_port">Host port.</param>
        /// <param name="hostId">The Host ID.</param>
        /// <param name="hostGroupId">The Host group Id.</param>
        /// <returns>Whether it is successful or not</returns>
        public bool removeHostGroupAssociate(CGalvorioRESTClient _client, string _hostName, int _port, string hostId, string hostGroupId)
        {
            bool result = false;
            // The link to remove is given in the query string. ID holds the group id and
            // ASSOCIATEOBJID the host id, the reverse of this method's parameter order, where
            // hostId comes first.
            string sRequest = string.Format(@"https://{0}:{1}/deviceManager/rest/{2}/host/associate?ID={3}&ASSOCIATEOBJTYPE=21&ASSOCIATEOBJID={4}", new object[]
            {
              _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], hostGroupId,hostId
            });
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                // The separator is & because the URL already has a query string.
                sRequest = string.Format("{0}&vstoreId={1}", sRequest, vstoreId);
            }
            string mes = _client.SendRequest(sRequest, null, "DELETE");
            JObject jo = JsonConvert.DeserializeObject<JObject>(mes);
            int errorCode = Convert.ToInt32(jo["error"]["code"].ToString());
            if (errorCode == 0)
            {
                result = true;
                this._logger.Message(EStoragePluginLogLevels.slInfo, "Galvorio_log: The host group associate is removed.");
            }
            else {
                this._logger.Error("Galvorio_log: Remove the host group associate with error code : " + jo["error"]["code"] + " error message : " + jo["error"]["description"]);
            }
            return result;
        }

        /// <summary>
        /// Delete host group
        /// </summary>
        /// <param name="_client">The REST client.</param>
        /// <param name="_hostName">Host name.</param>
        /// <param name="_port">Host port.</param>
        /// <param name="hostGroupId">Host group id.</param>
        /// <returns>Whether it is successful or not</returns>
        public bool deleteHostGroup(CGalvorioRESTClient _client, string _hostName, int _port, string hostGroupId)
        {
            // Returns true only when every host unlink and the final DELETE succeed. A single
            // failure makes it false but does not stop the later steps.
            bool result = true;
            // find hosts in this host group
            List<HwHost> hwhosts = associateQueryHost(_client, _hostName, _port, HwConstants.REST_TYPE_HOST_GROUP, hostGroupId);
            foreach (HwHost h in hwhosts)
            { 
                // Failures are recorded but the loop keeps going, so every member gets an attempt
                // at being unlinked.
                bool isSuccess = removeHostGroupAssociate(_client, _hostName, _port, h.ID, hostGroupId);
                if (!isSuccess)
                {
                    result = false;
                }
            }

            // The group DELETE is sent even when some unlinks failed; the array's reply then
            // decides the final result.
            string sRequest = string.Format(@"https://{0}:{1}/deviceManager/rest/{2}/hostgroup/{3}", new object[]
            {
              _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], hostGroupId
            });
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                sRequest = string.Format("{0}?vstoreId={1}", sRequest, vstoreId);
            }
            string mes = _client.SendRequest(sRequest, null, "DELETE");
            JObject jo = JsonConvert.DeserializeObject<JObject>(mes);
            int errorCode = Convert.ToInt32(jo["error"]["code"].ToString());
            if (errorCode == 0)
            {
                this._logger.Message(EStoragePluginLogLevels.slInfo, "Galvorio_log: The HostGroup (ID : " + hostGroupId + " ) is deleted.");
            }
            else {
                result = false;
                this._logger.Error("Galvorio_log: Delete HostGroup (ID : " + hostGroupId + " ) with error code : " + jo["error"]["code"] + " error message : " + jo["error"]["description"]);
            }
            return result;
        }

    }
}
