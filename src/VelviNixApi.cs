/*
 * Wraps the payment gateway's endpoints for one merchant. Each instance method fills a request
 * parameter object with the stored merchant code and the caller's values, then passes it with the
 * private key, the AES key and an ApiUrl address to a RequestSender, which returns the typed
 * response. The keys and the failure flag are fixed at construction and shared by every call.
 * Refund goes further and polls QueryRefundOrder until a final refund status appears or a query
 * limit is reached. The static members hold process-wide settings, a logger delegate and the
 * NetUtil user agent, and read an incoming payment notification from the current request body.
 */
using System;
using System.Web;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Net;

namespace VelviNix
{
    public class VelviNixApi
    {
        private string _merchantCode;
        private string _privateKey;
        private string _aesKey;
        /// <summary>
        /// Copied into RequestSender once, in the constructor. The sender receives the bool by
        /// value, so a later change to this field would not reach it.
        /// </summary>
        private bool _forceErrorOnBusinessFailed;
        /// <summary>
        /// One sender per instance, created in the constructor and reused for every request this
        /// instance makes.
        /// </summary>
        private RequestSender _requester;
        /// <summary>
        /// Static, so a single logger is shared by all instances and by the static
        /// GetCallBackParam; while it is null, Log does nothing.
        /// </summary>
        private static Action<string> _logger;

        /// <summary>
        /// VelviNixApi 构造函数
        /// </summary>
        /// <param name="merchantCode">商户号</param>
        /// <param name="privateKey">私钥</param>
        /// <param name="aesKey">密钥</param>
        /// <param name="forceErrorOnBusinessFailed">业务失败是否抛异常</param>
        public VelviNixApi(string merchantCode, string privateKey, string aesKey, bool forceErrorOnBusinessFailed = false)
        {
            _merchantCode = merchantCode;
            _privateKey = privateKey;
            _aesKey = aesKey;
            _forceErrorOnBusinessFailed = forceErrorOnBusinessFailed;
            _requester = new RequestSender(_forceErrorOnBusinessFailed);
        }
        #region PC


        /// <summary>
        /// WAP/H5支付
        /// </summary>
        /// <param name="out_trade_no">商户订单号</param>
        /// <param name="payWay">支付方式</param>
        /// <param name="amount">订单金额(单位分)</param>
        /// <param name="jump_url">WAP/H5服务网址</param>
        /// <param name="notify_url">异步回调URL</param>
        /// <param name="body">商品描述</param>
        /// <returns></returns>
        public H5PayOrderResult H5Pay(string out_trade_no, PayWay payWay, int amount, string jump_url, string notify_url, string body)
        {
            // Amounts are integer cents, and the PayWay enum is sent as its integer code through
            // the cast.
            var param = new H5PayOrderParam()
            {
                amount = amount,
                jump_url = jump_url,
                merchant_code = _merchantCode,
                notify_url = notify_url,
                out_trade_no = out_trade_no,
                pay_way = (int)payWay,
                body = body
            };

            return _requester.Send<H5PayOrderResult>(ApiUrl.H5PayGateway, _privateKey, _aesKey, param);
        }
        /// <summary>
        /// PC扫码支付
        /// </summary>
        /// <param name="out_trade_no">商户订单号</param>
        /// <param name="payWay">支付方式</param>
        /// <param name="amount">订单金额(单位分)</param>
        /// <param name="notify_url">异步回调URL</param>
        /// <param name="body">商品描述</param>
        /// <returns></returns>
        public QrCodePayOrderResult QrCodePay(string out_trade_no, PayWay payWay, int amount, string notify_url, string body)
        {
            var param = new QrCodePayOrderParam()
            {
                amount = amount,
                merchant_code = _merchantCode,
                notify_url = notify_url,
                out_trade_no = out_trade_no,
                pay_way = (int)payWay,
                body = body
            };

            var result = _requester.Send<QrCodePayOrderResult>(ApiUrl.QrCodePayGateway, _privateKey, _aesKey, param);
            // After the call, td_code is overwritten with jspay_url. Callers reading td_code get
            // the jspay_url value, and get null if jspay_url is null, whatever td_code the gateway
            // returned.
            result.td_code = result.jspay_url;
            return result;

        }

