/*
 * Keys and codes shared by GatewayFixture and the tests, so the Gateway and VelviNixApi are built
 * from matching values.
 */
namespace VelviNix.Tests
{
    /// <summary>
    /// 测试用密钥（仅为测试生成，非真实商户密钥）
    /// </summary>
    internal static class TestKeys
    {
        /// <summary>
        /// The Gateway answers "商户不存在" to any request whose merchant_code differs from this.
        /// </summary>
        public const string MerchantCode = "M10001";

        /// <summary>
        /// Sixteen ASCII characters give the 16 bytes Gateway.Sign sets as an AES-128 key; both
        /// sides must hold the same value.
        /// </summary>
        public const string AesKey = "TestAesKey123456";

        /// <summary>
        /// The Gateway returns this unchanged for the shop id query.
        /// </summary>
        public const string ShopId = "2088000000000001";

        /// <summary>
        /// VelviNixApi signs requests with this key; SignerTests expects signs made with it to
        /// verify against PublicKey.
        /// </summary>
        public const string PrivateKey = "MIICdgIBADANBgkqhkiG9w0BAQEFAASCAmAwggJcAgKDIzRVHM8vDpD7ah98A/HGajeAhzP/aJgYZwdZbJ7x7epmXt9hRATxWpMvEhH29I3peF1LECF+LTjO6naVOBlLCtkhN1m9dE7kbRSzHHqoRGCBmMnzvLxYnigiwakvh4YSultrW3DRLSDMffaQZgBxZCQOoG3YWkajczk7mdhsih3BdWD0FhVMBPRRsWWAAH4q71eBvVKjZ8IFlFuAktBN1CjvWrY85ueVDHV9SNbPP0DNxPhhsaEWV7rnPNDjPHy5CSeldj2XhB/nxCyGVZcRqIMYnxJJ7/XUX1Md1E5PE0F7ElJOV3rrz2ltEXq8/1WsZh7J+QqGSn5X9Jx7h/DbQ71W4/HyiCPbgFBAQOBNPQAjMEu1w4tu/Rn3efVp4rwRNU0MioHuBDAjxuoT3w21+FxRaWLoGj8757n0Qr5mlglJXD/GjHkJpZOJR78gvDtPEHGL2WHQ+eT6MIb5HNTq5iEFnwmPckZ802oSR61niOG70uk2EPZ4VI32qM66v7QORmOqhppVnU1UwQFQgI0gUv0ZBoVqgFyElRNFl2iceNNrwPnXDYTMcPUCJoqEO4tmjlEGu5taJDvHEmlbcPINbiIvrMy2uASYnh21Wcb9lc1nLyUANrI7uNTKKwVOU8Bz4qXG8Y8C1g3klxs0ZHf7H9eiJFebbHRYtW++RlIybvEiUQ/ZS5IFASbvBqJWCGnbfPi5Pc6ATzWX7lxLkbg3q9DarZgGgWMTVB8DDQAo0Z0qLlvkM+YhDOA1mtLCVeDnEjIJrco3/jL3/6vjxLsxKn2lyEKa8jH0zC==";

        /// <summary>
        /// The Gateway verifies every request's sign with this key, so requests signed with
        /// WrongPrivateKey are answered with resp_code "1" and "签名错误".
        /// </summary>
        public const string PublicKey = "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC/ZlKTOqnO+Bv1FLcbDpaBv6lsRwabz20eHt7scmKuZQi160cB7CYz/PSNrHhOlwkwfjkczeK3zRlZiD3ZIEvKvYCPIMQCsl1M8UkBjMwcaqzpwXbHb3pJ6atATpWnsyt0yixA08aIkRIl3BAxwpEPRCsG8o8nu8n725I+xWygdwIDAQAB";

        /// <summary>
        /// 另一把私钥，网关不认识
        /// </summary>
        public const string WrongPrivateKey = "MIICeQIBADANBgkqhkiG9w0BAQEFAASCAmMwggJfAgBNSfWLBCpmaTZx6OVlnMjsl5fELckZdvc4VR4WvJi+SbbpPh7gI7A0wHeGGjldtACGJf8Q9VXpIK4G/bSKlm19KwMaBVWBkDkvLAyZNp5dMRm1WuDj6xae7t6Al+UYxowrdUkUx9k4lahAUGfYDLyPykdG6QYt4fOXWmpLksas5NrlbvtUCsWGHMNXuKMWp1Opk8v361J9ruQB3FqGWgVaJJ3wmQ3REBQiy/mTOxa4PbjlW8rWFQCokis1SUG3gNAN8qbcKkw2dLV3cc/kGfcw+RRP0l+5v9T1rZn7Zr+DkWLQRyxYAqrq12ePyEP0fD/HekIsp5XcpiFZcFyMufEQFNKv0Q9O+kg/z+nr7nIBFZGCqzOFYl9hosAxRDKMPNjpVUSKLpitLTVUJR+HrmU11tv4ScAGQU89XbZsd9msCb9o8Z1fxSRJoizJEoCEx+fXOzAOvkWGZWKTtF59yOlA7ig0GkpBxsUr4yKl8+ddIpyahauB9hQkpXdI+xIUvS/ufx/KVIF3QHHuVfW0K/kXf9hAfCWNMDW3o8kVagY5JbtoyaGU2x7hl9FTAJwcTVMmp2kx3yLx9RJCO7E2ap13s6DtJY5cpVNOHu83FjvTONAtxaMtJRARVNAi1Csnz80/rIBzRnhCmA3/myDmaEiVymTVObINOjXKf+wQPqiM1TCjfXZVVlSQ22HBTAaCvRo93jYoIdIV5/ZgPzTVz6jEw1dR7L8H2v2qQ/xkdFzw0Fjf3gnc4f+yoDyWAE/kkWeMraUGR9DVXC5GmpJuwJao7Ar2g5n8Yao31V8mCj==";
    }
}
