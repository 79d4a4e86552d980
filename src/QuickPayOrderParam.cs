namespace VelviNix
{
    /// <summary>
    /// 银联快捷支付请求参数
    /// </summary>
    public class QuickPayOrderParam : ApiParam
    {
        /// <summary>
        /// 必填
        /// 商户订单号
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 必填
        /// 订单金额
        /// 订单金额单位分, 支付宝是元需要转换
        /// </summary>
        public int amount { get; set; }
        /// <summary>
        /// 必填
        /// 异步回调URL 无特殊要求
        /// </summary>
        public string notify_url { get; set; }
        /// <summary>
        /// 商品描述
        /// </summary>
        public string body { get; set; }
        /// <summary>
        /// 花呗期数 数字（3,6,12）
        /// </summary>
        public int installment_number { get; set; }
    }
}
