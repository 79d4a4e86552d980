/*
 * Response of the OpenId lookup, adding openid and sub_openid fields.
 */
namespace VelviNix
{
    /// <summary>
    /// 获取Openid返回结果模型
    /// </summary>
    public class QueryOpenidResult : ApiResponse
    {
        public string openid { get; set; }
        public string sub_openid { get; set; }
    }
}
