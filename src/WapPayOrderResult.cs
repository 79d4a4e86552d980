namespace VelviNix
{
    /// <summary>
    /// Response of WapPay, with the same fields as the H5 and QrCode results. The snake_case
    /// property names are the field names used on the wire.
    /// </summary>
    public class WapPayOrderResult : ApiResponse
    {
        /// <summary>
        /// 商户订单号
        /// 无随返参，源样返回
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// code_url地址
        /// </summary>
        public string td_code { get; set; }
        #region 返回小程序支付信息
        /// <summary>
        /// API
        /// </summary>
        public string jspay_info { get; set; }

        /// <summary>
        /// WEIXIN
        /// </summary>
        public string jspay_url { get; set; }

        /// <summary>
        /// WAP
        /// </summary>
        public string wap_url { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public OrderStaus status { get; set; }
        #endregion
    }
}
