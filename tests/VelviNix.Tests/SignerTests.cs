/*
 * Checks the signing helpers without the network: SHA-1 hex case, an RSA sign and check with the
 * TestKeys pair, the leaving out of empty values, and the AES-over-SHA-1 check against a sign
 * fixed in the source.
 */
using System;
using System.Collections.Generic;
using VelviNix.Tool;
using Xunit;

namespace VelviNix.Tests
{
    public class SignerTests
    {
        [Fact]
        public void Hash_SHA_1_IsUpperHexByDefault_LowerWhenAsked()
        {
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", Signer.Hash_SHA_1("abc"));
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", Signer.Hash_SHA_1("abc", false));
        }

        [Fact]
        public void RSAUtil_CheckSign_AcceptsOnlyTheSignedText()
        {
            var sign = RSAUtil.Sign(TestKeys.PrivateKey, "amount=100&merchant_code=M10001");

            Assert.True(RSAUtil.CheckSign(TestKeys.PublicKey, "amount=100&merchant_code=M10001", sign));
            // Changing one digit of the signed text must make the check fail.
            Assert.False(RSAUtil.CheckSign(TestKeys.PublicKey, "amount=101&merchant_code=M10001", sign));
        }

        [Fact]
        public void Signer_RSASign_LeavesOutEmptyParameters()
        {
            var values = new SortedDictionary<string, string> { { "amount", "100" }, { "attach", "" }, { "merchant_code", "M10001" } };

            // Only the text without "attach" may verify, the same rule Gateway.Join uses for its
            // answers.
            Assert.True(RSAUtil.CheckSign(TestKeys.PublicKey, "amount=100&merchant_code=M10001", Signer.RSASign(values, TestKeys.PrivateKey)));
        }

        [Fact]
        public void Signer_CheckSign_AcceptsAesSha1Sign_ThrowsOnChangedValue()
        {
            // SHA-1("amount=100&out_trade_no=T1&status=1")，AES-CBC(TestAesKey123456, IV PAIDUIJFPAIDUIJF)，Base64：由 openssl 算出
            const string sign = "lZDgxBAtH4KgcBkQiWG6IPKbsbIu7PRSFwou2acmruOUmx2W28esNEQNgF76aKn1";
            // The keys are added out of order; the SortedDictionary sorts them into amount,
            // out_trade_no, status, the order in the comment above.
            var values = new SortedDictionary<string, string> { { "status", "1" }, { "amount", "100" }, { "out_trade_no", "T1" } };

            // There is no assertion: the test fails only if this call throws.
            Signer.CheckSign(values, TestKeys.AesKey, sign);

            values["amount"] = "1";
            Assert.Throws<Exception>(() => Signer.CheckSign(values, TestKeys.AesKey, sign));
        }
    }
}
