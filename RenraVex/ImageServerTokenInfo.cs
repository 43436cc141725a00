namespace RenraVex
{
    /// <summary>
    /// 图片服务器令牌
    /// </summary>
    public class ImageServerTokenInfo
    {
        /// <summary>
        /// 服务器返回状态
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("StatusCode", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int StatusCode { get; set; }
        /// <summary>
        /// AccessKeyId
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("AccessKeyId")]
        public string KeyId { get; set; }
        /// <summary>
        /// AccessKeySecret
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("AccessKeySecret")]
        public string KeySecret { get; set; }
        /// <summary>
        /// SecurityToken
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("SecurityToken")]
        public string Token { get; set; }
        /// <summary>
        /// 过期时间
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("Expiration")]
        public string ExpirationTime { get; set; }
    }
}
