/*
 * Reads LUN records from a storage device's REST interface and turns each JSON entry into an
 * HwLun. Every method builds its URL from the host name, the port and the client's
 * tokenSnForDevices entry for that host. The entry's "deviceId" goes into the path, and its
 * "vstoreId" is appended only when it is neither empty nor "0". Each method then sends a GET
 * through the client and checks error.code. Three methods page through lists with the same loop
 * pattern, while GetLunById reads a single record. A non-zero code is logged and ends the query
 * with the entries gathered so far, or with null for the single lookup.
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

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Service
{
    public class LunService
    {
        /// <summary>
        /// Set only by the logger constructor, yet every query method writes through it, so it must
        /// be set before any of them is called.
        /// </summary>
        private IStoragePluginLogger _logger { get; set; }

        public LunService()
        {
        }

        /**
        * 通过logger类来构造LunService
        */
        public LunService(IStoragePluginLogger logger)
        {
            this._logger = logger;
        }

        /**
         * 根据hostId查询主机映射的LUN列表
         */
        public List<HwLun> getAllLunsByHost(CGalvorioRESTClient _client, string _hostName, int _port, String hostId)
        {

            //1.查询主机映射的lun集合
            List<HwLun> lunList = new List<HwLun>();
            // Pages through the LUNs associated with hostId. Page i asks for range
            // [i*PAGE_STEP-(i+1)*PAGE_STEP], so page 2 asks for [2*PAGE_STEP-3*PAGE_STEP]. The
            // loop has no bound of its own and ends only through a break: on a short page, an
            // empty or oversized page, null data or a non-zero error code.
            for (int i = 0; true; i++)
            {
                String url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/lun/associate?ASSOCIATEOBJTYPE=21&ASSOCIATEOBJID={3}&range=[{4}-{5}]", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], hostId, i * HwConstants.PAGE_STEP, (i + 1) * HwConstants.PAGE_STEP);
                String vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                // The base URL already carries a query string, so the vstore parameter is joined
                // with '&'. GetLunById uses '?' because its URL has none. An empty or "0" vstoreId
                // leaves the URL unchanged.
                if (!("".Equals(vstoreId) || "0".Equals(vstoreId)))
                {
                    url = String.Format("{0}&vstoreId={1}", url, vstoreId);
                }
                String resultStr = _client.SendRequest(url, null, "GET");
                JObject result = JsonConvert.DeserializeObject<JObject>(resultStr);
                // error.code is read as text and converted, so a non-numeric code throws a
                // FormatException before any of the checks below.
                int returnCode = System.Convert.ToInt32(result["error"]["code"].ToString());

                if (returnCode == 0 && result["data"] != null)
                {
                    var lunResultArray = result["data"].ToArray();
                    int resultSize = lunResultArray.Length;
                    _logger.Message(EStoragePluginLogLevels.SPLL_CloudPlugin, "Galvorio_log: Current query result size of lun list : " + resultSize);
                    // A page larger than PAGE_STEP is handled like an empty one: the loop stops
                    // and none of that page's entries are added.
                    if (resultSize > 0 && resultSize <= HwConstants.PAGE_STEP)
                    {
                        //声明LUN
                        for (int j = 0; j < resultSize; j++)
                        {
                            // CAPACITY is multiplied by 512 for the size, so "2097152" gives
                            // 1073741824, and UInt64.Parse throws on a non-numeric value. hostId
                            // fills the fourth argument, and the ID is also stored with a "lun_"
                            // prefix, the form that GetLunById strips again.
                            HwLun lun = new HwLun(result["data"][j]["NAME"].ToString(), result["data"][j]["ID"].ToString(), UInt64.Parse(result["data"][j]["CAPACITY"].ToString()) * 512ul, hostId, result["data"][j]["ALLOCTYPE"].ToString(), result["data"][j]["HEALTHSTATUS"].ToString(), result["data"][j]["RUNNINGSTATUS"].ToString(), result["data"][j]["PARENTID"].ToString(), "lun_" + result["data"][j]["ID"].ToString(), result["data"][j]["WWN"].ToString());
                            lunList.Add(lun);
                        }
                        // Only a full page can be followed by more entries, so anything shorter
                        // ends paging. When the total is an exact multiple of PAGE_STEP, one extra
                        // request is sent and ends the loop through the empty-page or null-data
                        // branch.
                        if (resultSize != HwConstants.PAGE_STEP)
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
                    // A zero code with null data is taken as the end of the list and breaks
                    // without logging.
                    if (returnCode != 0)
                    {
                        _logger.Error("Galvorio_log: Get all luns by host failed with error code : " + result["error"]["code"]?.ToString() 
                            + " error message : " + result["error"]["description"]?.ToString());
                    }
                    break;
                }
            }
            // Holds the entries from every page read before the loop stopped, so an error on a
            // later page still returns the earlier pages.
            return lunList;
        }

        /**
         * 根据Id查询LUN
         */
        public HwLun GetLunById(CGalvorioRESTClient _client, string _hostName, int _port, String lunId)
        {
            // Stays null when the code is non-zero or data is absent, and only the non-zero case
            // is logged.
            HwLun hwLun = null;
            // Accepts either the bare ID or the prefixed form built by the list methods, so
            // "lun_42" becomes "42". Replace removes every occurrence, not only a leading one.
            lunId = lunId.Replace("lun_", "");
            
            String url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/lun/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], lunId);
            String vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!("".Equals(vstoreId) || "0".Equals(vstoreId)))
            {
                url = String.Format("{0}?vstoreId={1}", url, vstoreId);
            }
            String resultStr = _client.SendRequest(url, null, "GET");
            JObject result = JsonConvert.DeserializeObject<JObject>(resultStr);
            int returnCode = System.Convert.ToInt32(result["error"]["code"].ToString());

            // Here data is a single object rather than an array. The device ID from
            // tokenSnForDevices fills the fourth HwLun argument, where the list methods pass the
            // host ID or an empty string.
            if (returnCode == 0 && result["data"] != null)
            {
                //声明LUN
                hwLun = new HwLun(result["data"]["NAME"].ToString(), result["data"]["ID"].ToString(), UInt64.Parse(result["data"]["CAPACITY"].ToString()) * 512ul, _client.tokenSnForDevices[_hostName]["deviceId"], result["data"]["ALLOCTYPE"].ToString(), result["data"]["HEALTHSTATUS"].ToString(), result["data"]["RUNNINGSTATUS"].ToString(), result["data"]["PARENTID"].ToString(), "lun_" + result["data"]["ID"].ToString(), result["data"]["WWN"].ToString());
            }
            else
            {
                if (returnCode != 0)
                {
                    _logger.Error("Galvorio_log: Get lun by id failed with error code : " + result["error"]["code"]?.ToString()
                        + " error message : " + result["error"]["description"]?.ToString());
                }
            }
            return hwLun;
        }

        /**
         * 查询所有LUN
         */
        public List<HwLun> getAllLuns(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            // Uses the same paging and stop rules as getAllLunsByHost over the device's whole LUN
            // list. The query filters on SUBTYPE 0, and an empty string is passed as the fourth
            // HwLun argument.
            List<HwLun> lunList = new List<HwLun>();
            for (int i = 0; true; i++)
            {
                string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lun?range=[{3}-{4}]&filter=SUBTYPE::0", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], i * HwConstants.PAGE_STEP, (i + 1) * HwConstants.PAGE_STEP);
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                if (!("".Equals(vstoreId) || "0".Equals(vstoreId)))
                {
                    url = string.Format("{0}&vstoreId={1}", url, vstoreId);
                }
                string resultStr = _client.SendRequest(url, null, "GET");
                JObject result = JsonConvert.DeserializeObject<JObject>(resultStr);
                int returnCode = System.Convert.ToInt32(result["error"]["code"].ToString());

                if (returnCode == 0 && result["data"] != null)
                {
                    var lunResultArray = result["data"].ToArray();
                    int resultSize = lunResultArray.Length;
                    _logger.Message(EStoragePluginLogLevels.SPLL_CloudPlugin, "Galvorio_log: Current query result size of lun list : " + resultSize);
                    if (resultSize > 0 && resultSize <= HwConstants.PAGE_STEP)
                    {
                        //声明LUN
                        for (int j = 0; j < resultSize; j++)
                        {
                            HwLun lun = new HwLun(result["data"][j]["NAME"].ToString(), result["data"][j]["ID"].ToString(), UInt64.Parse(result["data"][j]["CAPACITY"].ToString()) * 512ul, "", result["data"][j]["ALLOCTYPE"].ToString(), result["data"][j]["HEALTHSTATUS"].ToString(), result["data"][j]["RUNNINGSTATUS"].ToString(), result["data"][j]["PARENTID"].ToString(), "lun_" + result["data"][j]["ID"].ToString(), result["data"][j]["WWN"].ToString());
                            lunList.Add(lun);
                        }
                        if (resultSize != HwConstants.PAGE_STEP)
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
                    if (returnCode != 0)
                    {
                        _logger.Error("Galvorio_log: Get all luns failed with error code : " + result["error"]["code"]?.ToString()
                            + " error message : " + result["error"]["description"]?.ToString());
                    }
                    break;
                }
            }
            return lunList;       
        }

        /// <summary>
        /// Lists the LUNs associated with the object given by associateType and associateId, which
        /// go into the query string as given. It uses the same paging and stop rules as
        /// getAllLunsByHost.
        /// </summary>
        public List<HwLun> associateQueryLun(CGalvorioRESTClient _client, string _hostName, int _port, string associateType, string associateId)
        {
            List<HwLun> lunList = new List<HwLun>();
            for (int i = 0; true; i++)
            {
                string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/lun/associate?range=[{3}-{4}]&ASSOCIATEOBJTYPE={5}&ASSOCIATEOBJID={6}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], i * HwConstants.PAGE_STEP, (i + 1) * HwConstants.PAGE_STEP, associateType, associateId);
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                if (!("".Equals(vstoreId) || "0".Equals(vstoreId)))
                {
                    url = string.Format("{0}&vstoreId={1}", url, vstoreId);
                }
                string resultStr = _client.SendRequest(url, null, "GET");
                JObject result = JsonConvert.DeserializeObject<JObject>(resultStr);
                int returnCode = System.Convert.ToInt32(result["error"]["code"].ToString());

                if (returnCode == 0 && result["data"] != null)
                {
                    var lunResultArray = result["data"].ToArray();
                    int resultSize = lunResultArray.Length;
                    _logger.Message(EStoragePluginLogLevels.SPLL_CloudPlugin, "Galvorio_log: Current query result size of lun list : " + resultSize);
                    if (resultSize > 0 && resultSize <= HwConstants.PAGE_STEP)
                    {
                        //声明LUN
                        for (int j = 0; j < resultSize; j++)
                        {
                            // Only the name and ID go through the constructor, and Size is set
                            // afterwards with the same 512 multiplier. The other fields that the
                            // list methods fill are left unset here.
                            HwLun lun = new HwLun(result["data"][j]["NAME"].ToString(), result["data"][j]["ID"].ToString());
                            lun.Size = UInt64.Parse(result["data"][j]["CAPACITY"].ToString()) * 512ul;
                            lunList.Add(lun);
                        }
                        if (resultSize != HwConstants.PAGE_STEP)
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
                    if (returnCode != 0)
                    {
                        _logger.Error("Galvorio_log: Associate query luns failed with error code : " + result["error"]["code"]?.ToString()
                            + " error message : " + result["error"]["description"]?.ToString());
                    }
                    break;
                }
            }
            return lunList;
        }
    }
}
