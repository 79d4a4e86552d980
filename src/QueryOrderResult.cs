namespace VelviNix
{
    /// <summary>
    /// Returned by both QueryOrder and QueryIotOrder. amount is a string here, and pay_way is the
    /// raw int code.
    /// </summary>
    public class QueryOrderResult : ApiResponse
    {
        /// <summary>
        /// 商户号
        /// </summary>
        public string merchant_code { get; set; }
        /// <summary>
        /// 商户订单号
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 支付时间
        /// </summary>
        public string pay_time { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        public OrderStaus status { get; set; }
        /// <summary>
        /// 订单金额
        /// </summary>
        public string amount { get; set; }
        /// <summary>
        /// 支付方式
        /// 见8.支付方式要求
        /// </summary>
        public int pay_way { get; set; }
    }
}
