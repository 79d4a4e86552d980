namespace VelviNix
{
    using System.Web;
    using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

    /// <summary>
    /// 订单状态 
    /// </summary>
    public enum OrderStaus
    {
        /// <summary>
        /// 待支付 
        /// </summary>
        Pay = 1,
        /// <summary>
        /// 已取消 
        /// </summary>
        Cancelled = 2,
        /// <summary>
        /// 已支付 
        /// </summary>
        PaySuccess = 3,
        /// <summary>
        /// 支付失败 
        /// </summary>
        PayFail = 4,
        /// <summary>
        /// 已退款
        /// </summary>
        Refund = 5,
        /// <summary>
        /// 退款成功
        /// </summary>
        RefundSuccess = 6,
        /// <summary>
        /// 退款失败
        /// </summary>
        RefundFail = 7
    }
    /// <summary>
    /// 签名场景
    /// </summary>
    internal enum SignScene
    {
        /// <summary>
        /// Implicit values: CheckResponse is 0 and is therefore the default; CheckNotify is 1.
        /// </summary>
        CheckResponse,
        CheckNotify
    }
    /// <summary>
    /// 支付方式标志（扫微信码（H5））
    /// </summary>
    public enum PayFlag
    {
        /// <summary>
        /// 微信二维码（SACN方式生成图片的时候会用到）
        /// </summary>
        QRCode = 0,
        /// <summary>
        /// 微信客户端浏览器（H5支付）
        /// </summary>
        Native = 1,
        /// <summary>
        /// 微信公众号
        /// </summary>
        NotNative = 2,
        /// <summary>
        /// 微信小程序
        /// </summary>
        MiniProgram = 3,
    }
    /// <summary>
    /// 支付方式 
    /// </summary>
    public enum PayWay
    {
        /// <summary>
        /// 微信
        /// </summary>
        WXZF = 1,
        /// <summary>
        /// 支付宝
        /// </summary>
        ZFBZF = 2, 
        /// <summary>
        /// 银联
        /// </summary>
        UnionPay=11,
        /// <summary>
        /// 随指惠支付
        /// </summary>
        SZHB=12,
        /// <summary>
        /// 云闪付支付
        /// </summary>
        YZF =13
    }
}