        /// <summary>
        /// 条码支付
        /// </summary>
        /// <param name="out_trade_no">商户订单号</param>
        /// <param name="amount">订单金额(单位分)</param>
        /// <param name="notify_url">异步回调URL</param>
        /// <param name="body">商品描述</param>
        /// <param name="auth_code">支付授权码 由客户的付款码返回</param>
        /// <returns></returns>
        public BarcodePayOrderResult BarcodePay(string out_trade_no, int amount, string notify_url, string body, string auth_code)
        {
            // No pay_way is set here; the request instead carries the auth_code read from the
            // customer's payment code.
            var param = new BarcodePayOrderParam()
            {
                amount = amount,
                merchant_code = _merchantCode,
                notify_url = notify_url,
                out_trade_no = out_trade_no,
                body = body,
                auth_code = auth_code
            };
            return _requester.Send<BarcodePayOrderResult>(ApiUrl.BarcodePayGateway, _privateKey, _aesKey, param);
        }

        /// <summary>
        /// 获取OpenId 接口
        /// </summary>
        /// <param name="appId">小程序appid</param>
        /// <param name="autoCode">由微信授权登录获取</param>
        /// <returns></returns>
        public QueryOpenidResult QueryOpenid(string appId, string autoCode)
        {
            // The autoCode argument is sent in the auth_code field.
            var param = new QueryOpenidParam()
            {
                appid = appId,
                auth_code = autoCode,
                merchant_code = _merchantCode
            };
            return _requester.Send<QueryOpenidResult>(ApiUrl.QueryOpenidGateway, _privateKey, _aesKey, param);
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="obj">待验证的参数</param>
        /// <returns></returns>
        public bool CheckSign(Dictionary<string, object> obj)
        {
            // Verifies a dictionary of received values with this instance's AES key and reports
            // the outcome as a bool. It does not go through CallBackParam.CheckSign.
            return _requester.TryCheckSign(obj, _aesKey);
        }
        #endregion

        #region 手机支付

        /// <summary>
        /// 微信公众号支付
        /// </summary>
        /// <param name="out_trade_no">商户订单号</param>
        /// <param name="payWay">支付方式</param>
        /// <param name="amount">订单金额(单位分)</param>
        /// <param name="notify_url">异步回调URL</param>
        /// <param name="body">商品描述</param>
        /// <param name="openId">用户微信openid</param>
        /// <param name="appid">微信公众号APPID</param>
        /// <param name="gold_plan_type">0：直接金牌模式 ,1： 引导金牌模式，为空或其他不开启金牌</param>
        /// <param name="gold_plan_url">引导模式地址</param>
        /// <returns></returns>
        public JsPayOrderResult JsPay(string out_trade_no, PayWay payWay, int amount, string notify_url, string body, string openId, string appid, sbyte? gold_plan_type, string gold_plan_url, string attach = null)
        {
            // gold_plan_type is a nullable sbyte, so null is passed through unchanged; attach
            // defaults to null when omitted.
            var param = new JsPayOrderParam()
            {
                amount = amount,
                merchant_code = _merchantCode,
                notify_url = notify_url,
                out_trade_no = out_trade_no,
                body = body,
                openid = openId,
                pay_way = (int)payWay,
                appid = appid,
                gold_plan_url = gold_plan_url,
                gold_plan_type = gold_plan_type,
                attach = attach
            };
            return _requester.Send<JsPayOrderResult>(ApiUrl.JsPayGateway, _privateKey, _aesKey, param);
        }

        /// <summary>
        ///  微信公众号支付
        /// </summary>
        /// <param name="out_trade_no">商户订单号</param>
        /// <param name="payWay">支付方式</param>
        /// <param name="amount">订单金额(单位分)</param>
        /// <param name="notify_url">异步回调URL</param>
        /// <param name="body">商品描述</param>
        /// <param name="openId">用户微信openid</param>
        /// <param name="appid">微信公众号APPID</param>
        /// <returns></returns>
        public JsPayOrderResult JsPay(string out_trade_no, PayWay payWay, int amount, string notify_url, string body, string openId, string appid)
        {
            // This shorter overload passes null for both gold-plan arguments and leaves attach at
            // its default of null.
            return JsPay(out_trade_no, payWay, amount, notify_url, body, openId, appid, null, null);
        }

        /// <summary>
        /// 微信/支付宝小程序支付（酒店小程序专用）
        /// </summary>
        /// <param name="out_trade_no">商户订单号</param>
        /// <param name="amount">订单金额(单位分)</param>
        /// <param name="notify_url">异步回调URL</param>
        /// <param name="body">商品描述</param>
        /// <param name="openId">用户微信openid</param>
        /// <param name="appid">微信小程序APPID</param>
        /// <param name="scene">当场景值是1021，apk，2000，小程序下必传</param>
        /// <param name="version">酒店小程序版本，必传酒店小程序，只能是从酒店小程序获取到的版本</param>
        /// <param name="payWay">支付方式 15 微信 20支付宝</param>
        /// <returns></returns>
        public JsPayOrderResult MiniPay(string out_trade_no, int amount, string notify_url, string body, string openId, string appid, int scene, string version = "", PayWay payWay = PayWay.WXZF)
        {
            // Reuses JsPayOrderParam but fills scene and version instead of the gold-plan fields,
            // and posts to MiniPayGateway. When omitted, version is sent as an empty string and
            // payWay defaults to PayWay.WXZF.
            var param = new JsPayOrderParam()
            {
                amount = amount,
                merchant_code = _merchantCode,
                notify_url = notify_url,
                out_trade_no = out_trade_no,
                body = body,
                openid = openId,
                pay_way = (int)payWay,
                appid = appid,
                scene = scene,
                version = version
            };
            return _requester.Send<JsPayOrderResult>(ApiUrl.MiniPayGateway, _privateKey, _aesKey, param);
        }

        /// <summary>
        /// Wap支付
        /// </summary>
        /// <param name="out_trade_no">商户订单号</param>
        /// <param name="payWay">支付方式</param>
        /// <param name="amount">订单金额(单位分)</param>
        /// <param name="notify_url">异步回调URL</param>
        /// <param name="body">商品描述</param>
        /// <returns></returns>
        public WapPayOrderResult WapPay(string out_trade_no, PayWay payWay, int amount, string notify_url, string body)
        {
            var param = new WapPayOrderParam()
            {
                amount = amount,
                merchant_code = _merchantCode,
                notify_url = notify_url,
                out_trade_no = out_trade_no,
                body = body,
                pay_way = (int)payWay
            };
            return _requester.Send<WapPayOrderResult>(ApiUrl.WapPayGateway, _privateKey, _aesKey, param);
        }

        /// <summary>
        /// 银联快捷支付
        /// </summary>
        /// <param name="out_trade_no">商户订单号</param>
        /// <param name="installment_number">花呗期数（3,6,12）</param>
        /// <param name="amount">订单金额</param>
        /// <param name="notify_url">异步回调URL</param>
        /// <param name="body">商品描述</param>
        /// <returns></returns>
        public QrCodePayOrderResult QuickPay(string out_trade_no, int installment_number, int amount, string notify_url, string body)
        {
            // No pay_way is set; installment_number is passed as given. The response type is
            // QrCodePayOrderResult, but unlike QrCodePay, td_code is left as the gateway returned
            // it. QuickPayGateway builds the same path as QrCodePayGateway.
            var param = new QuickPayOrderParam()
            {
                amount = amount,
                merchant_code = _merchantCode,
                notify_url = notify_url,
                out_trade_no = out_trade_no,
                body = body,
                installment_number = installment_number
            };
            return _requester.Send<QrCodePayOrderResult>(ApiUrl.QuickPayGateway, _privateKey, _aesKey, param);
        }
        #endregion

        /// <summary>
        /// 关闭订单
        /// </summary>
        /// <param name="out_trade_no">商户订单号</param>
        /// <returns></returns>
        /// <exception cref="VelviNixException"></exception>
        public CloseOrderResult CloseOrder(string out_trade_no)
        {
            var param = new CloseOrderParam()
            {
                merchant_code = _merchantCode,
                out_trade_no = out_trade_no
            };
            return _requester.Send<CloseOrderResult>(ApiUrl.CloseOrderGateway, _privateKey, _aesKey, param);
        }

        /// <summary>
        /// 退款
        /// </summary>
        /// <param name="out_trade_no">商户订单号</param>
        /// <param name="out_refund_no">商户退款订单号</param>
        /// <param name="refund_amount">退款金额</param>
        /// <param name="pay_time">原支付记录时间</param>
        /// <returns></returns>
        /// <exception cref="VelviNixException"></exception>
        public RefundResult Refund(string out_trade_no, string out_refund_no, int refund_amount, string pay_time)
        {
            var param = new RefundParam()
            {
                merchant_code = _merchantCode,
                out_trade_no = out_trade_no,
                out_refund_no = out_refund_no,
                refund_amount = refund_amount,
                pay_time = pay_time
            };
            // A refund request is sent once. The refund query below runs only when this call
            // reports business success.
            var result = _requester.Send<RefundResult>(ApiUrl.RefundGateway, _privateKey, _aesKey, param);
            //退款请求后轮询状态
            if (result.BusinessSuccessful)
            {
                // queryCount counts finished queries. The loop exits on a final status or when the
                // 11th query finishes (count 11 > 10), so at most 11 QueryRefundOrder calls run
                // back to back with no wait between them.
                int queryCount = 0;
                while (true)
                {
                    var queryResult = QueryRefundOrder(out_refund_no);
                    // A failed query, or a status that is neither RefundFail nor RefundSuccess (a
                    // refund still in progress, for example), only counts toward the limit.
                    if (queryResult.BusinessSuccessful)
                    {
                        if (queryResult.status == OrderStaus.RefundFail || queryResult.status == OrderStaus.RefundSuccess)
                        {
                            if (queryResult.status == OrderStaus.RefundSuccess)
                            {
                                // On RefundSuccess the original refund response is returned
                                // unchanged.
                                return result;
                            }
                            else
                            {
                                // On RefundFail the refund response is marked failed: result_code
                                // becomes "-1" and result_msg is copied from the query. Callers
                                // therefore see a failure even though the refund request itself
                                // was accepted.
                                result.result_code = "-1";
                                result.result_msg = queryResult.result_msg;
                                return result;
                            }
                        }
                    }
                    queryCount++;
                    if (queryCount > 10)
                    {
                        break;
                    }
                }
            }
            // Reached when the refund request failed, so no polling ran, or after 11 queries with
            // no final status. In the second case the result still carries the refund call's own
            // successful outcome.
            return result;
        }

        /// <summary>
        /// 退款
        /// </summary>
        /// <param name="out_trade_no">商户订单号</param>
        /// <param name="out_refund_no">商户退款订单号</param>
        /// <param name="refund_amount">退款金额</param>
        /// <returns></returns>
        /// <exception cref="VelviNixException"></exception>
        public RefundResult Refund(string out_trade_no, string out_refund_no, int refund_amount)
        {
            // The original payment time is sent as an empty string.
            return Refund(out_trade_no, out_refund_no, refund_amount, string.Empty);
        }

        /// <summary>
        /// 订单
        /// </summary>
        /// <param name="out_trade_no">商户订单号</param>
        /// <returns></returns>
        /// <exception cref="VelviNixException"></exception>
        public QueryOrderResult QueryOrder(string out_trade_no)
        {
            var param = new QueryOrderParam()
            {
                merchant_code = _merchantCode,
                out_trade_no = out_trade_no
            };
            return _requester.Send<QueryOrderResult>(ApiUrl.QueryOrderGateway, _privateKey, _aesKey, param);
        }

        /// <summary>
        /// 退款查询
        /// </summary>
        /// <param name="out_refund_no">商户退款订单号</param>
        /// <returns></returns>
        /// <exception cref="VelviNixException"></exception>
        public QueryRefundOrderResult QueryRefundOrder(string out_refund_no)
        {
            var param = new QueryRefundOrderParam()
            {
                merchant_code = _merchantCode,
                out_refund_no = out_refund_no
            };
            return _requester.Send<QueryRefundOrderResult>(ApiUrl.QueryRefundOrderGateway, _privateKey, _aesKey, param);
        }

        /// <summary>
        /// 银联快捷支付获取会员号
        /// </summary>
        /// <param name="userAuthCode">临时授权码AuthCode</param>
        /// <returns></returns>
        public QueryUnionPayUserIdResult QueryUnionPayUserId(string userAuthCode)
        {
            var param = new QueryUnionPayUserIdParam()
            {
                merchant_code = _merchantCode,
                userAuthCode = userAuthCode
            };
            return _requester.Send<QueryUnionPayUserIdResult>(ApiUrl.QueryUnionPayUserId, _privateKey, _aesKey, param);
        }

        /// <summary>
        /// 查询支付宝小程序ShopId
        /// </summary>
        /// <returns></returns>
        public QueryZfbMiniProgramShopIdResult QueryZfbMiniProgramShopId()
        {
            // A bare ApiParam carrying only merchant_code, because this query takes no other
            // input.
            var param = new ApiParam()
            {
                merchant_code = _merchantCode
            };
            return _requester.Send<QueryZfbMiniProgramShopIdResult>(ApiUrl.QueryZfbMiniProgramShopId, _privateKey, _aesKey, param);
        }

        /// <summary>
        /// 同步订单状态
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        public SyncOrderStatusResult SyncOrderStatus(string body)
        {
            // Nothing from this instance but the keys goes into the request; the caller supplies
            // the complete body string. HTTP 204 No Content is passed to SendNoSign as the list of
            // accepted status codes.
            var okStatusCodes = new List<HttpStatusCode> { HttpStatusCode.NoContent };
            return  _requester.SendNoSign<SyncOrderStatusResult>(ApiUrl.SyncOrderStatus, _privateKey, _aesKey, body, okStatusCodes);
        }

        /// <summary>
        /// 获取支付通知
        /// </summary>
        /// <returns></returns>
        public static CallBackParam GetCallBackParam()
        {
            // An empty body is logged, and the method still goes on to deserialize it.
            string jsonData = NetUtil.GetRequestBody();
            if (string.IsNullOrEmpty(jsonData))
            {
                Log("GetCallBack error:" + jsonData);
            }
            var serializer = new JavaScriptSerializer();
            // The returned object's signature is not checked here. Callers must call CheckSign on
            // it with their AES key before trusting it.
            return serializer.Deserialize<CallBackParam>(jsonData);
        }
        /// <summary>
        /// 设定日志
        /// </summary>
        /// <param name="logger">日志委托</param>
        public static void SetLogger(Action<string> logger)
        {
            // Static and process-wide. Passing null turns logging off for every instance.
            _logger = logger;
        }

        /// <summary>
        /// 设置user_agent
        /// </summary>
        /// <param name="userAgent">user_agent字符串</param>
        public static void SetUserAgent(string userAgent)
        {
            // Writes the static NetUtil.user_agent, so the value applies to all later requests in
            // the process.
            NetUtil.user_agent = userAgent;
        }
        /// <summary>
        /// Log
        /// </summary>
        /// <param name="msg"></param>
        internal static void Log(string msg)
        {
            if (_logger == null)
            {
                return;
            }
            // Every message is given a fixed prefix before it reaches the logger.
            _logger("[lorratec] " + msg);
        }

        /// <summary>
        /// wx iot static pay 微信IoT 接口 静态二维码调用 开始， 结束 都调用此接口
        /// 用户扫机子上的码 进行支付 此接口不发起取消支付， 渠道需自行处理取消支付流程
        /// 如果用户/自助扫机子上的码 此接口会发起自动取消支付, 'orderpush' ,如果场景为台牌呼叫或者付款码支付需要自行调用取消此次支付
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <param name="amount"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public BarcodePayOrderResult IotOrderPush(string out_trade_no, string sn, int amount, string body)
        {
            // The sn value is passed through as given. The reply is read as a
            // BarcodePayOrderResult.
            var param = new IotOrderPushParam()
            {
                amount = amount,
                merchant_code = _merchantCode,
                out_trade_no = out_trade_no,
                body = body,
                sn = sn
            };
            return _requester.Send<BarcodePayOrderResult>(ApiUrl.IotOrderPush, _privateKey, _aesKey, param);
        }

        /// <summary>
        /// wx iot query 微信IoT查询接口
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <returns></returns>
        
        public QueryOrderResult QueryIotOrder(string out_trade_no)
        {
            // Same parameter and result types as QueryOrder; only the address differs, the IoT
            // one.
            var param = new QueryOrderParam()
            {
                merchant_code = _merchantCode,
                out_trade_no = out_trade_no
            };
            return _requester.Send<QueryOrderResult>(ApiUrl.QueryIotOrderGateway, _privateKey, _aesKey, param);
        }
        /// <summary>
        /// wx iot cacelpay 微信IoT取消接口 , 用户扫机子上的 付款码 呼叫 都需要调用此接口
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <returns></returns>
        public ApiResponse CancelIotPay(string out_trade_no)
        {
            // Reuses QueryOrderParam because cancelling needs only merchant_code and out_trade_no.
            // The reply is a plain ApiResponse.
            var param = new QueryOrderParam()
            {
                merchant_code = _merchantCode,
                out_trade_no = out_trade_no
            };
            return _requester.Send<ApiResponse>(ApiUrl.CancelIotPayGateway, _privateKey, _aesKey, param);
        }
    }
}
