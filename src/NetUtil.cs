/*
 * Sends HTTP POST requests to the payment platform and reads the raw body of the request currently
 * being served. Both Post overloads follow the same path: install a process-wide certificate
 * callback, build an HttpWebRequest with a form content type and a user agent, write the body,
 * read the reply as text, then log url, body and reply or exception text in finally. Failures are
 * logged and rethrown, so a caller gets text only on success. The first overload adds a configured
 * timeout and elapsed time; the second reports the HTTP status code.
 */
namespace VelviNix
{

    using System;
    using System.IO;
    using System.Diagnostics;
    using System.Net;
    using System.Text;
    using System.Net.Security;
    using System.Web;
    internal static class NetUtil
    {
        /// <summary>
        /// When set to a non-blank value, this shared field becomes the user agent of every later
        /// request from both overloads; otherwise GetDefaultUserAgent supplies one.
        /// </summary>
        public static string user_agent = string.Empty;
        /// <summary>
        /// Http POST请求,并指定请求超时时间
        /// </summary>
        /// <param name="url">请求的URL</param>
        public static string Post(string url, string body)
        {
            // Started before any setup so the logged time covers connecting, writing, waiting and
            // reading, failed attempts included.
            var sw = Stopwatch.StartNew();
            StreamWriter myWriter = null;
            StreamReader sr = null;
            //响应参数
            string returnText = null;
            //日志中处理显示已经有了响应码和响应数据
            string requestException = null;


            //可以替换 ConfigHelper.LORRATECTimeOut 这个配置节点
            int timeout = ConfigHelper.LORRATECTimeOut * 1000;
            try
            {
                // ServerCertificateValidationCallback is static on ServicePointManager, so this
                // assignment applies to every HttpWebRequest in the application domain, not only
                // this one.
                ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
                HttpWebRequest objRequest = WebRequest.Create(url) as HttpWebRequest;
                objRequest.Method = "POST";
                objRequest.ContentType = "application/x-www-form-urlencoded";
                // With Expect: 100-continue turned off, the body goes out with the headers instead
                // of after an interim 100 reply.
                objRequest.ServicePoint.Expect100Continue = false;
                // The configured value is multiplied by 1000, so it is read as seconds: a setting
                // of 30 gives 30000 ms here and in the log line.
                objRequest.Timeout = timeout;
                //1.修复无法上送UserAgent
                //2.修改为默认使用调用该类库的应用程序作为UserAgent
                //3.代理设置为null
                objRequest.Proxy = null;
                if (!string.IsNullOrWhiteSpace(user_agent))
                {
                    objRequest.UserAgent = user_agent;
                }
                else
                {
                    string usragent = GetDefaultUserAgent();
                    if (!string.IsNullOrWhiteSpace(usragent))
                    {
                        objRequest.UserAgent = usragent;
                    }
                }
                // Kept in a variable outside try so finally can close it; closing the writer also
                // closes the request stream.
                myWriter = new StreamWriter(objRequest.GetRequestStream());
                myWriter.Write(body);
                myWriter.Flush();

                // HttpWebRequest throws WebException for error statuses such as 404 or 500, which
                // sends control to the first catch rather than returning a response.
                HttpWebResponse objResponse = (HttpWebResponse)objRequest.GetResponse();
                sr = new StreamReader(objResponse.GetResponseStream());
                returnText = sr.ReadToEnd();
                

            }
            catch (WebException webEx)
            {
                //记录异常日志
                VelviNixApi.Log(string.Format("支付异常:{0}", webEx.ToString()));
                // webEx.Response is null when no HTTP answer arrived, for example on a timeout;
                // the using block disposes it when present.
                using (HttpWebResponse exResponse = (HttpWebResponse)webEx.Response)
                {
                    if (exResponse != null)
                    {
                        using (Stream stream = exResponse.GetResponseStream())
                        {
                            returnText = new StreamReader(stream).ReadToEnd();
                        }
                    }
                    requestException = webEx.ToString();
                }
                // The caller always gets the exception; nothing is returned on failure.
                throw webEx;
            }
            catch (Exception ex)
            {
                //记录异常日志
                VelviNixApi.Log(string.Format("支付异常:{0}", ex.ToString()));

                // Failures outside the web stack, such as a malformed URL rejected by
                // WebRequest.Create, land here.
                requestException = ex.ToString();

                throw ex;
            }
            finally
            {
                // Runs on success and failure alike; the null checks cover failures that happen
                // before the writer or reader exists.
                if (myWriter != null)
                {
                    myWriter.Close();
                    myWriter = null;
                }
                if (sr != null)
                {
                    sr.Close();
                    sr = null;
                }

                // The log shows the exception text when one was caught and the reply body
                // otherwise.
                requestException = requestException ?? returnText;
                sw.Stop();
                long time = sw.ElapsedMilliseconds;

                VelviNixApi.Log(string.Format("向聚合支付平台发送请求[耗时:{3}ms,超时设置:{4}ms]，url：{0},  \r\n请求参数：{1}，\r\n响应：\r\n{2}", url, body, requestException, time, timeout));
            }

            // Reached only when nothing was thrown, so this is the whole reply body, possibly
            // empty.
            return returnText;
        }

