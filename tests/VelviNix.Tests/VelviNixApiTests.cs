/*
 * Exercises each VelviNixApi call against the shared Gateway: each pay entry creates an unpaid
 * order, orders are queried, closed or cancelled, paid orders are refunded and the refund queried,
 * and the openid, userid, shop id and order-status sync calls are checked, followed by wrong keys,
 * the logger and the user agent. Orders are paid through Gateway.Pay, the only place the Gateway
 * moves an order to PaySuccess. Every order and refund number is a fresh GUID, so the tests do not
 * depend on each other's order.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Xunit;

namespace VelviNix.Tests
{
    [Collection("Gateway")]
    public class VelviNixApiTests
    {
        /// <summary>
        /// Gateway.Pay posts payment notices here and ignores a failed post, so nothing has to
        /// answer on this port.
        /// </summary>
        private const string NotifyUrl = "http://127.0.0.1:18091/notify";
        private readonly GatewayFixture _fixture;
        private readonly VelviNixApi _api;

        public VelviNixApiTests(GatewayFixture fixture)
        {
            _fixture = fixture;
            _api = fixture.Api;
        }

        /// <summary>
        /// The Gateway builds each link from order_no: td_code, jspay_url and wap_url are the
        /// listener prefix plus "cashier/" plus order_no, and jspay_info is "prepay_id=" plus
        /// order_no, so order GW00000007 gives ".../cashier/GW00000007" or "prepay_id=GW00000007",
        /// and Contains holds for each.
        /// </summary>
        private static void AssertUnpaidOrder(string out_trade_no, string order_no, string out_trade_no_returned, OrderStaus status, string link)
        {
            Assert.Equal(out_trade_no, out_trade_no_returned);
            Assert.Equal(OrderStaus.Pay, status);
            Assert.False(string.IsNullOrEmpty(order_no));
            Assert.Contains(order_no, link);
        }

        [Fact]
        public void H5Pay_CreatesUnpaidOrder()
        {
            var no = GatewayFixture.NewOrderNo();
            var result = _api.H5Pay(no, PayWay.WXZF, 100, "http://127.0.0.1/back", NotifyUrl, "H5商品");
            // Passing result_msg as the assertion message shows the Gateway's reason on failure,
            // such as "商户订单号重复".
            Assert.True(result.BusinessSuccessful, result.result_msg);
            AssertUnpaidOrder(no, result.order_no, result.out_trade_no, result.status, result.td_code);
        }

        [Fact]
        public void QrCodePay_CreatesUnpaidOrder_WithTdCodeFromJsPayUrl()
        {
            var no = GatewayFixture.NewOrderNo();
            var result = _api.QrCodePay(no, PayWay.ZFBZF, 100, NotifyUrl, "扫码商品");
            Assert.True(result.BusinessSuccessful, result.result_msg);
            AssertUnpaidOrder(no, result.order_no, result.out_trade_no, result.status, result.td_code);
            // The Gateway puts the same link in td_code and jspay_url.
            Assert.Equal(result.jspay_url, result.td_code);
        }

        [Fact]
        public void BarcodePay_CreatesUnpaidOrder()
        {
            var no = GatewayFixture.NewOrderNo();
            var result = _api.BarcodePay(no, 100, NotifyUrl, "条码商品", "134567890123456789");
            Assert.True(result.BusinessSuccessful, result.result_msg);
            AssertUnpaidOrder(no, result.order_no, result.out_trade_no, result.status, result.td_code);
        }

        [Fact]
        public void JsPay_WithGoldPlanAndAttach_CreatesUnpaidOrder()
        {
            var no = GatewayFixture.NewOrderNo();
            // The Gateway reads none of the extra arguments, but it verifies the RSA sign over
            // every non-empty request field, so they must also be in the text the Api signs.
            var result = _api.JsPay(no, PayWay.WXZF, 100, NotifyUrl, "公众号商品", "openid1", "wxappid", 1, "http://127.0.0.1/gold", "附加");
            Assert.True(result.BusinessSuccessful, result.result_msg);
            AssertUnpaidOrder(no, result.order_no, result.out_trade_no, result.status, result.jspay_info);
        }

        [Fact]
        public void JsPay_CreatesUnpaidOrder()
        {
            var no = GatewayFixture.NewOrderNo();
            var result = _api.JsPay(no, PayWay.WXZF, 100, NotifyUrl, "公众号商品", "openid1", "wxappid");
            Assert.True(result.BusinessSuccessful, result.result_msg);
            AssertUnpaidOrder(no, result.order_no, result.out_trade_no, result.status, result.jspay_url);
        }

        [Fact]
        public void MiniPay_CreatesUnpaidOrder()
        {
            var no = GatewayFixture.NewOrderNo();
            var result = _api.MiniPay(no, 100, NotifyUrl, "小程序商品", "openid1", "wxminiapp", 1021, "V3.0.0");
            Assert.True(result.BusinessSuccessful, result.result_msg);
            AssertUnpaidOrder(no, result.order_no, result.out_trade_no, result.status, result.jspay_info);
        }

        [Fact]
        public void WapPay_CreatesUnpaidOrder()
        {
            var no = GatewayFixture.NewOrderNo();
            var result = _api.WapPay(no, PayWay.ZFBZF, 100, NotifyUrl, "WAP商品");
            Assert.True(result.BusinessSuccessful, result.result_msg);
            AssertUnpaidOrder(no, result.order_no, result.out_trade_no, result.status, result.wap_url);
        }

        [Fact]
        public void QuickPay_CreatesUnpaidOrder()
        {
            var no = GatewayFixture.NewOrderNo();
            var result = _api.QuickPay(no, 3, 100, NotifyUrl, "快捷商品");
            Assert.True(result.BusinessSuccessful, result.result_msg);
            AssertUnpaidOrder(no, result.order_no, result.out_trade_no, result.status, result.td_code);
        }

        [Fact]
        public void IotOrderPush_CreatesUnpaidOrder()
        {
            var no = GatewayFixture.NewOrderNo();
            // The Gateway treats Iot/orderpush like the Trade pay paths and creates the order the
            // same way.
            var result = _api.IotOrderPush(no, "SN0001", 100, "IoT商品");
            Assert.True(result.BusinessSuccessful, result.result_msg);
            AssertUnpaidOrder(no, result.order_no, result.out_trade_no, result.status, result.td_code);
        }

        [Fact]
        public void QueryOrder_AnswersTheCreatedOrder()
        {
            var no = GatewayFixture.NewOrderNo();
            // An amount other than 100 shows the value is echoed, not defaulted; the Gateway
            // returns it as the string "123" and pay_way as a number.
            var created = _api.QrCodePay(no, PayWay.ZFBZF, 123, NotifyUrl, "商品");

            var result = _api.QueryOrder(no);

            Assert.True(result.BusinessSuccessful, result.result_msg);
            Assert.Equal(created.order_no, result.order_no);
            Assert.Equal(TestKeys.MerchantCode, result.merchant_code);
            Assert.Equal("123", result.amount);
            Assert.Equal((int)PayWay.ZFBZF, result.pay_way);
            Assert.Equal(OrderStaus.Pay, result.status);
        }

        [Fact]
        public void QueryIotOrder_AnswersTheCreatedOrder()
        {
            var no = GatewayFixture.NewOrderNo();
            var created = _api.IotOrderPush(no, "SN0001", 88, "IoT商品");

            var result = _api.QueryIotOrder(no);

            Assert.True(result.BusinessSuccessful, result.result_msg);
            Assert.Equal(created.order_no, result.order_no);
            Assert.Equal("88", result.amount);
            Assert.Equal(OrderStaus.Pay, result.status);
        }

        [Fact]
        public void CloseOrder_CancelsTheUnpaidOrder()
        {
            var no = GatewayFixture.NewOrderNo();
            _api.QrCodePay(no, PayWay.WXZF, 100, NotifyUrl, "商品");

            // Closing moves the order from Pay to Cancelled; the second query shows the Gateway
            // kept the change.
            var result = _api.CloseOrder(no);

            Assert.True(result.BusinessSuccessful, result.result_msg);
            Assert.Equal(no, result.out_trade_no);
            Assert.Equal(OrderStaus.Cancelled, result.status);
            Assert.Equal(OrderStaus.Cancelled, _api.QueryOrder(no).status);
        }

        [Fact]
        public void CancelIotPay_CancelsTheUnpaidOrder()
        {
            var no = GatewayFixture.NewOrderNo();
            _api.IotOrderPush(no, "SN0001", 100, "IoT商品");

            // Iot/OrderCancel takes the same close path in the Gateway as Trade/CloseOrder.
            var result = _api.CancelIotPay(no);

            Assert.True(result.BusinessSuccessful, result.result_msg);
            Assert.Equal(OrderStaus.Cancelled, _api.QueryIotOrder(no).status);
        }

        private string NewPaidOrder(int amount)
        {
            var no = GatewayFixture.NewOrderNo();
            _api.QrCodePay(no, PayWay.WXZF, amount, NotifyUrl, "商品");
            // Pay throws InvalidOperationException when the order is missing or not in Pay status,
            // so a failed QrCodePay shows up here.
            _fixture.Gateway.Pay(no);
            return no;
        }

        [Fact]
        public void Refund_OfPaidOrder_Succeeds()
        {
            var no = NewPaidOrder(100);
            var refundNo = GatewayFixture.NewOrderNo();

            // A refund of 30 from 100 leaves a balance of 100 - 30 = 70, while total_amount stays
            // at the order amount "100".
            var result = _api.Refund(no, refundNo, 30);

            Assert.True(result.BusinessSuccessful, result.result_msg);
            Assert.Equal(refundNo, result.out_refund_no);
            Assert.Equal(no, result.out_trade_no);
            Assert.Equal("100", result.total_amount);
            Assert.Equal("70", result.order_balance);
        }

        [Fact]
        public void Refund_ThatFails_SetsMinusOneAndTheQueryMessage()
        {
            var no = NewPaidOrder(100);
            var refundNo = GatewayFixture.NewOrderNo();

            // 200 exceeds the balance of 100, so the Gateway stores the refund as RefundFail with
            // "退款金额200不在订单余额100之内" yet answers the refund call itself with result_code "0"; the
            // "-1" and the message the test expects therefore come from the Api's side of the
            // call.
            var result = _api.Refund(no, refundNo, 200, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            Assert.Equal("-1", result.result_code);
            var query = _api.QueryRefundOrder(refundNo);
            Assert.Equal(OrderStaus.RefundFail, query.status);
            Assert.Equal(query.result_msg, result.result_msg);
        }

        [Fact]
        public void QueryRefundOrder_AnswersTheRefund()
        {
            var no = NewPaidOrder(100);
            var refundNo = GatewayFixture.NewOrderNo();
            // 40 fits within the balance, so the refund is stored as RefundSuccess under refundNo,
            // the key QueryRefundOrder looks up.
            var refund = _api.Refund(no, refundNo, 40);

            var result = _api.QueryRefundOrder(refundNo);

            Assert.True(result.BusinessSuccessful, result.result_msg);
            Assert.Equal(OrderStaus.RefundSuccess, result.status);
            Assert.Equal(refund.refund_no, result.refund_no);
            Assert.Equal(no, result.out_trade_no);
            Assert.Equal("40", result.refund_amount);
        }

        [Fact]
        public void QueryOpenid_IsStableForTheSameCode()
        {
            // The Gateway derives openid as "o" plus the first 12 bytes of SHA-1 over
            // "wxappid|code1" in lowercase hex, 25 characters in all, so the same appid and code
            // give the same id and another code a different one.
            var first = _api.QueryOpenid("wxappid", "code1");

            Assert.True(first.BusinessSuccessful, first.result_msg);
            Assert.False(string.IsNullOrEmpty(first.openid));
            Assert.Equal(first.openid, _api.QueryOpenid("wxappid", "code1").openid);
            Assert.NotEqual(first.openid, _api.QueryOpenid("wxappid", "code2").openid);
        }

        [Fact]
        public void QueryUnionPayUserId_IsStableForTheSameCode()
        {
            // The Gateway builds userid the same way from the auth code alone, with the prefix
            // "u".
            var first = _api.QueryUnionPayUserId("auth1");

            Assert.True(first.BusinessSuccessful, first.result_msg);
            Assert.False(string.IsNullOrEmpty(first.userid));
            Assert.Equal(first.userid, _api.QueryUnionPayUserId("auth1").userid);
            Assert.NotEqual(first.userid, _api.QueryUnionPayUserId("auth2").userid);
        }

        [Fact]
        public void QueryZfbMiniProgramShopId_AnswersTheMerchantsShopId()
        {
            // The Gateway answers with the ShopId it was built with, TestKeys.ShopId.
            var result = _api.QueryZfbMiniProgramShopId();

            Assert.True(result.BusinessSuccessful, result.result_msg);
            Assert.Equal(TestKeys.ShopId, result.ShopId);
        }

        private static string SyncBody(string status)
        {
            // The Gateway checks only that out_trade_no and status are non-empty; the other fields
            // fill the body as a full request would.
            var param = new SyncOrderStatusParam
            {
                merchant_code = TestKeys.MerchantCode,
                out_trade_no = GatewayFixture.NewOrderNo(),
                status = status,
                total_amount = 100,
                user_amount = 100,
                action_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                dish_list = new List<SyncOrderDish> { new SyncOrderDish { name = "菜", price = 100, count = 1 } }
            };
            return new JavaScriptSerializer().Serialize(param);
        }

        [Fact]
        public void SyncOrderStatus_IsAccepted()
        {
            // The Gateway answers this path with status 204 and no body, without checking any
            // sign; the test expects the Api to read that as success.
            var result = _api.SyncOrderStatus(SyncBody("paying"));

            Assert.True(result.BusinessSuccessful);
        }

        [Fact]
        public void SyncOrderStatus_WithEmptyField_AnswersCodeAndMessage()
        {
            // An empty status makes the Gateway answer status 200 with code "empty" and message
            // "status不能为空"; out_trade_no is checked first but is a fresh GUID here.
            var result = _api.SyncOrderStatus(SyncBody(""));

            Assert.False(result.BusinessSuccessful);
            Assert.Equal("empty", result.code);
            Assert.Contains("status", result.message);
        }

        [Fact]
        public void WrongAesKey_MakesTheAnswersCheckThrow()
        {
            // The Gateway signs its answer with the real AesKey, so checking it with this
            // same-length wrong key fails; Assert.Throws wants exactly Exception, not a subclass.
            var api = new VelviNixApi(TestKeys.MerchantCode, TestKeys.PrivateKey, "WrongAesKey12345");

            Assert.Throws<Exception>(() => api.QueryZfbMiniProgramShopId());
        }

        [Fact]
        public void WrongPrivateKey_GivesRespCode_OrThrowsWhenForced()
        {
            // The Gateway rejects the RSA sign with resp_code "1" and "签名错误" but still signs its
            // answer with the shared AesKey, so the answer can pass the check and come back to the
            // caller.
            var result = new VelviNixApi(TestKeys.MerchantCode, TestKeys.WrongPrivateKey, TestKeys.AesKey).QueryZfbMiniProgramShopId();
            Assert.NotEqual("0", result.resp_code);
            Assert.False(string.IsNullOrEmpty(result.resp_msg));

            // With the extra true argument the test expects the same rejection to throw
            // VelviNixException instead.
            var forced = new VelviNixApi(TestKeys.MerchantCode, TestKeys.WrongPrivateKey, TestKeys.AesKey, true);
            Assert.Throws<VelviNixException>(() => forced.QueryZfbMiniProgramShopId());
        }

        [Fact]
        public void SetLogger_ReceivesTheCallsLines()
        {
            var lines = new List<string>();
            // The logger is static, so the finally block clears it and later tests collect
            // nothing.
            VelviNixApi.SetLogger(lines.Add);
            try
            {
                _api.QueryZfbMiniProgramShopId();
            }
            finally
            {
                VelviNixApi.SetLogger(null);
            }

            Assert.NotEmpty(lines);
            Assert.All(lines, line => Assert.StartsWith("[lorratec] ", line));
            // At least one line must name the called URL.
            Assert.Contains(lines, line => line.Contains(ApiUrl.QueryZfbMiniProgramShopId));
        }

        [Fact]
        public void SetUserAgent_IsSentToTheGateway()
        {
            // The user agent is static too, so it is reset to empty after the call.
            VelviNixApi.SetUserAgent("MerchantApp/1.0");
            try
            {
                _api.QueryZfbMiniProgramShopId();
            }
            finally
            {
                VelviNixApi.SetUserAgent(string.Empty);
            }

            // LastUserAgent holds the User-Agent of the last request the Gateway handled, which is
            // this call's because tests in the collection do not run at the same time.
            Assert.Equal("MerchantApp/1.0", _fixture.Gateway.LastUserAgent);
        }
    }
}
