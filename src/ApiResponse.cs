namespace VelviNix
{
    using System.Web;
    using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
    /// <summary>
    /// BusinessSuccessful is true only when resp_code and result_code are both exactly "0"; a null
    /// code counts as failure. It is computed, so CheckSign drops a field of that name before
    /// verifying.
    /// </summary>
    public class ApiResponse
    {
        /// <summary>
        /// 聚合支付平台订单号
        /// </summary>
        public string order_no { get; set; }

        /// <summary>
        /// 返回码，聚合支付平台系统级返回码。
        /// </summary>
        public string resp_code { get; set; }

        /// <summary>
        /// 返回信息，聚合支付平台系统级响应信息
        /// </summary>
        public string resp_msg { get; set; }

        /// <summary>
        /// 态返码，聚合支付平台业务级返回码
        /// </summary>
        public string result_code { get; set; }

        /// <summary>
        /// 状态信息，聚合支付平台业务级返回信息
        /// </summary>
        public string result_msg { get; set; }

        /// <summary>
        /// 签名串，用于验证签名正确性
        /// </summary>
        public string sign { get; set; }

        /// <summary>
        /// 业务是否走成功 
        /// </summary>
        public bool BusinessSuccessful { get { return resp_code == "0" && result_code == "0"; } }
    }
}
