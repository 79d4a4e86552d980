/*
 * Delivery states numbered 1 to 4: not delivered, delivering, delivered, delivery failed.
 */
namespace VelviNix
{
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    public enum DeliverStatus
    {
        未投递 = 1,
        投递中 = 2,
        投递成功 = 3,
        投递失败 = 4
    }
}
