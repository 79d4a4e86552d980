/*
 * Request carrying the temporary userAuthCode to exchange for a user id.
 */
namespace VelviNix
{
    public class QueryUnionPayUserIdParam : ApiParam
    {
        /// <summary>
        /// 必填
        /// 临时授权码AuthCode
        /// </summary>
        public string userAuthCode { get; set; }
    }
}
