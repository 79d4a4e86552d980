namespace VelviNix
{
    /// <summary>
    /// 微信IOT扫被扫支付，付款码时传递参数 前端调用Iot/orderPush 接口后 传参
    /// </summary>
    public class IotOrderPushParam : ApiParam
    {
        /// <summary>
        /// 交易单号
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 交易金额
        /// </summary>
        public int amount { get; set; }
        /// <summary>
        /// sn
        /// </summary>
        public string sn { get; set; }

        /// <summary>
        /// Goods description, filled from the body argument of IotOrderPush.
        /// </summary>
        public string body { get; set; }
    }
}
