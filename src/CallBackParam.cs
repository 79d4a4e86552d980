/*
 * Models the JSON body of an asynchronous payment notification and checks its signature. CheckSign
 * uses reflection to gather every public property into a key-sorted dictionary, replacing the
 * status enum with its integer value. It then drops 'sign' and every null or empty value, and
 * hands the rest, the key and the received sign to Signer.CheckSign. ToJson serializes the same
 * properties back out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelviNix
{
    /// <summary>
    /// 接收通知结果JSON结构
    /// </summary>
    public class CallBackParam
    {
        /// <summary>
        /// 商户号
        /// </summary>
        public string merchant_code { get; set; }
        /// <summary>
        /// 聚合支付订单号
        /// </summary>
        public string order_no { get; set; }
        /// <summary>
        /// 商户订单号
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 支付时间
        /// </summary>
        public string pay_time { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        public OrderStaus status { get; set; }
        /// <summary>
        /// 订单金额
        /// </summary>
        public string amount { get; set; }
        /// <summary>
        /// 支付方式
        /// 10:微信刷卡支付; 11:微信扫描支付; 12:微信台卡支付; 13:微信JS支付; 14:微信APP支付; 15:微信小程序支付; 16:微信公众号支付; 17:微信IOT支付 从1200-1299闭区间为微信支付方式
        /// 20:支付宝口碑刷卡; 21:支付宝口碑扫描 从2000-2099闭区间为支付宝支付方式
        /// 30:银联二维码刷卡; 31:UnionPay二维码扫描 32:UnionPay台卡支付; 33:即时退款 1003
        /// </summary>
        public int pay_way { get; set; }
        /// <summary>
        /// 签名
        /// </summary>
        public string sign { get; set; }

        public string ToJson()
        {
            var jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            return jsSerializer.Serialize(this);
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="aesKey"></param>
        public void CheckSign(string aesKey)
        {
            CheckSign(this, aesKey);
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="param"></param>
        /// <param name="aesKey"></param>
        private static void CheckSign(CallBackParam param, string aesKey)
        {
            // Keys are property names kept sorted by the default string comparer, so the order
            // passed to Signer does not depend on the order reflection returns.
            var dic = new SortedDictionary<string, string>();
            foreach (var p in param.GetType().GetProperties())
            {
                var value = p.GetValue(param, null);
                if (p.Name == "status")
                {
                    // The enum's name is parsed back and cast, so the signed text is the number: a
                    // status whose integer value is 10 contributes "10", not its member name.
                    value = (int)Enum.Parse(typeof(OrderStaus), value.ToString());
                }
                dic.Add(p.Name, value != null ? value.ToString() : null);
            }
            if (!dic.ContainsKey("sign"))
            {
                throw new ArgumentException(string.Format("缺少参数{0}", "sign"));
            }
            var result = new List<string>();
            // 'sign' is always excluded, and so is any empty property; an empty pay_time, for
            // example, takes no part in the check. If sign itself is empty it is listed twice,
            // which RemoveKeys tolerates.
            result.Add("sign");
            foreach (var key in dic.Keys)
            {
                if (dic[key] == null || string.IsNullOrEmpty(dic[key]))
                {
                    result.Add(key);
                }
            }
            RemoveKeys(dic, result.ToArray());
            Signer.CheckSign(dic, aesKey, param.sign);
        }

        /// <summary>
        /// 移除指定的键
        /// </summary>
        /// <param name="source"></param>
        /// <param name="keys"></param>
        private static void RemoveKeys(SortedDictionary<string, string> source, params string[] keys)
        {
            if (keys.IsNullOrEmpty())
            {
                return;
            }
            for (int i = 0; i < keys.Length; i++)
            {
                string key = keys[i];
                // This ContainsKey guard makes missing or repeated keys harmless.
                if (source.ContainsKey(key))
                {
                    source.Remove(key);
                }
            }
        }
    }
}
