namespace VelviNix
{
    /// <summary>
    /// 退款查询请求参数
    /// </summary>
    public class QueryRefundOrderParam : ApiParam
    {
        /// <summary>
        /// 商户退款订单号
        /// </summary>
        public string out_refund_no { get; set; }
    }
}
