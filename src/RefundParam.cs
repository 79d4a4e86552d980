namespace VelviNix
{
    /// <summary>
    /// 退款请求参数
    /// </summary>
    public class RefundParam : ApiParam
    {
        /// <summary>
        /// 商户订单号
        /// 见7.3交易状态
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 商户退款订单号
        /// </summary>
        public string out_refund_no { get; set; }
        /// <summary>
        /// 退款金额
        /// 不能大于原退款金额 单位分
        /// </summary>
        public int refund_amount { get; set; }
        /// <summary>
        /// 原支付记录时间 格式yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string pay_time { get; set; }
    }
}
