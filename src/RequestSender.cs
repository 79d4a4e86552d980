/*
 * Sends signed requests to the payment platform and checks the signatures of its replies. Send
 * turns an ApiParam into a sorted field map, adds an RSA signature, serializes the map as JSON,
 * posts it through NetUtil and deserializes the reply twice: once into the typed result and once
 * into a plain dictionary used for the signature check. SendNoSign posts a prepared body unsigned
 * and treats listed HTTP status codes as success. The flag given to the constructor decides
 * whether a business failure throws or is returned.
 */
namespace VelviNix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Script.Serialization;
    using Newtonsoft.Json;
    using System.Net;

    /// <summary>
    /// 发送器
    /// </summary>
    internal class RequestSender
    {
        /// <summary>
        /// When true, Send throws VelviNixException for a reply whose resp_code or result_code is
        /// not "0".
        /// </summary>
        private bool _forceErrorOnBusinessFailed;

        public RequestSender(bool forceErrorOnBusinessFailed)
        {
            _forceErrorOnBusinessFailed = forceErrorOnBusinessFailed;
        }

        public T Send<T>(string url, string privateKey, string aesKey, ApiParam param) where T : ApiResponse, new()
        {
            VelviNixApi.Log(string.Format("准备发起支付:{0}", url));
            var requestBody = string.Empty;
            //这样做主要是可能出现异常需要记录日志
      
            try
            {
                //使用JSON序列化请求参数
                requestBody = Newtonsoft.Json.JsonConvert.SerializeObject(BuildParam(privateKey, param));
            }
            catch (Exception ex)
            {
                VelviNixApi.Log(string.Format("构造body异常:{0}", ex.ToString()));
                //正常请求数据并不会抛出异常,如果抛出了一定是有异常请检查配置
                throw ex;
            }
            VelviNixApi.Log(string.Format("准备发起支付:{0},body：{1}", url, requestBody));
           
            //发送请求
            var responseText = NetUtil.Post(url, requestBody);

            var jsSer = new JavaScriptSerializer();
            var requestResult = jsSer.Deserialize<T>(responseText);

            // Checked before BusinessSuccessful is read, which would otherwise fail on a null
            // result.
            if (requestResult == null)
            {
                throw new VelviNixException("支付返回信息为空");
            }

            //如设置为True则会判断业务是否成功,失败则抛出异常 
            if (_forceErrorOnBusinessFailed && !requestResult.BusinessSuccessful)
            {
                // Runs before the signature check, so a failed reply is reported by its codes
                // whether or not it carries a valid sign.
                throw new VelviNixException(string.Format("调用第三方接口失败，状态码：{0}，状态信息：{1}，业务码:{2}，业务信息:{3}",
                    requestResult.resp_code,
                    requestResult.resp_msg,
                    requestResult.result_code,
                    requestResult.result_msg));
            }

            // Deserializing to Object yields a Dictionary<string, object> for a JSON object, so
            // CheckSign sees every field the platform sent, including fields T does not declare.
            var resultDict = (Dictionary<string, Object>)jsSer.Deserialize(responseText, typeof(Object));
            //只有成功的情况下才需要验证签名。
            CheckSign(resultDict, aesKey);

            return requestResult;
        }
        /// <summary>
        /// Any exception from CheckSign, whether a mismatch, a missing sign or a missing code
        /// field, becomes false.
        /// </summary>
        public bool TryCheckSign(Dictionary<string, Object> obj, string aesKey)
        { 
            try
            {
                this.CheckSign(obj, aesKey);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// A status in successCodes returns a fresh T with both codes set to "0", so
        /// BusinessSuccessful is true and the reply text is not parsed; any other accepted status
        /// is deserialized with no signature check.
        /// </summary>
        public T SendNoSign<T>(string url, string privateKey, string aesKey, string body, List<HttpStatusCode> successCodes) where T : ApiResponse, new()
        {
            VelviNixApi.Log(string.Format("准备发起请求:{0},body：{1}", url, body));
            //发送请求
            HttpStatusCode statusCode;
            var responseText = NetUtil.Post(url, body, out statusCode);
            VelviNixApi.Log(string.Format("当前的HttpStatusCode：{0}", statusCode));
            if (successCodes.Contains(statusCode))
            {
                var result = new T();
                result.resp_code = "0";
                result.result_code = "0";
                return result;
            }
            var jsSer = new JavaScriptSerializer();
            var requestResult = jsSer.Deserialize<T>(responseText);
            return requestResult;
        }

        private static string ToXwwwFormUrlEncodedString(SortedDictionary<string, string> parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                return string.Empty;
            }

            // Every value is written as a quoted string, so {amount:100, body:x} becomes
            // {"amount":"100","body":"x"}.
            return "{" + parameters.Select(x => string.Format("\"{0}\":\"{1}\"", x.Key, x.Value)).JoinString(",") + "}";
        }

        //检查签名是否有误
        private void CheckSign(Dictionary<string, object> result, string aesKey)
        {
            // Only replies where both codes are "0" are verified; otherwise the method returns
            // without checking. Both keys must exist, since the dictionary indexer throws
            // KeyNotFoundException otherwise.
            if (result["resp_code"].ToString()!="0" || result["result_code"].ToString()!="0")
            {
                return;
            }
            // A sorted copy fixes the order in which Signer.CheckSign joins the fields; nested
            // values contribute only their ToString text.
            var dic = new SortedDictionary<string, string>();
            foreach (string key in result.Keys)
            {
                object obj = result[key];
                dic.Add(key, obj != null ? obj.ToString() : null);
            }
            if (!dic.ContainsKey("sign"))
            {
                throw new ArgumentException(string.Format("缺少参数{0}", "sign"));
            }

            //移除空字段及签名字段和 BusinessSuccessful 字段
            var removeKeys = new List<string>();
            // Keys are gathered first and removed afterwards because removing from a
            // SortedDictionary while enumerating its Keys throws InvalidOperationException; empty
            // fields such as an attach of "" are left out of the signed string.
            removeKeys.Add("sign");
            removeKeys.Add("BusinessSuccessful");
            foreach (var key in dic.Keys)
            {
                if (dic[key] == null || string.IsNullOrEmpty(dic[key]))
                {
                    removeKeys.Add(key);
                }
            }
            RemoveKeys(dic, removeKeys.ToArray());
            // The sign value is read from the original reply, since dic no longer holds it.
            Signer.CheckSign(dic, aesKey, result["sign"].ToString());
        }

        private static SortedDictionary<string, string> BuildParam(string privateKey, ApiParam param)
        {
            // The map already excludes a sign property, so adding "sign" after signing cannot
            // collide, and the signature covers every other non-empty field.
            var keyValues = param.ToSortedDictionaryForSign();
            var sign = Signer.RSASign(keyValues, privateKey);
            keyValues.Add("sign", sign);
            return keyValues;
        }

        private void RemoveKeys(SortedDictionary<string, string> source, params string[] keys)
        {
            // Keys not present in source are skipped rather than treated as errors.
            if (keys.IsNullOrEmpty())
            {
                return;
            }

            for (var i = 0; i < keys.Length; i++)
            {
                var key = keys[i];
                if (source.ContainsKey(key))
                {
                    source.Remove(key);
                }
            }
        }
    }

}
