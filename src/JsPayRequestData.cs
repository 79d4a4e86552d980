namespace VelviNix
{
    /// <summary>
    /// Property names are sent as the signed parameter names, so renaming one changes the request.
    /// amount is in fen, so 12.34 yuan is 1234. A null gold_plan_type is left out, but int fields
    /// such as scene are always sent.
    /// </summary>
    public class JsPayOrderParam : ApiParam
    {
        /// <summary>
        /// 支付平台唯一订单号 
        /// </summary>
        public string out_trade_no { get; set; }

        /// <summary>
        /// 支付方式 ，微信支付:1，支付宝支付:2 
        /// </summary>
        public int pay_way { get; set; }

        /// <summary>
        /// 交易金额[单位:分]
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// 通知地址
        /// </summary>
        public string notify_url { get; set; }

        /// <summary>
        /// 商品信息
        /// </summary>
        public string body { get; set; }

        /// <summary>
        /// 支付方式为1直连(微信)时
        /// </summary>
        public string openid { get; set; }

        /// <summary>
        /// 支付方式为1直连(微信)时
        /// </summary>
        public string appid { get; set; }

        /// <summary>
        /// 终端类型 0：微信app；1：微信pc  2：支付宝APP
        /// </summary>
        public int scene { get; set; }

        /// <summary>
        /// 版本号:V3.0.0
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// 黄金计划类型：1：普通计划 3：新人专享计划
        /// </summary>
        public sbyte? gold_plan_type { get; set; }

        /// <summary>
        /// Left out of both the signature and the body when null or empty.
        /// </summary>
        public string gold_plan_url { get; set; }

        /// <summary>
        /// 商户自定义的附加数据，该字段值会在返回结果中原样返回
        /// </summary>
        public string attach { get; set; }
    }

    /// <summary>
    /// JavaScriptSerializer fills this from the response JSON by matching field names.
    /// </summary>
    public class JsPayOrderResult : ApiResponse
    {
        /// <summary>
        /// 支付平台唯一订单号
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 收银台码
        /// </summary>
        public string td_code { get; set; }

        /// <summary>
        /// JSPay支付信息，生成二维码
        /// </summary>
        public string jspay_info { get; set; }

        /// <summary>
        /// JSPay支付链接
        /// </summary>
        public string jspay_url { get; set; }


        /// <summary>
        /// 微信H5直连产生的路径
        /// </summary>
        public string wap_url { get; set; }

        /// <summary>
        /// 上游系统，订单号
        /// </summary>
        public string upper_order_no { get; set; }

        /// <summary>
        /// 订单状态 
        /// </summary>
        public OrderStaus status { get; set; }

    }
}
