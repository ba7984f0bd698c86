/*
 * Reads system facts from the array's device manager REST API: product model and versions, the
 * logged-in user name and a vStore's name. Each method builds an https URL from the host, the port
 * and the deviceId held in the client's tokenSnForDevices entry for that host, so that entry must
 * already exist. Each then sends a GET and reads the JSON error.code. A zero code with a data
 * section yields the values; a nonzero code is logged, and an empty result is returned.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Internal;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Model;
using Cyleno.Backup.PublicStoragePlugin.Interaction;


namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Service
{
    public class SystemService
    {
        /// <summary>
        /// Receives the failure messages of every method in this class.
        /// </summary>
        private readonly IStoragePluginLogger _logger;

        public SystemService()
        {
        }

        public SystemService(IStoragePluginLogger logger)
        {
            _logger = logger;
        }

        public Dictionary<string, string> GetSystemInfo(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            Dictionary<string, string> systemDic = new Dictionary<string, string>();
            string systemUrl = string.Format("https://{0}:{1}/deviceManager/rest/{2}/system/", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string systemInfoResponse = _client.SendRequest(systemUrl, null, "GET");
            JObject systemJson = JsonConvert.DeserializeObject<JObject>(systemInfoResponse);

            // The response must contain error.code; a body without it throws before any check.
            int code = Convert.ToInt32(systemJson["error"]["code"].ToString());

            // A zero code without a data section matches neither branch and returns an empty
            // dictionary without logging.
            if (code == 0 && systemJson["data"] != null)
            {
                // The product model is stored as is, while the two version strings are trimmed of
                // surrounding whitespace.
                systemDic.Add("PRODUCTMODE", systemJson["data"]["PRODUCTMODE"].ToString());
                systemDic.Add("PRODUCTVERSION", systemJson["data"]["PRODUCTVERSION"].ToString().Trim());
                systemDic.Add("patchVersion", systemJson["data"]["patchVersion"].ToString().Trim());
            }
            else if (code != 0)
            {
                // The ?. operators let a missing code or description print as empty text instead
                // of throwing.
                _logger.Error(
                    "Galvorio_log: Get system info failed with error code : " + systemJson["error"]["code"]?.ToString() +
                    " error message : " + systemJson["error"]["description"]?.ToString());
            }

            return systemDic;
        }

        public string GetLoginUserName(CGalvorioRESTClient _client, string _hostName, int _port)
        {
            // An empty string is returned both for a failed call and for a response with no data
            // section.
            string userName = "";
            string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/server/loginInfo", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"]);
            string result = _client.SendRequest(url, null, "GET");
            JObject json = JsonConvert.DeserializeObject<JObject>(result);

            int code = Convert.ToInt32(json["error"]["code"].ToString());
            
            if (code == 0 && json["data"] != null)
            {
                userName = json["data"]["username"].ToString();
            }
            else if (code != 0)
            {
                _logger.Error(
                    "Galvorio_log: Get user name failed with error code : " + json["error"]["code"]?.ToString() +
                    " error message : " + json["error"]["description"]?.ToString());
            }

            return userName;
        }

        public string GetVstoreName(CGalvorioRESTClient _client, string _hostName, int _port, string vStoreId)
        {
            string vStoreName = "";
            // vStoreId becomes the last path segment of the vstore resource.
            string url = string.Format("https://{0}:{1}/deviceManager/rest/{2}/vstore/{3}", _hostName, _port, _client.tokenSnForDevices[_hostName]["deviceId"], vStoreId);
            string result = _client.SendRequest(url, null, "GET");
            JObject json = JsonConvert.DeserializeObject<JObject>(result);

            int code = Convert.ToInt32(json["error"]["code"].ToString());

            if (code == 0 && json["data"] != null)
            {
                vStoreName = json["data"]["NAME"].ToString();
            }
            else if (code != 0)
            {
                _logger.Error(
                    "Galvorio_log: Get vStore name failed with error code : " + json["error"]["code"]?.ToString() +
                    " error message : " + json["error"]["description"]?.ToString());
            }

            return vStoreName;
        }
    }
}
