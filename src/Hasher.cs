/*
 * Computes MD5 digests as lowercase hex. The string overload encodes as UTF-8 and delegates to the
 * byte overload, which formats each of the 16 digest bytes with "x2", giving 32 characters.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace VelviNix
{
    internal class Hasher
    {
        public static string Md5(byte[] bytes)
        {
            var md5 = new MD5CryptoServiceProvider();
            var md5bytes = md5.ComputeHash(bytes);
            var result = new StringBuilder();
            for (int i = 0; i < md5bytes.Length; i++)
            {
                result.Append(md5bytes[i].ToString("x2"));
            }
            return result.ToString().ToLower();
        }

        public static string Md5(string str)
        {
            return Md5(Encoding.UTF8.GetBytes(str));
        }
    }
}
