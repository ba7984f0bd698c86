/*
 * Manages mapping views on a storage device over REST: listing them, creating one under a
 * generated name, attaching and detaching objects, setting a LUN's host LUN ID, reading one view
 * with its AVAILABLEHOSTLUNIDLIST, and deleting a view. Each call builds its URL from the host,
 * the port and the client's tokenSnForDevices entry, adds vstoreId only when it is neither empty
 * nor "0", and treats error.code 0 as success. deleteMappingView asks HostService and
 * LunGroupService for the host groups and LUN groups on the view, detaches each through
 * removeMappingViewAssociate, then deletes the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Factory;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Internal;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Service
{
    /* 访问视图service */
    public class MappingViewService
    {
        //额外logger类
        private IStoragePluginLogger _logger { get; set; }

        /// <summary>
        /// Leaves _logger unset, while every method below logs through it, including
        /// deleteMappingView, which also passes it to the helper services.
        /// </summary>
        public MappingViewService()
        {
        }

        /**
        * 通过logger类来构造MappingViewService
        */
        public MappingViewService(IStoragePluginLogger logger)
        {
            this._logger = logger;
        }

        /*
        * 查询所有访问视图
        */
        public List<HwMappingView> getAllMappingViews(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            // Pages through all mapping views the same way as the LUN list queries. Page i
            // requests [i*PAGE_STEP-(i+1)*PAGE_STEP] and a full page triggers the next request. A
            // short, empty or oversized page, null data or a non-zero code stops the loop. Each
            // view keeps only its NAME and ID.
            List<HwMappingView> mappingViewList = new List<HwMappingView>();
            for (int i = 0; true; i++)
            {
                string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/mappingview?range=[{3}-{4}]", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], i * HwConstants.PAGE_STEP, (i + 1) * HwConstants.PAGE_STEP);
                string vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                // '&' joins the vstore parameter because range already opened the query string,
                // while the single-object URLs below use '?'.
                if (!("".Equals(vstoreId) || "0".Equals(vstoreId)))
                {
                    url = string.Format("{0}&vstoreId={1}", url, vstoreId);
                }
                string resultStr = _client.SendRequest(url, null, "GET");
                JObject result = JsonConvert.DeserializeObject<JObject>(resultStr);
                int returnCode = System.Convert.ToInt32(result["error"]["code"].ToString());

                if (returnCode == 0 && result["data"] != null)
                {
                    var mappingViewResultArray = result["data"].ToArray();
                    int resultSize = mappingViewResultArray.Length;
                    _logger.Message(EStoragePluginLogLevels.SPLL_CloudPlugin, "Galvorio_log: Current query result size of mapping view list : " + resultSize);
                    // An oversized page stops paging without adding any of its entries.
                    if (resultSize > 0 && resultSize <= HwConstants.PAGE_STEP)
                    {
                        //声明Map View
                        for (int j = 0; j < resultSize; j++)
                        {
                            HwMappingView mappingView = new HwMappingView(result["data"][j]["NAME"].ToString(), result["data"][j]["ID"].ToString());
                            mappingViewList.Add(mappingView);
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
                    // A zero code with null data ends the loop silently, and only a non-zero code
                    // is logged. Views from earlier pages are still returned.
                    if (returnCode != 0)
                    {
                        _logger.Error("Galvorio_log: Get all mapping views failed with error code : " + result["error"]["code"]?.ToString()
                            + " error message : " + result["error"]["description"]?.ToString());
                    }
                    break;
                }
            }
            return mappingViewList;
        }

        /// <summary>
        /// Lists the mapping views associated with the object named by assoiateType and assoiateId,
        /// with the same paging and stop rules as getAllMappingViews. Both values go into the query
        /// string as given.
        /// </summary>
        public List<HwMappingView> assoiateQueryMappingView(CGalvorioRESTClient _client, string _hostName, int _port, string assoiateType, string assoiateId)
        {
            List<HwMappingView> mappingViewList = new List<HwMappingView>();
            for (int i = 0; true; i++)
            {
                String url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/mappingview/associate?range=[{3}-{4}]&ASSOCIATEOBJTYPE={5}&ASSOCIATEOBJID={6}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], i * HwConstants.PAGE_STEP, (i + 1) * HwConstants.PAGE_STEP, assoiateType, assoiateId);
                String vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
                if (!("".Equals(vstoreId) || "0".Equals(vstoreId)))
                {
                    url = String.Format("{0}&vstoreId={1}", url, vstoreId);
                }
                String resultStr = _client.SendRequest(url, null, "GET");
                JObject result = JsonConvert.DeserializeObject<JObject>(resultStr);
                int returnCode = System.Convert.ToInt32(result["error"]["code"].ToString());
                if (returnCode == 0 && result["data"] != null)
                {
                    var mappingViewResultArray = result["data"].ToArray();
                    int resultSize = mappingViewResultArray.Length;
                    _logger.Message(EStoragePluginLogLevels.SPLL_CloudPlugin, "Galvorio_log: Current query result size of mapping view list : " + resultSize);
                    if (resultSize > 0 && resultSize <= HwConstants.PAGE_STEP)
                    {
                        //声明Map View
                        for (int j = 0; j < resultSize; j++)
                        {
                            HwMappingView mappingView = new HwMappingView(result["data"][j]["NAME"].ToString(), result["data"][j]["ID"].ToString());
                            mappingViewList.Add(mappingView);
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
                        _logger.Error("Galvorio_log: Get all mapping views failed with error code : " + result["error"]["code"]?.ToString()
                            + " error message : " + result["error"]["description"]?.ToString());
                    }
                    break;
                }
            }
            return mappingViewList;
        }

        /**创建访问视图*/

        public HwMappingView createMappingView(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            // Stays null unless the device answers with code 0, so callers must check for null
            // before using the view.
            HwMappingView mappingView = null;

            //创建访问视图名称
            string mapViewId = "HwCylenoMapView_" + Guid.NewGuid().ToString("N").Trim();
            // The prefix is 16 characters and the GUID in "N" format is 32, so keeping 31
            // characters leaves 15 hex digits of randomness and keeps the name at 31 characters.
            string mapViewName = mapViewId.Substring(0, 31).Trim();

            //创建访问视图数据
            StringBuilder paramSB = new StringBuilder("{\"NAME\":\"");
            // The name is put into the JSON without escaping, which holds because it contains only
            // the prefix letters, an underscore and hex digits.
            paramSB.Append(mapViewName);
            paramSB.Append("\",\"DESCRIPTION\":\"\"}");

            //发送访问视图请求
            string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/mappingview", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            String vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!("".Equals(vstoreId) || "0".Equals(vstoreId)))
            {
                url = String.Format("{0}?vstoreId={1}", url, vstoreId);
            }
            // The POST body carries only the name and an empty description, and the view's ID is
            // read back from the response.
            string resultStr = _client.SendRequest(url, paramSB.ToString(), "POST");

            //解析创建访问视图请求返回的结果
            JObject result = JsonConvert.DeserializeObject<JObject>(resultStr);
            int returnCode = System.Convert.ToInt32(result["error"]["code"].ToString());

            if (returnCode == 0)
            {
                // The returned view is built from the NAME and ID in the response data, not from
                // the local name.
                mappingView = new HwMappingView(result["data"]["NAME"].ToString(), result["data"]["ID"].ToString());
            }
            else
            {
                _logger.Error("Galvorio_log: Create mapping view failed with error code : " + result["error"]["code"]?.ToString() 
                    + " error message : " + result["error"]["description"]?.ToString());
            }
            return mappingView;
        }

        /** 创建访问视图关联
         *  @associateType: iscsi - 214, lun - 11, lungroup - 256, snapshot - 27, Fc porthole - 212, fc initiator - 223, host group - 14, host - 21
         *  @associateId    创建关联对象Id
         *  @mappingViewId  访问视图Id
         */

        public Boolean createMappingViewAssociate(CGalvorioRESTClient _client, string _hostName, int _port, String associateType, string associateId, string mappingViewId)
        {
            // mappingview访问关联 https://192.168.1.10/deviceManager/rest/xxx/mappingview/create_associate  PUT
            Boolean isSuccess = false;

            // Builds {"ID":"<view>", "ASSOCIATEOBJID":"<object>","ASSOCIATEOBJTYPE":<type>}. The
            // type is written without quotes, so associateType must be plain digits for the body
            // to stay valid JSON. For example, view "7", object "3" and type "256" give {"ID":"7",
            // "ASSOCIATEOBJID":"3","ASSOCIATEOBJTYPE":256}.
            StringBuilder mapViewPairDataSB = new StringBuilder("{\"ID\":\"");
            mapViewPairDataSB.Append(mappingViewId);
            mapViewPairDataSB.Append("\", \"ASSOCIATEOBJID\":\"");
            mapViewPairDataSB.Append(associateId);
            mapViewPairDataSB.Append("\",\"ASSOCIATEOBJTYPE\":");
            mapViewPairDataSB.Append(associateType);
            mapViewPairDataSB.Append("}");

            //发送访问视图关联请求
            string urlPair = string.Format("https://{0}:{1}/deviceManager/rest/{2}/mappingview/create_associate", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            String vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!("".Equals(vstoreId) || "0".Equals(vstoreId)))
            {
                urlPair = String.Format("{0}?vstoreId={1}", urlPair, vstoreId);
            }
            // The caller gets only true or false, and on failure the device's code and description
            // are written to the log.
            string mapResultStr = _client.SendRequest(urlPair, mapViewPairDataSB.ToString(), "PUT");

            //解析创建访问视图请求返回的结果
            JObject result = JsonConvert.DeserializeObject<JObject>(mapResultStr);
            int returnCode = System.Convert.ToInt32(result["error"]["code"].ToString());

            if (returnCode == 0)
            {
                isSuccess = true;
            }
            else
            {
                _logger.Error("Galvorio_log: Create mapping view associate failed with error code : " + result["error"]["code"]?.ToString()
                    + " error message : " + result["error"]["description"]?.ToString());
            }
            return isSuccess;
        }

        /**删除访问视图Mapping View*/

        public Boolean deleteMappingView(CGalvorioRESTClient _client, string _hostName, int _port, String mappingViewId)
        {
            // Detaches host groups first, then LUN groups, and only then sends the DELETE. The
            // result reflects only the DELETE, because the detach calls' return values are not
            // checked.
            Boolean isSuccess = false;

            //首先删除Mapping view下的host group
            List<HwHostGroup> hostGroupList = SingletonContainer.Instance().getSingleton<HostService>(_logger).associateQueryHostGroup(_client, _hostName, _port, HwConstants.REST_TYPE_MAPPING_VIEW, mappingViewId);
            foreach (HwHostGroup hostGroupItem in hostGroupList)
            {
                // removeMappingViewAssociate takes the view ID before the type and object, an
                // order that differs from createMappingViewAssociate.
                removeMappingViewAssociate(_client, _hostName, _port, mappingViewId, HwConstants.REST_TYPE_HOST_GROUP, hostGroupItem.ID); 
            }

            List<HwLunGroup> lunGroupList = SingletonContainer.Instance().getSingleton<LunGroupService>(_logger).assoiateQueryLungroup(_client, _hostName, _port, HwConstants.REST_TYPE_MAPPING_VIEW, mappingViewId);
            foreach (HwLunGroup lunGroupItem in lunGroupList)
            {
                removeMappingViewAssociate(_client, _hostName, _port, mappingViewId, HwConstants.REST_TYPE_LUN_GROUP, lunGroupItem.ID);
            }

            //发送删除请求
            string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/mappingview/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], mappingViewId);
            String vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!("".Equals(vstoreId) || "0".Equals(vstoreId)))
            {
                url = String.Format("{0}?vstoreId={1}", url, vstoreId);
            }
            // The DELETE is sent with an empty JSON object as its body, and the view ID travels in
            // the path.
            string resultStr = _client.SendRequest(url, "{}", "DELETE");

            //解析请求返回的结果
            JObject result = JsonConvert.DeserializeObject<JObject>(resultStr);
            int returnCode = System.Convert.ToInt32(result["error"]["code"].ToString());

            if (returnCode == 0)
            {
                _logger.Message(EStoragePluginLogLevels.SPLL_CloudPlugin, "Galvorio_log: The MappingView (ID : " + mappingViewId + " ) is deleted.");
                isSuccess = true;
            }
            else
            {
                _logger.Error("Galvorio_log: Delete MappingView (ID : " + mappingViewId + " ) failed with error code : " + result["error"]["code"]?.ToString()
                    + " error message : " + result["error"]["description"]?.ToString());
            }

            return isSuccess;
        }

        /** 删除访问视图关联
         *  @associateType: iscsi - 214, lun - 11, lungroup - 256, snapshot - 27, Fc porthole - 212, fc initiator - 223, 
         *  @associateId    创建关联对象Id
         *  @mappingViewId  访问视图Id
         */

        public Boolean removeMappingViewAssociate(CGalvorioRESTClient _client, string _hostName, int _port, String mappingViewId, String associateType, string associateId)
        {
            // mappingview访问关联 https://192.168.1.10/deviceManager/rest/xxx/mappingview/remove_associate  PUT
            Boolean isSuccess = false;

            // Uses the same body shape and unquoted type as createMappingViewAssociate, sent to
            // remove_associate, with parameters in the order view, type, object.
            StringBuilder mapViewPairDataSB = new StringBuilder("{\"ID\":\"");
            mapViewPairDataSB.Append(mappingViewId);
            mapViewPairDataSB.Append("\", \"ASSOCIATEOBJID\":\"");
            mapViewPairDataSB.Append(associateId);
            mapViewPairDataSB.Append("\",\"ASSOCIATEOBJTYPE\":");
            mapViewPairDataSB.Append(associateType);
            mapViewPairDataSB.Append("}");

            //发送访问视图关联请求
            string urlPair = string.Format("https://{0}:{1}/deviceManager/rest/{2}/mappingview/remove_associate", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            String vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!("".Equals(vstoreId) || "0".Equals(vstoreId)))
            {
                urlPair = String.Format("{0}?vstoreId={1}", urlPair, vstoreId);
            }
            string mapResultStr = _client.SendRequest(urlPair, mapViewPairDataSB.ToString(), "PUT");

            //解析创建访问视图请求返回的结果
            JObject result = JsonConvert.DeserializeObject<JObject>(mapResultStr);
            int returnCode = System.Convert.ToInt32(result["error"]["code"].ToString());

            if (returnCode == 0)
            {
                isSuccess = true;
            }
            else
            {
                _logger.Error("Galvorio_log: Remove mapping view associate failed with error code : " + result["error"]["code"]?.ToString()
                    + " error message : " + result["error"]["description"]?.ToString());
            }
            return isSuccess;
        }

        /*Modify the LUN's maping host lun id to specific value*/
        public Boolean modifyHostLunId(CGalvorioRESTClient _client, string _hostName, int _port, string mappingViewId, string associateObjId, int hostLunId, string associateObjType)
        {
           // Sets one LUN's host LUN ID within a view by a PUT to the view's own URL. With view
           // "3", object "12", type "11" and hostLunId 5, the body is {"ID":"3",
           // "TYPE":245,"ASSOCIATEOBJID":"12","ASSOCIATEOBJTYPE":11,"ASSOCIATEMETADATA":[{"LUNID":"12","hostLUNId":"5"}]}.
           Boolean isSuccess = false;
           StringBuilder mapViewHostParamSB = new StringBuilder("{\"ID\":\"");
           mapViewHostParamSB.Append(mappingViewId);
           mapViewHostParamSB.Append("\", \"TYPE\":245,");
           mapViewHostParamSB.Append("\"ASSOCIATEOBJID\":\"");
           mapViewHostParamSB.Append(associateObjId);
           mapViewHostParamSB.Append("\",\"ASSOCIATEOBJTYPE\":");
           mapViewHostParamSB.Append(associateObjType);
           mapViewHostParamSB.Append(",\"ASSOCIATEMETADATA\":[{\"LUNID\":\"");
           // associateObjId is reused as LUNID, so it must be the LUN's own ID. The integer
           // hostLunId is written inside quotes as text.
           mapViewHostParamSB.Append(associateObjId);
           mapViewHostParamSB.Append("\",\"hostLUNId\":\"");
           mapViewHostParamSB.Append(hostLunId);
           mapViewHostParamSB.Append("\"}]}");
           
           //发送添加mapping view关联[host group]请求
           string urlMapHost = string.Format("https://{0}:{1}/deviceManager/rest/{2}/mappingview/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], mappingViewId);
           String vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
           if (!("".Equals(vstoreId) || "0".Equals(vstoreId)))
           {
               urlMapHost = String.Format("{0}?vstoreId={1}", urlMapHost, vstoreId);
           }
           string mapHostResultStr =_client.SendRequest(urlMapHost, mapViewHostParamSB.ToString(), "PUT");

           //解析添加mapping view关联请求返回的结果
           JObject result = JsonConvert.DeserializeObject<JObject>(mapHostResultStr);
           int returnCode = System.Convert.ToInt32(result["error"]["code"].ToString());

           if (returnCode == 0)
           {
               isSuccess = true;
           }
           else
           {
               _logger.Error("Galvorio_log: Remove mapping view associate failed with error code : " + result["error"]["code"]?.ToString()
                   + " error message : " + result["error"]["description"]?.ToString());
           }
           return isSuccess;
        }

        /**根据Id查询访问视图*/
        public HwMappingView GetMappingViewById(CGalvorioRESTClient _client, string _hostName, int _port, String mappingViewId)
        {
            // Stays null when the code is non-zero or data is missing, and only the former is
            // logged. On success the view's AvailableHostLUNIdList is also filled from
            // AVAILABLEHOSTLUNIDLIST.
            HwMappingView hwMappingView = null;
            String url = String.Format("https://{0}:{1}/deviceManager/rest/{2}/mappingview/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], mappingViewId);
            String vstoreId = _client.tokenSnForDevices[_hostName]["vstoreId"];
            if (!("".Equals(vstoreId) || "0".Equals(vstoreId)))
            {
                url = String.Format("{0}?vstoreId={1}", url, vstoreId);
            }
            String resultStr = _client.SendRequest(url, null, "GET");
            JObject result = JsonConvert.DeserializeObject<JObject>(resultStr);
            int returnCode = System.Convert.ToInt32(result["error"]["code"].ToString());

            if (returnCode == 0 && result["data"] != null)
            {
                //声明mapping view
                hwMappingView = new HwMappingView(result["data"]["NAME"].ToString(), result["data"]["ID"].ToString());
                // The raw text is logged before parsing, so a list that makes StrToInt throw still
                // appears in the log. When the field is a JSON array, its ToString text is
                // indented with line breaks, which the comma split leaves around each number and
                // Int32.Parse ignores.
                _logger.Message(EStoragePluginLogLevels.SPLL_CloudPlugin, "Galvorio_log: available host lun id list: " + result["data"]["AVAILABLEHOSTLUNIDLIST"].ToString());
                // The JSON array text is stripped of brackets and split on commas, so "[1,2,3]"
                // becomes {1,2,3} and an empty array "[]" becomes an empty list.
                hwMappingView.AvailableHostLUNIdList = Array.ConvertAll<String, Int32>(result["data"]["AVAILABLEHOSTLUNIDLIST"].ToString().Replace("[", "").Replace("]", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), this.StrToInt);

            }
            else
            {
                if (returnCode != 0)
                {
                    // The code and description tokens are passed straight to String.Format, so a
                    // missing description prints as blank.
                    _logger.Error(String.Format("Galvorio_log: Get mapping view by id failed with error code : {0} error message : {1}", result["error"]["code"],result["error"]["description"]));
                }
            }
            return hwMappingView;
        }

        /// <summary>
        /// Serves as the converter for Array.ConvertAll above. Int32.Parse accepts surrounding
        /// whitespace and a sign, but throws on other text or on values outside the Int32 range,
        /// which fails the whole GetMappingViewById call.
        /// </summary>
        private int StrToInt(String str)
        {
            return Int32.Parse(str);
        }
    }
}
