/*
 * Response of the user id lookup, adding userid to ApiResponse.
 */
namespace VelviNix
{
    public class QueryUnionPayUserIdResult : ApiResponse
    {
        /// <summary>
        /// userid是用户在商户的分配的唯一标识，可用于后续下单。
        /// </summary>
        public string userid { get; set; }
    }
}
