/*
 * Talks to a storage array's REST management interface over HTTPS, keeping one session per host
 * name. The constructor logs in, storing the returned token, device id and vstore id in
 * tokenSnForDevices, and the response cookies in cookiesForDevice. Later calls read both by
 * _hostName. SendRequest is the normal entry: it runs a keep-alive query, logs in again if that
 * fails, sends through DoSendRequest, and logs in again after authentication-type error codes.
 * Dispose deletes the session on the device. Both dictionaries are plain Dictionary instances with
 * no locking.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils;
using System.Net;
using System.IO;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Internal
{
    public sealed class CGalvorioRESTClient : IDisposable
    {
        #region fields

        /// <summary>
        /// 主机名
        /// </summary>
        String _hostName;

        /// <summary>
        /// 端口
        /// </summary>
        int _port;

        /// <summary>
        /// 证书
        /// </summary>
        IStorageCredentials _credentials;

        /// <summary>
        /// 日志工具类
        /// </summary>
        IStoragePluginLogger _logger;

        /// <summary>
        /// 存储设备令牌和连接
        /// </summary>
        public Dictionary<String, Dictionary<String, String>> tokenSnForDevices = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// 会话id
        /// </summary>
        public Dictionary<String, CookieCollection> cookiesForDevice = new Dictionary<string, CookieCollection>();

        #endregion

        #region constructors

        public CGalvorioRESTClient(String hostname, int port, IStorageCredentials credentials, IStoragePluginLogger logger)
        {
            _hostName = hostname;
            _port = port;
            _credentials = credentials;
            _logger = logger;

            //判断该设备是否登录上，登录了就直接使用登陆返回的Token和连接，没登录就获取Token
            if ((tokenSnForDevices.ContainsKey(hostname)) && (!cookiesForDevice[hostname][0].Value.Contains("null")))
            {
                // This branch runs when a token entry for the host exists and the first stored
                // cookie's value does not contain "null". It only logs the stored device id and
                // cookie name.
                _logger.Message(EStoragePluginLogLevels.DebugAlways, "Galvorio_log: Already get iBaseToken, deviceId and session: "
                    + tokenSnForDevices[_hostName]["deviceId"].ToString() + " " + cookiesForDevice[_hostName][0].Name + " ");
            }
            else
            {
                _logger.Message(EStoragePluginLogLevels.DebugAlways, "Galvorio_log: Create connection......");
                string url = string.Format("https://{0}:{1}/deviceManager/rest/xxxxx/sessions", hostname, port);

                // Login runs before Add, so a failed login throws CStorageException and leaves no
                // entry. Add throws ArgumentException if the host key is already present.
                tokenSnForDevices.Add(hostname, Login(url, credentials));
            }


        }

        #endregion

        #region IDisposalbe definitions

        /// <summary>
        /// logout
        /// </summary>
        public void Dispose()
        {
            // With no host or credentials, Dispose logs and returns without contacting the device.
            if ((_hostName == null) || (_credentials == null))
            {
                _logger.Message(EStoragePluginLogLevels.DebugAlways, "Galvorio_log: Logout parameter is null.");
                return;
            }

            // Building this URL requires a token entry for the host; without one the indexer
            // throws KeyNotFoundException.
            string deviceIdUrl = String.Format("https://{0}:{1}/deviceManager/rest/{2}/sessions", _hostName, _port, tokenSnForDevices[_hostName]["deviceId"]);

            // LogoutSendRequest skips the keep-alive and relogin steps of SendRequest, so logging
            // out never starts a new login.
            var html = LogoutSendRequest(deviceIdUrl, null, "DELETE");
            var response = JsonConvert.DeserializeObject<JObject>(html);
            int errorCode = Convert.ToInt32(response["error"]["code"].ToString());
            // A nonzero code is only logged; Dispose does not throw on a failed logout.
            if (errorCode != 0)
            {
                _logger.Message(EStoragePluginLogLevels.DebugAlways, "Galvorio_log: Logout from device failed!");
            }
            else
            {
                _logger.Message(EStoragePluginLogLevels.Message, "Galvorio_log: Logout from device success.");
            }

        }
        #endregion

        #region iStorageConnection members

        /// <summary>
        /// relogin if Exceptional abort
        /// </summary>
        /// <param name="errorCode"></param>
        public void CheckIfNeedLogin(int errorCode)
        {
            // Only -401 triggers a relogin here, while SendRequest also reacts to 401 and
            // ±1077949069. A relogin replaces the token entry and, through DoLogin, the host's
            // cookies.
            if (errorCode == -401)
            {
                string authURL = string.Format("https://{0}:{1}/deviceManager/rest/xxxxx/sessions", _hostName, _port);
                tokenSnForDevices[_hostName] = Login(authURL, _credentials);
            }
        }

        /// <summary>
        /// 发送请求方法
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postData">参数</param>
        /// <param name="requestType">GET/POST</param>
        /// <returns></returns>
        public String SendRequest(String url, String postData, String requestType)
        {
            _logger.Message(EStoragePluginLogLevels.DebugAlways, String.Format("Galvorio_log: Request url is : {0} post Data is : {1} requestType : {2}", url, postData, requestType));

            //存储设备保活检查
            if (!keeplive())
            {
                // keeplive returns false on an empty body or a nonzero error code. A fresh login
                // then replaces the token and cookies before the request is sent, so every
                // SendRequest costs one extra GET beforehand.
                _logger.Message(EStoragePluginLogLevels.DebugAlways, "Galvorio_log: Request session is already logout, need relogin.");
                string authURL = string.Format("https://{0}:{1}/deviceManager/rest/xxxxx/sessions", _hostName, _port);
                tokenSnForDevices[_hostName] = Login(authURL, _credentials);
            }

            String html = DoSendRequest(url, postData, requestType);
            // The body must be JSON with an error.code field; otherwise parsing or the null
            // indexer throws.
            JObject objJson = JsonConvert.DeserializeObject<JObject>(html);
            int errorCode = Convert.ToInt32(objJson["error"]["code"].ToString());
            // Example: a body {"error":{"code":-401}} gives errorCode -401, so the client logs in
            // again. The failing html is still returned, so the caller sees the error and must
            // resend the request itself to use the new session.
            if (errorCode == -401 || errorCode == 401
                || errorCode == -1077949069 || errorCode == 1077949069)
            {
                _logger.Message(
                     EStoragePluginLogLevels.DebugAlways, "Galvorio_log: Request response failed with error code : " + objJson["error"]["code"]?.ToString()
                    + " error message : " + objJson["error"]["description"]?.ToString() + " Need relogin.");
                string authURL = string.Format("https://{0}:{1}/deviceManager/rest/xxxxx/sessions", _hostName, _port);
                tokenSnForDevices[_hostName] = Login(authURL, _credentials);
            }
            return html;
        }

        /// <summary>
        /// 发送logout请求方法
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postData">参数</param>
        /// <param name="requestType">GET/POST</param>
        /// <returns></returns>
        public String LogoutSendRequest(String url, String postData, String requestType)
        {
            _logger.Message(EStoragePluginLogLevels.DebugAlways, String.Format("Galvorio_log: Request url is : {0} post Data is : {1} requestType : {2}", url, postData, requestType));
            // This requires both a token entry and at least one stored cookie for the host, or the
            // indexers throw.
            _logger.Message(EStoragePluginLogLevels.DebugAlways, "Galvorio_log: Logout iBaseToken, deviceId and session: "
                + tokenSnForDevices[_hostName]["deviceId"].ToString() + " " + cookiesForDevice[_hostName][0].Name + " ");
            return DoSendRequest(url, postData, requestType);
        }


        /// <summary>
        /// 访问存储设备
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public String DoSendRequest(String url, String postData, String requestType)
        {
            CookieCollection cookies = null;
            // Stored cookies and a non-empty token are attached when present. Either may be null,
            // for example for a host that has no entries yet.
            if (cookiesForDevice.ContainsKey(_hostName))
            {
                cookies = cookiesForDevice[_hostName];
            }
            String iBaseToken = null;
            if (tokenSnForDevices.ContainsKey(_hostName) && tokenSnForDevices[_hostName].ContainsKey("iBaseToken") && !tokenSnForDevices[_hostName]["iBaseToken"].Equals(""))
            {
                iBaseToken = tokenSnForDevices[_hostName]["iBaseToken"];
            }

            HttpWebResponse resp = null;
            // Only the exact string "GET" uses the GET helper. POST, PUT and DELETE all go through
            // CreatePostHttpResponse, which receives requestType as the method.
            if (requestType.Equals("GET"))
            {
                resp = HttpWebUtil.CreateGetHttpResponse(url, null, null, cookies, iBaseToken);
            }
            else
            {
                resp = HttpWebUtil.CreatePostHttpResponse(url, postData, null, null, System.Text.Encoding.UTF8, cookies, iBaseToken, requestType);
            }
            // 记录save cookie
            if (!cookiesForDevice.ContainsKey(_hostName))
            {
                // Cookies are stored only when none exist for the host, so responses here never
                // replace the session cookies that DoLogin stored.
                cookiesForDevice.Add(_hostName, resp.Cookies);
            }

            // 获取返回数据
            System.IO.Stream stream = resp.GetResponseStream();
            string dataStr = string.Empty;
            // The reader consumes the whole body as text; disposing it also disposes the response
            // stream.
            using (StreamReader sr = new StreamReader(stream))
            {
                dataStr = sr.ReadToEnd();
            }

            return dataStr;
        }

        /// <summary>
        /// 访问存储设备进行登录
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public String DoLogin(String url, String postData, String requestType)
        {
            // Unlike DoSendRequest, this call passes no cookies and no token, so nothing stored
            // for the host is sent with the login.
            HttpWebResponse resp = HttpWebUtil.CreatePostHttpResponse(url, postData, null, null, System.Text.Encoding.UTF8, null, null, requestType);
            // 记录cookie
            if (!cookiesForDevice.ContainsKey(_hostName))
            {
                cookiesForDevice.Add(_hostName, resp.Cookies);
            }
            else
            {
                // Every login overwrites the host's cookies, which is how a relogin hands
                // DoSendRequest the new session's cookies.
                cookiesForDevice[_hostName] = resp.Cookies;
            }
            foreach (Cookie cookie in resp.Cookies)
            {
                // Only cookie names are logged, not their values.
                _logger.Message(EStoragePluginLogLevels.DebugAlways, "Galvorio_log: Received " + cookie.Name);

            }

            // 获取返回数据
            Stream stream = resp.GetResponseStream();
            string dataStr = string.Empty;
            using (StreamReader sr = new StreamReader(stream))
            {
                dataStr = sr.ReadToEnd();
            }

            return dataStr;
        }

        /// <summary>
        /// session保活检查
        /// </summary>
        /// <returns></returns>
        private bool keeplive()
        {
            //存储设备连接检查URL
            string loginInfoUrl = string.Format(
                 "https://{0}:{1}/deviceManager/rest/{2}/server/loginInfo", _hostName, _port, tokenSnForDevices[_hostName]["deviceId"].ToString());
            // This calls DoSendRequest directly, because SendRequest itself calls keeplive. It
            // needs a deviceId entry from an earlier login, or the indexer throws.
            var messages = DoSendRequest(loginInfoUrl, null, "GET");
            // An empty body counts as a lost session, the same as a nonzero error code.
            if (messages == string.Empty)
            {
                return false;
            }
            var response = JsonConvert.DeserializeObject<JObject>(messages);
            int errorCode = Convert.ToInt32(response["error"]["code"].ToString());
            if (errorCode == 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// login
        /// </summary>
        /// <param name="url"></param>
        /// <param name="credentials"></param>
        /// <returns></returns>
        private Dictionary<String, String> Login(string url, IStorageCredentials credentials)
        {
            _logger.Message(EStoragePluginLogLevels.DebugAlways, "Galvorio_log: Make HTTP header with credentials");
            _logger.Message(EStoragePluginLogLevels.DebugAlways, "Galvorio_log: Call WebRequest, get connection token");
            _logger.Message(EStoragePluginLogLevels.DebugAlways, "Galvorio_log: Save connection token");

            Dictionary<String, String> deviceParam = new Dictionary<String, String>();
            Dictionary<String, String> loginData = new Dictionary<String, String>();
            loginData.Add("username", credentials.Username);
            loginData.Add("password", credentials.Password);
            // Example: user "u" and password "p" serialize to
            // {"username":"u","password":"p","scope":"0"}.
            loginData.Add("scope", "0");

            String postData = JsonConvert.SerializeObject(loginData);

            var messages = DoLogin(url, postData, "POST");

            if (messages != string.Empty)
            {
                _logger.Message(EStoragePluginLogLevels.DebugAlways, "Galvorio_log: Received the request result.");
                var response = JsonConvert.DeserializeObject<JObject>(messages);
                int errorCode = Convert.ToInt32(response["error"]["code"].ToString());
                if (errorCode == 0)
                {
                    _logger.Message(EStoragePluginLogLevels.DebugAlways, "Galvorio_log: Received iBaseToken.");
                    _logger.Message(EStoragePluginLogLevels.DebugAlways, "Galvorio_log: Received deviceId :" + response["data"]["deviceid"].ToString());
                    deviceParam.Add("iBaseToken", response["data"]["iBaseToken"].ToString());
                    // The response field is named "deviceid" but is stored under the key
                    // "deviceId", which the URL builders read.
                    deviceParam.Add("deviceId", response["data"]["deviceid"].ToString());
                    // vstoreId is optional: a missing value becomes an empty string and a present
                    // one is trimmed. iBaseToken and deviceid must exist, or ToString on null
                    // throws.
                    deviceParam.Add("vstoreId", response["data"]["vstoreId"] == null ? "" : response["data"]["vstoreId"].ToString().Trim());

                }
                else
                {
                    //login failed
                    throw new CStorageException("Login failed with error : " + response["error"]["description"].ToString());
                }
            }
            else
            {
                // An empty body is also a login failure, so a returned dictionary always holds all
                // three keys.
                throw new CStorageException("Login failed because no response content after http request.");
            }
            return deviceParam;
        }
        #endregion

    }
}
