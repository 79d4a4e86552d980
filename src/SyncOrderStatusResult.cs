namespace VelviNix
{
    /// <summary>
    /// 同步订单接口返回模型
    /// </summary>
    public class SyncOrderStatusResult : ApiResponse
    {
        /// <summary>
        /// api error code
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// api error message
        /// </summary>
        public string message { get; set; }
    }
    /// <summary>
    /// 返回错误详细状态
    /// </summary>
    public class SyncOrderStatusDetail
    {
        /// <summary>
        /// 错误出现字段
        /// </summary>
        public string field { get; set; }
        /// <summary>
        /// 错误详情
        /// </summary>
        public string value { get; set; }
        /// <summary>
        /// 错误原因'malformed'- 请求json格式不正确 'empty'- 字段不能为空 'invalid'- 字段不符合api文档要求 'duplicate'- 重复的字段
        /// </summary>
        public string issue { get; set; }
        /// <summary>
        /// 错误出现位置 'body'- 错误在请求json的body体 'path'- 错误在url path中
        /// </summary>
        public string location { get; set; }
    }
}
