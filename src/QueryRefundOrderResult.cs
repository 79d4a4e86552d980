namespace VelviNix
{
    /// <summary>
    /// Refund polls this type. Only RefundSuccess and RefundFail end the polling; any other status
    /// keeps it going until the retry limit. Amounts come back as strings.
    /// </summary>
    public class QueryRefundOrderResult : ApiResponse
    {
        /// <summary>
        /// 商户号
        /// </summary>
        public string merchant_code { get; set; }
        /// <summary>
        /// 订单状态
        /// 10:支付成功；12:未支付；20：退款失败 21：退款成功 ， 22：退款中
        /// </summary>
        public OrderStaus status { get; set; }
        /// <summary>
        /// 商户订单号
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 聚合订单号
        /// </summary>
        public string refund_no { get; set; }
        /// <summary>
        /// 商户退款订单号
        /// </summary>
        public string out_refund_no { get; set; }
        /// <summary>
        /// 退款金额
        /// </summary>
        public string refund_amount { get; set; }
        /// <summary>
        /// 订单原始金额
        /// </summary>
        public string total_amount { get; set; }
        /// <summary>
        /// 退款支付时间
        /// </summary>
        public string refund_time { get; set; }
    }
}
