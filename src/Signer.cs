/*
 * Produces request signatures and verifies reply signatures for the payment platform. Both
 * directions join sorted key=value pairs with &, then part ways: outgoing data is RSA-signed with
 * SHA-1 through RSAUtil and returned as Base64, while a reply is hashed to an uppercase SHA-1 hex
 * string, encrypted with AES under the shared key and a fixed IV, Base64-encoded and compared with
 * the sign the reply carried. A mismatch throws.
 */
namespace VelviNix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Security.Cryptography;
    using System.IO;

    public static class Signer
    {

        #region RSA签名

        /// <summary>
        /// RSA签名：将所有非空参数按照ASCII码表升序排列并以&amp;拼接，再用商户私钥做RSA(SHA1)签名，结果为Base64字符串。 
        /// sign_type为RSA
        /// </summary>
        public static string RSASign(SortedDictionary<string, string> keyValues, string privateKey)
        {
            //拼接选中的参数
            string str = keyValues.Where(x => !string.IsNullOrEmpty(x.Value)).Select(x => string.Format("{0}={1}", x.Key, x.Value)).JoinString("&");

            //对拼接后的字符串做RSA私钥签名
            string sign = Sign(str, privateKey);

            //结果Base64转码
            return sign;
        }

        /// <summary>
        /// 使用RSA私钥签名数据
        /// </summary>
        public static string Sign(string data, string privateKey)
        {
            // RSAUtil.Sign takes the key first and the data second.
            return Tool.RSAUtil.Sign(privateKey,data);
        }
        #endregion

        #region AES/CBC/PKCS5Padding验签

        /// <summary>
        /// 将返回参数按照参数名ASCII码从小到大排序后以 参数名=参数值 用&amp;拼接，此字符串做 sha-1 散列后用 AES 加密，密文再用 Base64 转换为文本，与返回的签名比对。
        /// </summary>
        /// <param name="keyValues"></param>
        /// <param name="key"></param>
        /// <param name="thirdSign"></param>
        public static void CheckSign(SortedDictionary<string, string> keyValues, string key, string thirdSign)
        {
            //拼接选中的参数
            string str = keyValues.Select(x => string.Format("{0}={1}", x.Key, x.Value)).JoinString("&");

            //对拼接后的应答字符串做SHA1摘要，再AES加密并Base64编码
            string sign = Convert.ToBase64String(AESEncrypt(Hash_SHA_1(str, true), key));
            // Exact, case-sensitive comparison: any difference in case or padding characters
            // fails.
            if (!thirdSign.Equals(sign))
            {
                throw new Exception("返回签名验证失败！");
            }
        }

        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="plainText">需要加密的文本</param>
        /// <param name="strKey">AES密钥</param>
        /// <returns></returns>
        public static byte[] AESEncrypt(string plainText, string strKey)
        {
            //算法名称
            RijndaelManaged aes = new RijndaelManaged();
            //将需要加密的字符串转为 UTF-8 格式的字节数组
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(plainText);

            // The key's UTF-8 bytes must number 16, 24 or 32, the sizes RijndaelManaged accepts; a
            // 16-character ASCII key gives AES-128, and other lengths throw here.
            aes.Key = Encoding.UTF8.GetBytes(strKey);
            // A fixed IV makes the same text and key always produce the same ciphertext, which is
            // what lets the signature be recomputed and compared.
            aes.IV = Encoding.UTF8.GetBytes("PAIDUIJFPAIDUIJF");
            //创建加密器对象
            MemoryStream ms = new MemoryStream();
            // RijndaelManaged defaults to CBC mode, PKCS7 padding and a 128-bit block.
            CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write);

            cs.Write(toEncryptArray, 0, toEncryptArray.Length);
            // Writes the padded last block, so ToArray must come after it. A 40-character hex
            // digest is 40 bytes, padded to 48, which Base64 renders as 64 characters.
            cs.FlushFinalBlock();
            byte[] result = ms.ToArray();
            cs.Close();
            ms.Close();
            return result;
        }

        /// <summary>
        /// SHA_1摘要
        /// </summary>
        /// <param name="word"></param>
        /// <param name="toUpper"></param>
        /// <returns></returns>
        public static string Hash_SHA_1(string word, bool toUpper = true)
        {
            try
            {
                //创建SHA1对象
                SHA1CryptoServiceProvider my_SHA1 = new SHA1CryptoServiceProvider();
                //将mystr转换成byte[]
                byte[] dataToHash = Encoding.UTF8.GetBytes(word);
                //Hash运算
                byte[] dataHashed = my_SHA1.ComputeHash(dataToHash);
                //将运算结果转换成string
                my_SHA1.Clear();
                string hash = "";
                string midStr = "";
                // Each byte becomes two hex digits from byte/16 and byte%16; values 10 to 15 map
                // to 'A' to 'F' via +55 and 0 to 9 to '0' to '9' via +48. For 0x3C: 3 gives '3'
                // and 12 gives 'C', so "3C"; 20 SHA-1 bytes make 40 characters.
                for (int i = 0; i < dataHashed.Count(); i++)
                {
                    long tmp = dataHashed[i];
                    tmp = tmp / 16;
                    if (tmp > 9)
                    {

                        midStr = ((char)(tmp - 10 + 65)).ToString();
                    }
                    else
                    {
                        midStr = ((char)(tmp + 48)).ToString();
                    }
                    tmp = dataHashed[i];
                    tmp = tmp % 16;
                    if (tmp > 9)
                    {
                        midStr += ((char)(tmp - 10 + 65)).ToString();
                    }
                    else
                    {
                        midStr += ((char)(tmp + 48)).ToString();
                    }
                    hash += midStr;
                }
                return toUpper ? hash : hash.ToLower();
            }
            catch (Exception ex)
            {
                // Only the message is kept; the original exception type and stack are dropped.
                throw new Exception(ex.Message);
            }
        }
        #endregion
    }
}
