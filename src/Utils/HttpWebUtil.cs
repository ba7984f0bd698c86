/*
 * Sends HTTP requests through HttpWebRequest and returns the raw response for the caller to read
 * and dispose. Both helpers add an optional iBaseToken header and a fresh cookie container, and
 * apply an optional timeout and user agent. Both also set the process-wide
 * ServicePointManager.SecurityProtocol to TLS 1.2, so the setting affects every later connection
 * in the process, not only these requests. The second helper handles any method with a JSON body,
 * despite its name.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Utils
{
    public class HttpWebUtil
    {
        /// <summary>
        /// Used whenever the caller passes a null or empty userAgent.
        /// </summary>
        private static readonly string DefaultUserAgent = @"Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";

        // Gets the response
        public static HttpWebResponse CreateGetHttpResponse(string url, int? timeout, string userAgent, CookieCollection cookies, string iBaseToken)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "GET";
            request.UserAgent = DefaultUserAgent;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; //using TLS1.2
            if (!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }

            if (timeout.HasValue)
            {
                request.Timeout = timeout.Value;
            }
            if (cookies != null)
            {
                // A cookie container is always set, even when no cookies are passed in, so cookies
                // returned by the server are kept on the response.
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }
            else
            {
                request.CookieContainer = new CookieContainer();
            }
            if (iBaseToken != null)
            {
                request.Headers.Add("iBaseToken", iBaseToken);
            }
            return request.GetResponse() as HttpWebResponse;
        }


        /// <summary>
        /// requestType becomes the HTTP method, so the same helper serves POST, PUT, DELETE and so
        /// on. requestEncoding must not be null even when there is no body.
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponse(string url, string requestData, int? timeout, string userAgent, Encoding requestEncoding, CookieCollection cookies, string iBaseToken, string requestType)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            if (requestEncoding == null)
            {
                throw new ArgumentNullException("requestEncoding");
            }
            HttpWebRequest request = null;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; //using TLS1.2
            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                // The callback is stored globally in ServicePointManager, so once an https call
                // has gone through here, it also governs GET requests and any other HTTPS traffic
                // in the process.
                ServicePointManager.ServerCertificateValidationCallback =
                        new RemoteCertificateValidationCallback(CheckValidationResult);
                request = WebRequest.Create(url) as HttpWebRequest;
                // HTTPS requests are sent as HTTP/1.0; plain HTTP keeps the default version.
                request.ProtocolVersion = HttpVersion.Version10;
            }
            else
            {
                request = WebRequest.Create(url) as HttpWebRequest;
            }
            request.Method = requestType;
            request.ContentType = "application/json";
            if (!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }
            else
            {
                request.UserAgent = DefaultUserAgent;
            }

            if (timeout.HasValue)
            {
                request.Timeout = timeout.Value;
            }
            if (cookies != null)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }
            else
            {
                request.CookieContainer = new CookieContainer();
            }
            if (iBaseToken != null)
            {
                request.Headers.Add("iBaseToken", iBaseToken);
            }

            // A body is written only when there is data, because GetRequestStream on a bodiless
            // request would send a zero-length entity.
            if (requestData != null && !requestData.Equals(""))
            {
                byte[] data = requestEncoding.GetBytes(requestData);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }

            return request.GetResponse() as HttpWebResponse;
        }

        /// <summary>
        /// Returns true only when the platform's own certificate checks reported no policy errors.
        /// </summary>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }
    }
}
