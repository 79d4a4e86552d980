/*
 * Holds fields shared by all platform requests and turns a request into the field map to be
 * signed. The constructor fills nonce_str from a new GUID's hash code, a decimal that may be
 * negative.
 */
using System;
using System.Collections.Generic;
namespace VelviNix
{
    /// <summary>
    /// 请求参数
    /// </summary>
    public class ApiParam
    {


        public ApiParam()
        {
            this.nonce_str = Guid.NewGuid().GetHashCode().ToString();//随机字符串
        }

        /// <summary>
        /// 商户号
        /// </summary>
        public string merchant_code { get; set; }

        /// <summary>
        /// 随机字符串（不长于 64 位），推荐随机数生成算法
        /// </summary>
        public string nonce_str { get; set; }

        internal SortedDictionary<string, string> ToSortedDictionaryForSign()
        {
            var sortedDictionary = new SortedDictionary<string, string>();
            var properties = TypeMetaDataManager.GetPublicProperties(this.GetType(), "sign");
            foreach (var property in properties)
            {
                var value = property.GetValue(this, null);
                // Properties come from the runtime type minus sign, so subclass fields such as
                // amount are included; null or empty values are skipped, but an int of 0 still
                // yields "0".
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    sortedDictionary.Add(property.Name, value.ToString());
                }
            }
            return sortedDictionary;

        }
    }
}
