namespace VelviNix
{
    /// <summary>
    /// Response of Trade/CloseOrder. amount comes back as a string, while the request classes use
    /// int amounts.
    /// </summary>
    public class CloseOrderResult : ApiResponse
    {
        /// <summary>
        /// 商户号
        /// </summary>
        public string merchant_code { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        public OrderStaus status { get; set; }
        /// <summary>
        /// 订单金额
        /// 源样返回
        /// </summary>
        public string amount { get; set; }
        /// <summary>
        /// 支付方式
        /// 源样返回
        /// </summary>
        public int pay_way { get; set; }
        /// <summary>
        /// 商户订单号
        /// 见7.3交易状态 
        /// </summary>
        public string out_trade_no { get; set; }
    }
}
