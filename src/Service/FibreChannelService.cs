/*
 * Reads Fibre Channel data from a storage array's REST API: FC ports, the LUNs mapped to a host
 * through those ports, host-link WWNs, and initiators with their count. Every method takes its
 * device ID, and in some cases a vstore ID, from _client.tokenSnForDevices[_hostName] and sends a
 * GET through _client.SendRequest. Each method then parses the JSON reply and checks error.code. A
 * zero code with a data node is turned into model objects; a non-zero code is logged, and the
 * method returns whatever it has gathered so far. GetLunByFcPortAndHostId calls GetFcPorts first
 * and uses its filtered result to build the LUN query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Internal;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils;
using Cyleno.Backup.PublicStoragePlugin.Interaction;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Service
{
    public class FibreChannelService
    {
        /// <summary>
        /// Used on every error path and in several success paths, so an instance made with the
        /// parameterless constructor throws NullReferenceException as soon as a method logs.
        /// </summary>
        private readonly IStoragePluginLogger _logger;
        public FibreChannelService()
        {

        }

        public FibreChannelService(IStoragePluginLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Pages through the LUNs associated with hostId, limited to the filtered FC ports, and
        /// returns them as HwLun objects; a failed page ends the loop and keeps the pages already
        /// read.
        /// </summary>
        public List<HwLun> GetLunByFcPortAndHostId(CGalvorioRESTClient _client, string _hostName, int _port, string hostId)
        {
            List<HwLun> lunList = new List<HwLun>();
            //get all port by type
            List<HwFcPort> portList = GetFcPorts(_client, _hostName, _port);
            // Removes every port whose PortType is not IniAndTar, in place, so only those port IDs
            // reach the query.
            CollectionUtil.FilterFcPortByType(portList, _logger);
            // Builds the ASSOCIATEMETADATA value as JSON; ports "1" and "3" give {"ports":
            // {"fc":["1","3"]}}, and no ports give an empty fc array.
            StringBuilder portPostion = new StringBuilder();
            portPostion.Append("{\"ports\": {\"fc\":[");
            foreach (HwFcPort port in portList)
            {
                // Only the last element is written without a trailing comma, which keeps the JSON
                // array valid.
                if (port == portList[portList.Count - 1])
                {
                    portPostion.Append("\"" + port.ID + "\"");
                }
                else
                {
                    portPostion.Append("\"" + port.ID + "\",");
                }
            }
            portPostion.Append("]}}");
            int index = 0;
            while (true)
            {
                // The range moves one PAGE_STEP per loop: index 0 asks for [0-PAGE_STEP], index 1
                // for [PAGE_STEP-2*PAGE_STEP]. The metadata JSON is inserted into the query string
                // as it stands.
                string getLunsUrl = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lun/associate?ASSOCIATEOBJTYPE=21&ASSOCIATEOBJID={3}&ASSOCIATEMETADATA={4}&range=[{5}-{6}]",
                _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], hostId, portPostion.ToString(), index * HwConstants.PAGE_STEP, (index + 1) * HwConstants.PAGE_STEP);
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                // Any non-empty vstoreId is appended, "0" included; the initiator methods below
                // skip "0".
                if (!"".Equals(vstoreId))
                {
                    getLunsUrl = string.Format("{0}&vstoreId={1}", getLunsUrl, vstoreId);
                }

                string getLunResult = _client.SendRequest(getLunsUrl, null, "GET");
                var getLunJsonResult = JsonConvert.DeserializeObject<JObject>(getLunResult);
                // The reply must contain error.code; if it is missing, this line throws instead of
                // returning a partial list.
                int lunResultCode = Convert.ToInt32(getLunJsonResult["error"]["code"].ToString());
                if (lunResultCode == 0 && getLunJsonResult["data"] != null)
                {
                    int luncount = getLunJsonResult["data"].ToArray().Length;
                    _logger.Message(EStoragePluginLogLevels.TraceLevel, "Galvorio_log: Current query result size of NFS share list : " + luncount.ToString());
                    // A full page means more rows may follow, so the loop goes on; a short page
                    // ends it after its rows are added, and an empty page ends it at once.
                    if (luncount > 0 && luncount <= HwConstants.PAGE_STEP)
                    {
                        for (int index1 = 0; index1 < luncount; index1++)
                        {
                            // CAPACITY is multiplied by 512 before it goes to HwLun, so 2097152
                            // becomes 1073741824. The ninth argument is "lun_" followed by the LUN
                            // ID.
                            HwLun hostLun = new HwLun(getLunJsonResult["data"][index1]["NAME"].ToString(), getLunJsonResult["data"][index1]["ID"].ToString(),
                        UInt64.Parse(getLunJsonResult["data"][index1]["CAPACITY"].ToString()) * 512, hostId, getLunJsonResult["data"][index1]["ALLOCTYPE"].ToString(),
                        getLunJsonResult["data"][index1]["HEALTHSTATUS"].ToString(), getLunJsonResult["data"][index1]["RUNNINGSTATUS"].ToString(),
                        getLunJsonResult["data"][index1]["PARENTID"].ToString(), "lun_" + getLunJsonResult["data"][index1]["ID"].ToString(), getLunJsonResult["data"][index1]["WWN"].ToString());
                            lunList.Add(hostLun);
                        }
                        if (luncount != HwConstants.PAGE_STEP)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else if (lunResultCode != 0)
                {

                    _logger.Message(EStoragePluginLogLevels.TraceLevel, "Galvorio_log: Associate query luns failed with error code : " + getLunJsonResult["error"]["code"]
                    + " error message : " + getLunJsonResult["error"]["description"]);
                    break;
                }
                else
                {
                    // Code zero with no data node is treated as the end of the results.
                    break;
                }
                index++;
            }

            return lunList;
        }

        /// <summary>
        /// Fetches every FC port of the device in one request, with no paging and no vstore filter;
        /// on failure it logs the error and returns an empty list.
        /// </summary>
        public List<HwFcPort> GetFcPorts(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            List<HwFcPort> portList = new List<HwFcPort>();
            string portUrl = string.Format("https://{0}:{1}/deviceManager/rest/{2}/fc_port",
            _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string portResult = _client.SendRequest(portUrl, null, "GET");
            var portJsonResult = JsonConvert.DeserializeObject<JObject>(portResult);
            int portResultCode = Convert.ToInt32(portJsonResult["error"]["code"].ToString());
            if (portResultCode == 0 && portJsonResult["data"] != null)
            {
                int portCount = portJsonResult["data"].ToArray().Length;
                for (int i = 0; i < portCount; i++)
                {
                    // INIORTGT becomes the port's type, which FilterFcPortByType later tests
                    // against IniAndTar.
                    HwFcPort fcPort = new HwFcPort(portJsonResult["data"][i]["NAME"].ToString(), portJsonResult["data"][i]["ID"].ToString(),
                    portJsonResult["data"][i]["INIORTGT"].ToString(), portJsonResult["data"][i]["WWN"].ToString());
                    portList.Add(fcPort);
                }
            }
            else if (portResultCode != 0)
            {

                _logger.Message(EStoragePluginLogLevels.TraceLevel, "Galvorio_log: Get FC ports failed with error code : " + portJsonResult["error"]["code"]
                + " error message : " + portJsonResult["error"]["description"]);
            }

            return portList;
        }

        /// <summary>
        /// 获取initiator和target端口号
        /// </summary>
        public List<Dictionary<string, string>> GetFcInitTarWwn(CGalvorioRESTClient _client, string _hostName, int _port, string hostId)
        {
            // Each entry maps the four WWN keys below to the values from one host-link record.
            List<Dictionary<string, string>> ports = new List<Dictionary<string, string>>();
            string hostLink = string.Format("https://{0}:{1}/deviceManager/rest/{2}/host_link?INITIATOR_TYPE=223&PARENTID={3}",
               _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], hostId);
            string hostLinkresult = _client.SendRequest(hostLink, null, "GET");

            // The whole raw response is logged before parsing, at the logger's default level.
            _logger.Message(hostLinkresult);
            var hostLinkJsonResult = JsonConvert.DeserializeObject<JObject>(hostLinkresult);
            int hostLinkResultCode = Convert.ToInt32(hostLinkJsonResult["error"]["code"].ToString());
            if (hostLinkResultCode == 0 && hostLinkJsonResult["data"] != null)
            {
                int hostLinkcount = hostLinkJsonResult["data"].ToArray().Length;
                _logger.Message(EStoragePluginLogLevels.TraceLevel, "Galvorio_log: Current query result size of host links list : " + hostLinkcount.ToString());
                for (int i = 0; i < hostLinkcount; i++)
                {
                    Dictionary<string, string> linkWwns = new Dictionary<string, string>();
                    linkWwns.Add("INITIATORPORTWWN", hostLinkJsonResult["data"][i]["INITIATOR_PORT_WWN"].ToString());
                    linkWwns.Add("TARGETPORTWWN", hostLinkJsonResult["data"][i]["TARGET_PORT_WWN"].ToString());
                    linkWwns.Add("INITIATORNODEWWN", hostLinkJsonResult["data"][i]["INITIATOR_NODE_WWN"].ToString());
                    linkWwns.Add("TARGETNODEWWN", hostLinkJsonResult["data"][i]["TARGET_NODE_WWN"].ToString());
                    ports.Add(linkWwns);
                }
            }
            else if (hostLinkResultCode != 0)
            {

                _logger.Message(EStoragePluginLogLevels.TraceLevel, "Galvorio_log: Get FC initiator and target failed with error code : " + hostLinkJsonResult["error"]["code"]
                + " error message : " + hostLinkJsonResult["error"]["description"]);
            }

            return ports;
        }

        /// <summary>
        /// Returns the number of FC initiators, optionally within the vstore; a failed query
        /// returns 0, which looks the same as a device with no initiators.
        /// </summary>
        public int GetFcInitCount(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            int count = 0;
            string requestCountUrl = string.Format("https://{0}:{1}/deviceManager/rest/{2}/fc_initiator/count",
                _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];

            // Both an empty vstoreId and "0" leave the URL without a vstore filter.
            if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
            {
                // Uses "?" because the count URL has no other query parameters.
                requestCountUrl = string.Format("{0}?vstoreId={1}", requestCountUrl, vstoreId);
            }

            string getFcResult = _client.SendRequest(requestCountUrl, null, "GET");
            var getFcJsonResult = JsonConvert.DeserializeObject<JObject>(getFcResult);
            int getFcResultCode = Convert.ToInt32(getFcJsonResult["error"]["code"].ToString());
            if (getFcResultCode == 0 && getFcJsonResult["data"] != null)
            {
                count = Convert.ToInt32(getFcJsonResult["data"]["COUNT"].ToString());
                _logger.Message(EStoragePluginLogLevels.TraceLevel, "Galvorio_log: FC initiator count is : " + count.ToString());
            }
            else if (getFcResultCode != 0)
            {

                _logger.Message(EStoragePluginLogLevels.TraceLevel, "Galvorio_log: FC initiator count failed with error code : " + getFcJsonResult["error"]["code"]
                + " error message : " + getFcJsonResult["error"]["description"]);
            }

            return count;
        }

        /// <summary>
        /// Pages through FC initiators, either those under hostId or, when hostId is null, all of
        /// them, with the same full-page rule as the LUN query.
        /// </summary>
        public List<HwFcInitiator> GetAllFcInitiator(CGalvorioRESTClient _client, string _hostName, int _port, string hostId)
        {
            List<HwFcInitiator> list = new List<HwFcInitiator>();
            int index = 0;
            while (true)
            {
                string getFcUrl = "";
                if (hostId != null)
                {
                    getFcUrl = string.Format("https://{0}:{1}/deviceManager/rest/{2}/fc_initiator?PARENTID={3}&range=[{4}-{5}]",
                 _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], hostId, index * HwConstants.PAGE_STEP, (index + 1) * HwConstants.PAGE_STEP);
                }
                else
                {
                    getFcUrl = string.Format("https://{0}:{1}/deviceManager/rest/{2}/fc_initiator?range=[{3}-{4}]",
                 _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], index * HwConstants.PAGE_STEP, (index + 1) * HwConstants.PAGE_STEP);
                }

                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];

                if (!"".Equals(vstoreId) && !"0".Equals(vstoreId))
                {
                    getFcUrl = string.Format("{0}&vstoreId={1}", getFcUrl, vstoreId);
                }

                string getFcResult = _client.SendRequest(getFcUrl, null, "GET");
                var getFcJsonResult = JsonConvert.DeserializeObject<JObject>(getFcResult);
                int getFcResultCode = Convert.ToInt32(getFcJsonResult["error"]["code"].ToString());
                if (getFcResultCode == 0 && getFcJsonResult["data"] != null)
                {
                    int fccount = getFcJsonResult["data"].ToArray().Length;
                    _logger.Message(EStoragePluginLogLevels.TraceLevel, "Galvorio_log: Current query result size of FC initiator list : " + fccount.ToString());
                    if (fccount > 0 && fccount <= HwConstants.PAGE_STEP)
                    {
                        for (int indexFc = 0; indexFc < fccount; indexFc++)
                        {
                            // A missing PARENTID becomes an empty string, so initiators not bound
                            // to a host still parse; ID, HEALTHSTATUS and RUNNINGSTATUS must be
                            // present.
                            HwFcInitiator initiator = new HwFcInitiator(getFcJsonResult["data"][indexFc]["ID"].ToString(),
                                getFcJsonResult["data"][indexFc]["PARENTID"] == null ? "" : getFcJsonResult["data"][indexFc]["PARENTID"].ToString(),
                                getFcJsonResult["data"][indexFc]["HEALTHSTATUS"].ToString(), getFcJsonResult["data"][indexFc]["RUNNINGSTATUS"].ToString());
                            list.Add(initiator);
                        }
                        if (fccount != HwConstants.PAGE_STEP)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else if (getFcResultCode != 0)
                {

                    _logger.Message(EStoragePluginLogLevels.TraceLevel, "Galvorio_log: Get FC initiator by host failed with error code : " + getFcJsonResult["error"]["code"]
                    + " error message : " + getFcJsonResult["error"]["description"]);
                    break;
                }
                else
                {
                    break;
                }
                index++;
            }

            return list;
        }
    }
}
