namespace VelviNix
{
    /// <summary>
    /// 撤销订单参数
    /// </summary>
    public class CloseOrderParam : ApiParam
    {
        /// <summary>
        /// 商户订单号
        /// 见7.3交易状态 
        /// </summary>
        public string out_trade_no { get; set; }
    }
}
