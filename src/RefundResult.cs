namespace VelviNix
{
    /// <summary>
    /// Refund may overwrite result_code with "-1" and result_msg with the query's message when the
    /// polled refund ends in failure.
    /// </summary>
    public class RefundResult : ApiResponse
    {
        /// <summary>
        /// 商户退款订单号
        /// 源样返回
        /// </summary>
        public string out_refund_no { get; set; }
        /// <summary>
        /// 商户订单号
        /// 源样返回
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 聚合退款单号
        /// </summary>
        public string refund_no { get; set; }
        /// <summary>
        /// 订单原金额
        /// 源样返回
        /// </summary>
        public string total_amount { get; set; }
        /// <summary>
        /// 退款后剩余金额
        /// </summary>
        public string order_balance { get; set; }
    }
}
