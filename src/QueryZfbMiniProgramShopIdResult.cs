/*
 * Response of the shop id lookup, adding ShopId to ApiResponse.
 */
namespace VelviNix
{
    public class QueryZfbMiniProgramShopIdResult : ApiResponse
    {
        public string ShopId { get; set; }
    }
}