        /// <summary>
        /// Post请求扩展方法（扩展自根据请求返回的状态码来判断成功和失败）
        /// </summary>
        /// <param name="url"/><param name="body"/><param name="statusCode"/>
        public static string Post(string url, string body, out System.Net.HttpStatusCode statusCode)
        {
            StreamWriter myWriter = null;
            StreamReader sr = null;
            //响应参数
            string returnText = null;
            //日志中处理显示已经有了响应码和响应数据
            string requestException = null;

            // Assigned before try so the out parameter is set on every path; it stays 0 until a
            // response arrives.
            statusCode = 0;
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
                HttpWebRequest objRequest = WebRequest.Create(url) as HttpWebRequest;

                objRequest.Method = "POST";
                objRequest.Proxy = null;

                objRequest.ContentType = "application/x-www-form-urlencoded";
                // Unlike the first overload, no Timeout is set here, so the HttpWebRequest default
                // of 100 seconds applies.
                objRequest.ServicePoint.Expect100Continue = false;
                //1.修复无法上送UserAgent
                //2.修改为默认使用调用该类库的应用程序作为UserAgent
                if (!string.IsNullOrWhiteSpace(user_agent))
                {
                    objRequest.UserAgent = user_agent;
                }
                else
                {
                    string usragent = GetDefaultUserAgent();
                    if (!string.IsNullOrWhiteSpace(usragent))
                    {
                        objRequest.UserAgent = usragent;
                    }
                }
                myWriter = new StreamWriter(objRequest.GetRequestStream());
                myWriter.Write(body);
                myWriter.Flush();

                HttpWebResponse objResponse = (HttpWebResponse)objRequest.GetResponse();
                // Error statuses throw before this line, so the value reported is one GetResponse
                // did not reject, such as 200 or 204.
                statusCode = objResponse.StatusCode;
                sr = new StreamReader(objResponse.GetResponseStream());
                returnText = sr.ReadToEnd();
            }
            catch (WebException webEx)
            {
                //记录异常日志
                VelviNixApi.Log(string.Format("支付异常:{0}", webEx.ToString()));
                using (HttpWebResponse exResponse = (HttpWebResponse)webEx.Response)
                {
                    if (exResponse != null)
                    {
                        using (Stream stream = exResponse.GetResponseStream())
                        {
                            returnText = new StreamReader(stream).ReadToEnd();
                        }
                    }
                    requestException = webEx.ToString();
                }
                throw webEx;
            }
            catch (Exception ex)
            {
                //记录异常日志
                VelviNixApi.Log(string.Format("支付异常:{0}", ex.ToString()));

                requestException = ex.ToString();
                throw ex;
            }
            finally
            {
                if (myWriter != null)
                {
                    myWriter.Close();
                    myWriter = null;
                }
                if (sr != null)
                {
                    sr.Close();
                    sr = null;
                }

                requestException = requestException ?? returnText;
                // Same log as the first overload but without elapsed time or timeout.
                VelviNixApi.Log(string.Format("向聚合支付平台发送请求，url：{0},  \r\n请求参数：{1}，\r\n响应：\r\n{2}", url, body, requestException));
            }

            return returnText;
        }
        /// <summary>
        /// Builds InternalName(FileVersion,ProductVersion) from the host process's main module and
        /// is recomputed on each request that has no user_agent; any failure, such as being denied
        /// access to the module, gives an empty string and the callers then leave UserAgent unset.
        /// </summary>
        private static string GetDefaultUserAgent()
        {
            try
            {
                var processInfo = Process.GetCurrentProcess().MainModule.FileVersionInfo;
                return processInfo.InternalName + "(" + processInfo.FileVersion + "," + processInfo.ProductVersion + ")";
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Accepts a certificate only when SslPolicyErrors is None, so a name mismatch, an
        /// untrusted chain or a missing certificate all fail the request.
        /// </summary>
        private static bool ValidateServerCertificate(
     object sender,
     System.Security.Cryptography.X509Certificates.X509Certificate certificate,
     System.Security.Cryptography.X509Certificates.X509Chain chain,
     System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;

        }
        /// <summary>
        /// 获取请求数据
        /// </summary>
        /// <returns></returns>
        public static string GetRequestBody()
        {
            // Decodes as UTF-8 whatever charset the request declared; an empty body gives an empty
            // string.
            var bytes = GetRequestBodyBytes();

            string requestContent = Encoding.UTF8.GetString(bytes);
            return requestContent;
        }

        /// <summary>
        /// 读取请求文本
        /// </summary>
        /// <returns></returns>
        private static byte[] GetRequestBodyBytes()
        {
            // HttpContext.Current is the request served on this thread, so this works only inside
            // an ASP.NET request; rewinding to the start lets the body be read even after earlier
            // code consumed the stream.
            Stream stream = HttpContext.Current.Request.InputStream;
            var bytes = new byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(bytes, 0, (int)stream.Length);
            return bytes;
        }
    }
}
