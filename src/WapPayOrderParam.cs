namespace VelviNix
{
    /// <summary>
    /// Request body for Trade/WapPay, with the same fields as QrCodePayOrderParam. amount is in
    /// fen, as the WapPay doc states.
    /// </summary>
    public class WapPayOrderParam : ApiParam
    {
        /// <summary>
        /// 必填
        /// 商户订单号
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 必填
        /// 订单金额
        /// </summary>
        public int amount { get; set; }
        /// <summary>
        /// 必填
        /// 支付方式
        /// </summary>
        public int pay_way { get; set; }
        /// <summary>
        /// 必填
        /// 异步回调URL 无特殊要求
        /// </summary>
        public string notify_url { get; set; }
        /// <summary>
        /// 商品描述
        /// </summary>
        public string body { get; set; }
    }
}
