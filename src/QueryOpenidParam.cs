/*
 * Request for the OpenId lookup: app id plus authorization code.
 */
namespace VelviNix
{
    /// <summary>
    /// 获取OpenId请求参数
    /// </summary>
    public class QueryOpenidParam : ApiParam
    {
        public string appid { get; set; }
        public string auth_code { get; set; }
    }
}
