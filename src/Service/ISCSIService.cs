/*
 * Wraps the storage device's REST API for iSCSI work: it lists, counts, attaches and detaches host
 * initiators, finds Ethernet or bond ports that carry an IPv4 address, and looks up the iSCSI
 * target ports behind them. Each method reads the host's deviceId (and often vstoreId) from the
 * client's tokenSnForDevices, so that entry has to be filled before any call. Each method then
 * builds an HTTPS URL, sends it through CGalvorioRESTClient.SendRequest and reads error.code from
 * the JSON reply, with 0 meaning success. Non-zero codes are logged and become an empty list,
 * zero, false or null rather than an exception. Bond members found by GetEthPorts are resolved
 * through extra BOND_PORT queries, and the bond ID they end up with is what
 * getIScsiTargeInfoByEthPort expects as ethPortId when a bond name is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Internal;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils;
using System.Xml.Serialization;
using System.Web;
using System.Text.RegularExpressions;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Service
{
    public class ISCSIService
    {
        /// <summary>
        /// Set only by the logger constructor; the methods below write through it with no null
        /// check.
        /// </summary>
        private IStoragePluginLogger _logger { get; set; }

        /// <summary>
        /// Leaves _logger unset, so an instance built here cannot run any method path that logs.
        /// </summary>
        public ISCSIService()
        {

        }

        public ISCSIService(IStoragePluginLogger logger)
        {
            this._logger = logger;
        }

        /// <summary>
        /// Operation : GetAllISCSIInitiator 
        /// </summary>
        /// <param name="_client"></param>        
        /// <param name="_hostName"></param>
        /// <param name="_port"></param>
        /// <param name="hostId"></param>
        /// <returns></returns>
        public List<HwISCSIInitiator> GetAllISCSIInitiator(CGalvorioRESTClient _client, string _hostName, int _port, string hostId)
        {
            // Gathers initiators across pages. With hostId set, only initiators whose PARENTID is
            // that host are requested; with null hostId, every initiator the device (and vstore)
            // returns is listed.
            var lHwISCSIInitiators = new List<HwISCSIInitiator>();

            // This loop has no exit condition of its own and ends only through the breaks below.
            // Page i asks for the range [i*PAGE_STEP-(i+1)*PAGE_STEP], so with a step of S the
            // requests are [0-S], [S-2S], and so on.
            for (int i = 0; ; i++)
            {
                var url = "";
                if (hostId != null)
                {
                    url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/iscsi_initiator?PARENTID={3}&range=[{4}-{5}]", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], hostId, i * HwConstants.PAGE_STEP, (i + 1) * HwConstants.PAGE_STEP);
                }
                else
                {
                    url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/iscsi_initiator?range=[{3}-{4}]", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], i * HwConstants.PAGE_STEP, (i + 1) * HwConstants.PAGE_STEP);
                }

                // Both URL forms above already have a query string, so vstoreId is joined with
                // '&'. An empty or "0" value adds no vstore filter.
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    url = string.Format("{0}&vstoreId={1}", url, vstoreId);
                }

                var response = _client.SendRequest(url, null, "GET");
                dynamic deserializedObject = JsonConvert.DeserializeObject(response);
                int resCode = Convert.ToInt32(deserializedObject["error"]["code"].ToString());
                if (resCode == 0 && deserializedObject["data"] != null)
                {
                    int len = ((JArray)deserializedObject["data"]).ToArray().Length;
                    _logger.Message(EStoragePluginLogLevels.Debug, "Galvorio_log: Current query result size of iSCSI list size : " + len.ToString());
                    // A page is used only if it holds 1 to PAGE_STEP entries. An empty page, or
                    // one larger than PAGE_STEP, stops paging without adding any of its entries.
                    if (len > 0 && len <= HwConstants.PAGE_STEP)
                    {
                        for (int k = 0; k < len; k++)
                        {
                            // A missing PARENTID becomes an empty string, while ID, HEALTHSTATUS
                            // and RUNNINGSTATUS are read with no such guard.
                            HwISCSIInitiator initiator = new HwISCSIInitiator((deserializedObject["data"][k]["ID"]).ToString()
                                            , deserializedObject["data"][k]["PARENTID"] == null ? "" : (deserializedObject["data"][k]["PARENTID"]).ToString()
                                            , (deserializedObject["data"][k]["HEALTHSTATUS"]).ToString()
                                            , (deserializedObject["data"][k]["RUNNINGSTATUS"]).ToString()
                                            );
                            lHwISCSIInitiators.Add(initiator);
                        }
                        // Only a full page is followed by another request; any shorter page ends
                        // the loop. With a step of 10 and 23 initiators, pages of 10, 10 and 3
                        // take three requests.
                        if (len == HwConstants.PAGE_STEP)
                            continue;
                        else
                            break;
                    }
                    else
                        break;
                }
                else
                {
                    // On an error code the failure is logged, and the initiators gathered from
                    // earlier pages are still returned. A success reply with null data just ends
                    // the loop.
                    if (resCode != 0)
                    {
                        _logger.Error("Galvorio_log: Get IScsi initiator by host failed with error code : " + deserializedObject["error"]["code"]?.ToString() + " error message : " + deserializedObject["error"]["description"]?.ToString());
                        break;
                    }
                    else
                        break;
                }
            }
            return lHwISCSIInitiators;
        }


        /// <summary>
        /// Operation : GetIScsiInitCount 
        /// </summary>
        /// <param name="_client"></param>        
        /// <param name="_hostName"></param>
        /// <param name="_port"></param>
        /// <returns></returns>
        public int GetIScsiInitCount(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            // Stays 0 when the request fails or data is null, so the return value alone cannot
            // tell a failure from an empty device.
            var count = 0;

            var url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/iscsi_initiator/count"
                            , _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            var vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                // The count URL has no query yet, so here '?' starts it.
                url = string.Format("{0}?vstoreId={1}", url, vstoreId);
            }

            var response = _client.SendRequest(url, null, "GET");
            dynamic deserializedObject = JsonConvert.DeserializeObject(response);
            int resCode = Convert.ToInt32(deserializedObject["error"]["code"].ToString());
            if (resCode == 0 && deserializedObject["data"] != null)
            {
                // The total comes from data.COUNT, an object field, rather than from an array
                // length.
                count = Convert.ToInt32(deserializedObject["data"]["COUNT"].ToString());
                _logger.Message(EStoragePluginLogLevels.Debug, "Galvorio_log: IScsi initiator count is : " + count.ToString());
            }
            else if (resCode != 0)
            {
                _logger.Error("Galvorio_log: Get IScsi initiator count failed with error code : " + deserializedObject["error"]["code"]?.ToString() + " error message : " + deserializedObject["error"]["description"]?.ToString());
            }
            return count;
        }

        /// <summary>
        /// Operation : addIScsiInit2Host 
        /// </summary>
        /// <param name="_client"></param>
        ///<param name="_hostName"></param>
        ///<param name="_port"></param>
        /// <param name="iqn"></param>
        /// <param name="hostId"></param>
        /// <returns></returns>

        public bool addIScsiInit2Host(CGalvorioRESTClient _client, string _hostName, int _port, string iqn, string hostId)
        {
            // First tries to create the initiator under hostId with POST. On any non-zero code it
            // falls back to a PUT on that initiator's own URL with the same parent. The method
            // returns true if either request succeeded.
            var addHost = false;
            _logger.Message(EStoragePluginLogLevels.Debug, string.Format("Galvorio_log: iqn {0} hostId {1}", iqn, hostId));
            // The JSON body is built by hand. iqn is trimmed, and the same trimmed value is used
            // in the POST body, the PUT body and the PUT URL, so all three name the same
            // initiator.
            var sb = new StringBuilder("{\"ID\":\"");
            sb.Append(iqn.Trim());
            sb.Append("\", \"PARENTID\":\"");
            sb.Append(hostId);
            sb.Append("\",\"PARENTTYPE\":21}");

            var url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/iscsi_initiator", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                url = string.Format("{0}?vstoreId={1}", url, vstoreId);
            }

            var response = _client.SendRequest(url, sb.ToString(), "POST");
            dynamic deserializedObject = JsonConvert.DeserializeObject(response);
            int resCode = Convert.ToInt32(deserializedObject["error"]["code"].ToString());
            // Only a zero code from the POST counts as success here; any other code, whatever its
            // cause, goes to the PUT path.
            if (resCode == 0)
            {
                addHost = true;
            }
            else
            {
                // The PUT body repeats the POST fields and adds TYPE. The POST's own error code is
                // not logged; only the PUT's outcome is.
                StringBuilder sbc = new StringBuilder("{\"ID\":\"");
                sbc.Append(iqn.Trim());
                sbc.Append("\", \"PARENTID\":\"");
                sbc.Append(hostId);
                sbc.Append("\",\"PARENTTYPE\":21, \"TYPE\":222}");

                // The trimmed IQN goes into the URL path through HttpUtility.UrlEncode, so
                // characters such as ':' are percent-encoded. vstoreId reuses the value read
                // before the POST.
                var url1 = string.Format("https://{0}:{1}/deviceManager/rest/{2}/iscsi_initiator/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], HttpUtility.UrlEncode(iqn.Trim()));
                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    url1 = string.Format("{0}?vstoreId={1}", url1, vstoreId);
                }

                _logger.Message(EStoragePluginLogLevels.Debug, "Galvorio_log: iqn is : " + HttpUtility.UrlEncode(iqn.Trim()));
                var response1 = _client.SendRequest(url1, sbc.ToString(), "PUT");
                dynamic deserializedObject1 = JsonConvert.DeserializeObject(response1);
                int resCode1 = Convert.ToInt32(deserializedObject1["error"]["code"].ToString());
                if (resCode1 == 0)
                {
                    addHost = true;
                }
                else
                {
                    // This error is logged only when both the POST and the PUT were rejected.
                    _logger.Error(string.Format("Galvorio_log: Add iScsi initiator to the host failed with error code : {0} error message : {1}", deserializedObject1["error"]["code"], deserializedObject1["error"]["description"]));
                }
            }
            return addHost;
        }

        /// <summary>
        /// Operation : getEthPorts 
        /// </summary>
        /// <param name="_client"></param>
        /// <param name="_hostName"></param>
        /// <param name="_port"></param>
        /// <returns></returns>
        public List<HwEthPort> GetEthPorts(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            // Builds one entry per usable port: a standalone port that has its own IPv4 address,
            // or a bond member resolved to its bond.
            List<HwEthPort> lHwEthPorts = new List<HwEthPort>();
            // The whole eth_port list comes from a single request, with no paging and no vstoreId.
            var url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/eth_port?selectType=0", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            var response = _client.SendRequest(url, null, "GET");
            dynamic deserializedObject = JsonConvert.DeserializeObject(response);
            int resCode = Convert.ToInt32(deserializedObject["error"]["code"].ToString());
            if ((resCode == 0) && deserializedObject["data"] != null)
            {
                int len = ((JArray)deserializedObject["data"]).ToArray().Length;
                for (int i = 0; i < len; i++)
                {
                    HwEthPort Eth = null;
                    //no bond port exists
                    if (string.IsNullOrWhiteSpace(deserializedObject["data"][i]["BONDNAME"].ToString()) || (deserializedObject["data"][i]["BONDNAME"].ToString()).Equals(""))
                    {
                        if ((deserializedObject["data"][i]["IPV4ADDR"].ToString()).Equals(""))
                            continue;
                        Eth = new HwEthPort((deserializedObject["data"][i]["NAME"]).ToString()
                          , (deserializedObject["data"][i]["ID"]).ToString()
                          , (deserializedObject["data"][i]["IPV4ADDR"]).ToString()
                          , (deserializedObject["data"][i]["IPV4MASK"]).ToString()
                          , (deserializedObject["data"][i]["HEALTHSTATUS"]).ToString()
                          , (deserializedObject["data"][i]["RUNNINGSTATUS"]).ToString()
                          , (deserializedObject["data"][i]["selectType"]).ToString()
                          , (deserializedObject["data"][i]["BONDNAME"]).ToString()
                          );
                    }
                    else
                    {
                        // The helper returns null when it cannot resolve the bond's address or ID,
                        // and such a port is then dropped by the null check below.
                        Eth = GetEthPortConsiderDiffRestfu(_client, _hostName, _port, deserializedObject, i);
                    }

                    // The members of one bond resolve to the same bond port, which is listed once.
                    if (Eth != null && !lHwEthPorts.Exists(p => p.ID == Eth.ID && p.IPV4ADDR == Eth.IPV4ADDR))
                        lHwEthPorts.Add(Eth);
                }
            }
            else if (resCode != 0)
            {
                // On an error code, the list returned is empty.
                _logger.Error(string.Format("Galvorio_log: Get Eth ports failed with error code : {0} error message : {1}", deserializedObject["error"]["code"], deserializedObject["error"]["description"]));
            }
            return lHwEthPorts;
        }


        /// <summary>
        ///  consider the Restful API changes for bond port
        /// </summary>
        /// <param name="_client"></param>
        /// <param name="_hostName"></param>
        /// <param name="_port"></param>
        /// <param name="jo">detail info about eth_port</param>
        /// <param name="index">eth_port index</param>
        /// <returns></returns>
        HwEthPort GetEthPortConsiderDiffRestfu(CGalvorioRESTClient _client, string _hostName, int _port, JObject jo, int index)
        {
            // Chooses between two ways of describing a bond member, depending on whether its
            // record carries a non-blank BONDID.
            HwEthPort Eth = null;
            // The first test searches the record's serialized JSON text for "BONDID", and the part
            // after || is evaluated only when that text is found. Trace: no BONDID goes to the
            // lookup branch, BONDID "" goes to the lookup branch, and BONDID "7" goes to the else
            // branch.
            if (! (jo["data"][index].ToString().Contains("BONDID") && !string.IsNullOrWhiteSpace(jo["data"][index]["BONDID"].ToString())
                ) || (jo["data"][index]["BONDID"].ToString()).Equals(""))
            {
                string portID = null;
                string bondNmae = (jo["data"][index]["BONDNAME"]).ToString();
                string ipv4 = (jo["data"][index]["IPV4ADDR"]).ToString();
                _logger.Message(EStoragePluginLogLevels.Debug, "Galvorio_log: Get the bond port Name :" + bondNmae);

                // The IPv4 address is taken from BOND_PORT only when the member record has none.
                // If that lookup also gives "", the port is skipped by returning null.
                if (ipv4.Equals(""))
                { //获取绑定端口中的ipv4
                    ipv4 = GetIPV4FromBondPort(_client, _hostName, _port, bondNmae);
                    if (ipv4.Equals(""))
                        return Eth;
                }
                // The bond's own ID is always fetched by name with a second BOND_PORT scan; if it
                // is not found, null is returned.
                portID = GetBondPortID(_client, _hostName, _port, bondNmae);
                if (portID.Equals(""))
                    return Eth;

                // The entry is reported under the bond's name and ID, while mask, status and
                // selectType still come from the member record.
                Eth = new HwEthPort(bondNmae
                    , portID
                    , ipv4
                    , (jo["data"][index]["IPV4MASK"]).ToString()
                    , (jo["data"][index]["HEALTHSTATUS"]).ToString()
                    , (jo["data"][index]["RUNNINGSTATUS"]).ToString()
                    , (jo["data"][index]["selectType"]).ToString()
                    , (jo["data"][index]["BONDNAME"]).ToString()
                      );
            }
            else
            {
                // Here the record already names its bond. The member's NAME is kept but BONDID
                // becomes the ID, so every member of one bond carries the same ID.
                Eth = new HwEthPort((jo["data"][index]["NAME"]).ToString()
                          , (jo["data"][index]["BONDID"]).ToString()
                          , (jo["data"][index]["IPV4ADDR"]).ToString()
                          , (jo["data"][index]["IPV4MASK"]).ToString()
                          , (jo["data"][index]["HEALTHSTATUS"]).ToString()
                          , (jo["data"][index]["RUNNINGSTATUS"]).ToString()
                          , (jo["data"][index]["selectType"]).ToString()
                          , (jo["data"][index]["BONDNAME"]).ToString()
                          );
            }
            return Eth;
        }

        /// <summary>
        /// Pages through BOND_PORT using the same PAGE_STEP ranges as GetAllISCSIInitiator. It
        /// returns IPV4ADDR from the first bond whose NAME equals bondName exactly, and returns ""
        /// when nothing matches, on an error code, or when data is null. No vstoreId is sent.
        /// </summary>
        string GetIPV4FromBondPort(CGalvorioRESTClient _client, string _hostName, int _port, string bondName)
        {
            for (int i = 0; ; i++)
            {
                string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/BOND_PORT?range=[{3}-{4}]"
                    , _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], i * HwConstants.PAGE_STEP, (i + 1) * HwConstants.PAGE_STEP);
                var response = _client.SendRequest(url, null, "GET");
                dynamic deserializedObject = JsonConvert.DeserializeObject(response);
                int resCode = Convert.ToInt32(deserializedObject["error"]["code"].ToString());
                if (resCode == 0 && deserializedObject["data"] != null)
                {
                    int len = ((JArray)deserializedObject["data"]).ToArray().Length;
                    if (len > 0 && len <= HwConstants.PAGE_STEP)
                    {
                        for (int k = 0; k < len; k++)
                        {
                            // The matching record must also contain "IPV4ADDR" in its JSON text; a
                            // same-named bond without it is passed over and the search goes on. A
                            // match with an empty address still returns "", which the caller
                            // treats as not found.
                            if ((deserializedObject["data"][k]["NAME"]).ToString().Equals(bondName)
                                && (deserializedObject["data"][k]).ToString().Contains("IPV4ADDR"))
                            {
                                string ipv4 = (deserializedObject["data"][k]["IPV4ADDR"]).ToString();
                                _logger.Message(EStoragePluginLogLevels.Debug, "Galvorio_log: Get the IPV4 address:" + ipv4);
                                return ipv4;
                            }      
                        }
                        // A full page means more bonds may follow, so the next range is fetched.
                        if (len == HwConstants.PAGE_STEP)
                            continue;
                        else
                            break;
                    }
                    else
                        break;
                }
                else
                {
                    if (resCode != 0)
                    {
                        // Errors here are logged only at Debug level, and the caller just receives
                        // "".
                        _logger.Message(EStoragePluginLogLevels.Debug, "Galvorio_log: Get IPV4 failed with error code : " + deserializedObject["error"]["code"]?.ToString() + " error message : " + deserializedObject["error"]["description"]?.ToString());
                        break;
                    }
                    else
                        break;
                }
            }
            return "";
        }

        /// <summary>
        /// Scans BOND_PORT the same way as GetIPV4FromBondPort but returns the ID of the first name
        /// match, with no address check. Because the two helpers fetch the list separately, one
        /// bond member can cost two full scans.
        /// </summary>
        string GetBondPortID(CGalvorioRESTClient _client, string _hostName, int _port, string bondName)
        {
            for (int i = 0; ; i++)
            {
                string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/BOND_PORT?range=[{3}-{4}]"
                    , _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], i * HwConstants.PAGE_STEP, (i + 1) * HwConstants.PAGE_STEP);
                var response = _client.SendRequest(url, null, "GET");
                dynamic deserializedObject = JsonConvert.DeserializeObject(response);
                int resCode = Convert.ToInt32(deserializedObject["error"]["code"].ToString());
                if (resCode == 0 && deserializedObject["data"] != null)
                {
                    int len = ((JArray)deserializedObject["data"]).ToArray().Length;
                    if (len > 0 && len <= HwConstants.PAGE_STEP)
                    {
                        for (int k = 0; k < len; k++)
                        {
                            if ((deserializedObject["data"][k]["NAME"]).ToString().Equals(bondName))
                            {
                                string portID = (deserializedObject["data"][k]["ID"]).ToString();
                                _logger.Message(EStoragePluginLogLevels.Debug, "Galvorio_log: Get the bond port ID :" + portID);
                                return portID;
                            }
                        }
                        // The page test works as in the other paged methods: only exactly
                        // PAGE_STEP entries leads to another request.
                        if (len == HwConstants.PAGE_STEP)
                            continue;
                        else
                            break;
                    }
                    else
                        break;
                }
                else
                {
                    if (resCode != 0)
                    {
                        _logger.Message(EStoragePluginLogLevels.Debug, "Galvorio_log: Get BondPortID failed with error code : " + deserializedObject["error"]["code"]?.ToString() + " error message : " + deserializedObject["error"]["description"]?.ToString());
                        break;
                    }
                    else
                        break;
                }
            }
            // "" stands for not found or failed, and GetEthPortConsiderDiffRestfu checks for
            // exactly that value.
            return "";
        }

        /// <summary>
        /// Operation : DeleteIScsiFromHost 
        /// </summary>
        /// <param name="iscsiInitIqn"></param>
        /// <returns></returns>
        public bool deleteIScsiFromHost(CGalvorioRESTClient _client, string _hostName, int _port, String iscsiInitIqn)
        {
            // Starts true and becomes false only when the device returns a non-zero code.
            var isDeleted = true;
            // The initiator is named in the PUT body, not in the URL path as in the PUT fallback
            // of addIScsiInit2Host.
            var requestBody = "{\"ID\":\"" + iscsiInitIqn + "\"}";

            var url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/iscsi_initiator/remove_iscsi_from_host"
                , _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                url = string.Format("{0}?vstoreId={1}", url, vstoreId);
            }

            // The reply is checked only for its error code; no data is read from it.
            var response = _client.SendRequest(url, requestBody, "PUT");
            dynamic deserializedObject = JsonConvert.DeserializeObject(response);
            int resCode = Convert.ToInt32(deserializedObject["error"]["code"].ToString());
            if (resCode == 0)
            {
                _logger.Message(EStoragePluginLogLevels.Debug, "Galvorio_log: The iscsi initiator " + iscsiInitIqn + " is removed from the host.");
            }
            else
            {
                isDeleted = false;
                _logger.Error("Galvorio_log: Remove the iscsi initiator " + iscsiInitIqn + " from the host with error code : " + deserializedObject["error"]["code"]?.ToString() + " error message : " + deserializedObject["error"]["description"]?.ToString());
            }
            return isDeleted;
        }

        /// <summary>
        /// Get iSCSI Target info
        /// </summary>
        /// <param name="_hostName"></param>
        /// <param name="ethPortId"></param>
        /// <returns></returns>
        public HwTarget getIScsiTargeInfoByEthPort(CGalvorioRESTClient _client, string _hostName, int _port, String ethPortId, string bondName)
        {
            string associtedType = ""; //213:eth_port    235:BOND_PORT
            // A blank bondName selects type 213 and anything else selects 235. So when bondName is
            // set, ethPortId has to be the bond's ID, which is what GetEthPorts reports for bonded
            // ports. For example, bondName "" with ethPortId "5" asks for the targets on eth port
            // 5.
            if (string.IsNullOrWhiteSpace(bondName) || bondName == "")
            {
                associtedType = "213";
            }
            else
            {
                associtedType = "235";
            }

            // No vstoreId is appended to this query.
            var url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/iscsi_tgt_port/associate/eth_port?ASSOCIATEOBJTYPE={3}&ASSOCIATEOBJID={4}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], associtedType, ethPortId);

            var response = _client.SendRequest(url, null, "GET");
            dynamic deserializedObject = JsonConvert.DeserializeObject(response);
            int resCode = Convert.ToInt32(deserializedObject["error"]["code"].ToString());
            List<HwTarget> ltargets = new List<HwTarget>();

            if (resCode == 0 && deserializedObject["data"] != null)
            {
                int len = ((JArray)deserializedObject["data"]).ToArray().Length;
                for (int k = 0; k < len; k++)
                {
                    HwTarget target = new HwTarget((deserializedObject["data"][k]["ID"]).ToString()
                                                    , (deserializedObject["data"][k]["ETHPORTID"]).ToString()
                                                    );
                    ltargets.Add(target);
                }
            }
            else if (resCode != 0)
            {
                _logger.Error(string.Format("Galvorio_log: Get Eth ports failed with error code : {0} error message : {1}", deserializedObject["error"]["code"], deserializedObject["error"]["description"]));
            }

            // Only the first associated target is returned. No match, an error code, or null data
            // all give null.
            return (ltargets.Count > 0) ? ltargets.First() : null;
        }


        /// <summary>
        /// Get all the iscsi exports
        /// </summary>
        /// <returns></returns>
        public List<HwIScsiExport> getAllIscisExports(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            // Reads every target port in one request and keeps only those whose IQN ends in an
            // IPv4 address.
            _logger.Message("Galvorio_log: Get all iscis exports!");
            List<HwIScsiExport> lHwIScsiExports = new List<HwIScsiExport>();

            var url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/iscsi_tgt_port", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            var response = _client.SendRequest(url, null, "GET");
            dynamic deserializedObject = JsonConvert.DeserializeObject(response);
            int resCode = Convert.ToInt32(deserializedObject["error"]["code"].ToString());
            if (resCode == 0 && deserializedObject["data"] != null)
            {
                int len = ((JArray)deserializedObject["data"]).ToArray().Length;

                for (int k = 0; k < len; k++)
                {
                    string id = (deserializedObject["data"][k]["ID"]).ToString();
                    string target_iqn = id.Substring(id.IndexOf("+") + 1, id.IndexOf(",") - 2);
                    string targetIp = target_iqn.Substring(target_iqn.LastIndexOf(":") + 1);
                    
                    // The pattern is not anchored, so IsMatch accepts any tail that contains a
                    // dotted quad, and tails without one are skipped.
                    Regex IPRegex = new Regex(@"([1-9]|[1-9]\d|1\d{2}|2[0-4]\d|25[0-5])(\.(\d|[1-9]\d|1\d{2}|2[0-4]\d|25[0-5])){3}");
                    //筛选只包含ipv4的iqn
                    if (IPRegex.IsMatch(targetIp))
                    {
                        _logger.Message(string.Format("Galvorio_log : add iscsiExpor list with target id ({0}, ipv4 {1})", id, targetIp));
                        // Every export is created with 0 as its first argument, the address from
                        // the tail, and the sliced IQN.
                        lHwIScsiExports.Add(new HwIScsiExport(0, targetIp, target_iqn));
                    }
                }
            }
            else if (resCode != 0)
            {
                // On an error code, the returned list is empty.
                _logger.Error(string.Format("Galvorio_log: Getiscsi_tgt_port failed with error code : {0} error message : {1}", deserializedObject["error"]["code"], deserializedObject["error"]["description"]));
            }
            return lHwIScsiExports;
        }

    }
}
