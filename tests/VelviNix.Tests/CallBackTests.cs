/*
 * Checks how VelviNixApi reads and verifies the Gateway's payment notice, how it checks a signed
 * answer, and that a paid order stays paid. A callback test creates an order through QrCodePay,
 * lets Gateway.Pay mark it paid and return the signed notice JSON, and hands that JSON to InHost.
 * InHost puts the body and a static test method into the Host domain's data slots and runs the
 * method there. GetCallBackParam wraps the body in a PostWorkerRequest under a new HttpContext,
 * and any exception comes back as text in the "failure" slot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.Script.Serialization;
using Xunit;

namespace VelviNix.Tests
{
    /// <summary>
    /// The "Gateway" collection shares one GatewayFixture with VelviNixApiTests and keeps xUnit
    /// from running these classes in parallel, so the static Host slots and the static logger are
    /// used by one test at a time.
    /// </summary>
    [Collection("Gateway")]
    public class CallBackTests
    {
        private readonly GatewayFixture _fixture;
        private readonly VelviNixApi _api;

        /// <summary>
        /// 宿主的部分：与 ASP.NET 宿主一样，通知在设了应用路径的独立 AppDomain 中处理
        /// （Mono 的 System.Web 一旦建立 HttpContext 就接管所在域的配置，测试域的 appSettings 因此不受影响）
        /// </summary>
        private static readonly AppDomain Host = CreateHost();

        public CallBackTests(GatewayFixture fixture)
        {
            _fixture = fixture;
            _api = fixture.Api;
        }

        private static AppDomain CreateHost()
        {
            // Copying the test domain's SetupInformation lets the host load the same assemblies
            // and configuration; the two data keys give System.Web the test directory as the
            // application's physical path and "/" as its virtual root.
            var host = AppDomain.CreateDomain("host", null, AppDomain.CurrentDomain.SetupInformation);
            host.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            host.SetData(".appVPath", "/");
            return host;
        }

        /// <summary>
        /// 在宿主域中运行 test，失败信息带回测试域（断言异常不能跨域序列化）
        /// </summary>
        private static void InHost(string body, CrossAppDomainDelegate test)
        {
            // Input travels through data slots because a delegate whose target object is not
            // serializable cannot cross the domain boundary, which is why every test body here is
            // a static method that reads "body" itself.
            Host.SetData("body", body);
            Host.SetData("test", test);
            Host.DoCallBack(RunInHost);
            // RunInHost leaves this slot null only when the test method returned normally, and the
            // stored text becomes the assertion message.
            var failure = (string)Host.GetData("failure");
            Assert.True(failure == null, failure);
        }

        private static void RunInHost()
        {
            var domain = AppDomain.CurrentDomain;
            try
            {
                // Clearing the slot first keeps a failure left by an earlier test from being
                // reported again.
                domain.SetData("failure", null);
                ((CrossAppDomainDelegate)domain.GetData("test"))();
            }
            catch (Exception ex)
            {
                // ToString keeps the type, message and stack trace as a plain string, which
                // crosses domains where the exception object does not.
                domain.SetData("failure", ex.ToString());
            }
        }

        /// <summary>
        /// 以 body 为 POST 请求体的请求
        /// </summary>
        private class PostWorkerRequest : SimpleWorkerRequest
        {
            private readonly byte[] _body;

            /// <summary>
            /// The page is "notify" with an empty query string, and the response is written to a
            /// throwaway StringWriter.
            /// </summary>
            public PostWorkerRequest(string body) : base("notify", string.Empty, new StringWriter())
            {
                _body = Encoding.UTF8.GetBytes(body);
            }

            public override string GetHttpVerbName()
            {
                return "POST";
            }

            public override string GetKnownRequestHeader(int index)
            {
                // Content-Length is the UTF-8 byte count, not the character count: the two
                // characters "商品" count as six bytes.
                return index == HeaderContentLength ? _body.Length.ToString() : base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody()
            {
                return _body;
            }

            public override bool IsEntireEntityBodyIsPreloaded()
            {
                // Reporting the whole body as preloaded lets HttpRequest take it from
                // GetPreloadedEntityBody without reading a stream.
                return true;
            }
        }

        /// <summary>
        /// 在宿主域中，以 body 为请求体调用 GetCallBackParam
        /// </summary>
        private static CallBackParam GetCallBackParam()
        {
            // The request is built from the "body" slot that InHost filled; the finally block
            // clears HttpContext.Current so a later call in the same domain does not see this
            // request.
            HttpContext.Current = new HttpContext(new PostWorkerRequest((string)AppDomain.CurrentDomain.GetData("body")));
            try
            {
                return VelviNixApi.GetCallBackParam();
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        private string PayNewOrder()
        {
            var no = GatewayFixture.NewOrderNo();
            // The amount 100 is what ReadAndCheckSign expects back; nothing has to listen on the
            // notify URL, since Gateway.Pay ignores a failed post.
            _api.QrCodePay(no, PayWay.WXZF, 100, "http://127.0.0.1:18091/notify", "商品");
            return no;
        }

        [Fact]
        public void GetCallBackParam_ReadsTheNotification_AndCheckSignPassesOnlyForIt()
        {
            // The JSON returned by Pay, including its "sign" field, becomes the POST body.
            InHost(_fixture.Gateway.Pay(PayNewOrder()), ReadAndCheckSign);
        }

        private static void ReadAndCheckSign()
        {
            var callBack = GetCallBackParam();

            Assert.Equal(OrderStaus.PaySuccess, callBack.status);
            Assert.Equal("100", callBack.amount);
            // The test expects CheckSign to return normally on a match and throw otherwise; the
            // wrong key has the same 16-character length, so the failure comes from the sign, not
            // from the key size.
            callBack.CheckSign(TestKeys.AesKey);
            Assert.Throws<Exception>(() => callBack.CheckSign("WrongAesKey12345"));
            // Changing amount after reading must make the check fail, so CheckSign has to work
            // from the current fields rather than a stored result.
            callBack.amount = "1";
            Assert.Throws<Exception>(() => callBack.CheckSign(TestKeys.AesKey));
        }

        [Fact]
        public void ToJson_GivesTheFieldsBack()
        {
            InHost(_fixture.Gateway.Pay(PayNewOrder()), ReadAndToJson);
        }

        private static void ReadAndToJson()
        {
            var serializer = new JavaScriptSerializer();
            var sent = serializer.DeserializeObject((string)AppDomain.CurrentDomain.GetData("body"));

            // Comparing parsed objects rather than text lets ToJson format differently, but each
            // value must keep its type, such as status as a number and amount as the string "100",
            // as Gateway.Fields writes them.
            Assert.Equal(sent, serializer.DeserializeObject(GetCallBackParam().ToJson()));
        }

        [Fact]
        public void GetCallBackParam_WithEmptyBody_IsLogged()
        {
            InHost(string.Empty, ReadEmptyBody);
        }

        private static void ReadEmptyBody()
        {
            var lines = new List<string>();
            // The logger is set inside the host domain, so the test domain's logger is untouched;
            // the call must not throw, since InHost would report that as a failure.
            VelviNixApi.SetLogger(lines.Add);

            GetCallBackParam();

            Assert.Contains("[lorratec] GetCallBack error:", lines);
        }

        [Fact]
        public void CheckSign_IsTrueForTheGatewaysAnswer_FalseForAChangedOne()
        {
            // The request is signed and posted by hand so the raw answer, with its "sign" field,
            // can be handed to CheckSign; the Gateway answers this path with the configured
            // ShopId.
            var request = new SortedDictionary<string, string> { { "merchant_code", TestKeys.MerchantCode }, { "nonce_str", "1" } };
            request.Add("sign", Signer.RSASign(request, TestKeys.PrivateKey));
            string text;
            using (var client = new WebClient())
            {
                text = client.UploadString(ApiUrl.QueryZfbMiniProgramShopId, new JavaScriptSerializer().Serialize(request));
            }
            var answer = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(text);

            Assert.True(_api.CheckSign(answer));
            // Any changed non-empty value changes the text Gateway.Join builds, hence its SHA-1
            // and the AES sign.
            answer["ShopId"] = "2088000000000002";
            Assert.False(_api.CheckSign(answer));
        }

        [Fact]
        public void PaidOrder_IsQueriedAsPaySuccess_AndCannotBeClosed()
        {
            var no = PayNewOrder();
            _fixture.Gateway.Pay(no);

            Assert.Equal(OrderStaus.PaySuccess, _api.QueryOrder(no).status);
            // The Gateway closes only orders still in Pay status; for a paid one it answers
            // resp_code "0" with result_code "1", which the test expects to read as not
            // BusinessSuccessful.
            Assert.False(_api.CloseOrder(no).BusinessSuccessful);
            Assert.Equal(OrderStaus.PaySuccess, _api.QueryOrder(no).status);
        }
    }
}
