using Newtonsoft.Json;

namespace ReviewInfo
{
    /// <summary>警告信息类
    /// 
    /// </summary>
    public class ReviewWarningInfo
    {
        /// <summary>
        /// 警告码
        /// </summary>
        [JsonProperty("code", NullValueHandling = NullValueHandling.Ignore)]
        public double Code { get; set; }

        /// <summary>
        /// 警告信息
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
