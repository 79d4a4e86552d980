/*
 * Builds the absolute addresses of the payment gateway's endpoints. Every property works the same
 * way on each read: it fetches the LORRATECTradeGateway app setting through ConfigHelper, falls
 * back to the built-in base when that setting is missing or empty, and appends a fixed endpoint
 * path. No value is cached here, so each read repeats the lookup. VelviNixApi reads one of these
 * properties for each request it sends, so this one setting decides which server every call
 * reaches.
 */
namespace VelviNix
{
    public class ApiUrl
    {
        /// <summary>
        /// Fallback base for every property below when the setting is null or empty. Only the base
        /// is replaced, because the endpoint paths are always appended to whichever base is chosen.
        /// A configured value must therefore be the same kind of base and end just before the
        /// '/Trade', '/Merchant', '/Activity' or '/Iot' segment.
        /// </summary>
        private static string defaultGateway = "https://pay.gateway.example/v1.1";
        /// <summary>
        /// JS支付地址
        /// </summary>
        public static string JsPayGateway
        {
            // Every other property repeats this getter and changes only the appended path, so
            // changing the fallback rule means editing each getter.
            get
            {
                // Read on each access, not once; a key absent from appSettings comes back as null.
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                // IsNullOrEmpty covers both cases: a missing key gives null, and a key present
                // with an empty value also falls back to the default base.
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                // Joins with a single '/', so a base stored with a trailing slash would produce
                // '...//Trade/JsPay'. Store the base without one.
                url = string.Format("{0}/Trade/JsPay", url);
                return url;
            }
        }
        /// <summary>
        /// 酒店小程序外部支付地址
        /// </summary>
        public static string MiniPayGateway
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                // MiniPay in VelviNixApi sends the same request type as JsPay but posts to this
                // '/Trade/MiniPay' path.
                url = string.Format("{0}/Trade/MiniPay", url);
                return url;
            }
        }
        /// <summary>
        /// H5支付地址
        /// </summary>
        public static string H5PayGateway
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                url = string.Format("{0}/Trade/H5Pay", url);
                return url;
            }
        }
        /// <summary>
        /// 扫码支付地址
        /// </summary>
        public static string QrCodePayGateway
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                // The path is '/Trade/QuickPay', the same one QuickPayGateway builds, so scan-code
                // requests and quick-pay requests both reach that one endpoint.
                url = string.Format("{0}/Trade/QuickPay", url);
                return url;
            }
        }
        /// <summary>
        /// 微信小程序付款码 - 被扫
        /// </summary>
        public static string BarcodePayGateway
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                url = string.Format("{0}/Trade/BarcodePay", url);
                return url;
            }
        }
        /// <summary>
        /// 获取OpenId
        /// </summary>
        public static string QueryOpenidGateway
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                url = string.Format("{0}/Trade/QueryOpenid", url);
                return url;
            }
        }

        /// <summary>
        /// 获取WapPay网关
        /// </summary>
        public static string WapPayGateway
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                url = string.Format("{0}/Trade/WapPay", url);
                return url;
            }
        }
        /// <summary>
        /// 关闭订单
        /// </summary>
        public static string CloseOrderGateway
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                url = string.Format("{0}/Trade/CloseOrder", url);
                return url;
            }
        }
        /// <summary>
        /// 退款
        /// </summary>
        public static string RefundGateway
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                url = string.Format("{0}/Trade/Refund", url);
                return url;
            }
        }
        /// <summary>
        /// 订单查询
        /// </summary>
        public static string QueryOrderGateway
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                url = string.Format("{0}/Trade/QueryOrder", url);
                return url;
            }
        }
        /// <summary>
        /// 获取银联Userid
        /// </summary>
        public static string QueryUnionPayUserId
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                // The path ends in 'QueryUserId' even though the property is named
                // QueryUnionPayUserId.
                url = string.Format("{0}/Trade/QueryUserId", url);
                return url;
            }
        }

        /// <summary>
        /// 支付宝小程序的ShopId
        /// </summary>
        public static string QueryZfbMiniProgramShopId
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                // Unlike most properties here, this one appends a '/Merchant' path rather than
                // '/Trade'.
                url = string.Format("{0}/Merchant/AliShopIdQuery", url);
                return url;
            }
        }
        /// <summary>
        /// 退款查询
        /// </summary>
        public static string QueryRefundOrderGateway
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                // This path differs from QueryOrderGateway. VelviNixApi.Refund calls it repeatedly
                // after a refund request is accepted.
                url = string.Format("{0}/Trade/QueryRefundOrder", url);
                return url;
            }
        }
        /// <summary>
        /// 同步订单状态
        /// </summary>
        public static string SyncOrderStatus
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                // Uses the '/Activity' path. VelviNixApi posts to it through SendNoSign, with a
                // caller-built body.
                url = string.Format("{0}/Activity/SynchronizeOrderStatus", url);
                return url;
            }
        }
        /// <summary>
        /// 银联快捷支付
        /// </summary>
        public static string QuickPayGateway
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                // Same path as QrCodePayGateway.
                url = string.Format("{0}/Trade/QuickPay", url);
                return url;
            }
        }
        

        #region IoT

        /// <summary>
        /// 微信IoT扫被扫支付，付款码平台或台牌呼叫支付无需调用此接口
        /// </summary>
        public static string IotOrderPush
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                // The IoT endpoints share the '/Iot' prefix. Path casing is kept exactly as
                // written, 'orderpush' here and 'OrderQuery' below.
                url = string.Format("{0}/Iot/orderpush", url);
                return url;
            }
        }

        /// <summary>
        /// IOT查询订单
        /// </summary>
        public static string QueryIotOrderGateway
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                url = string.Format("{0}/Iot/OrderQuery", url);
                return url;
            }
        }

        /// <summary>
        /// IOT 撤销支付 ,如付款码，台牌呼叫支付，只要点击了页面的取消按钮，都需要调用此API
        /// </summary>
        public static string CancelIotPayGateway
        {
            get
            {
                string url = ConfigHelper.GetConfig("LORRATECTradeGateway");
                if (string.IsNullOrEmpty(url))
                {
                    url = defaultGateway;
                }
                // VelviNixApi sends cancel requests here using the order-lookup parameter type.
                url = string.Format("{0}/Iot/OrderCancel", url);
                return url;
            }
        }

        #endregion
    }
}
