using Newtonsoft.Json;

namespace ReviewInfo
{
    /// <summary> APP信息类
    /// 
    /// </summary>
    public class ReviewAPPInfo
    {
        /// <summary> 用户信息
        ///  
        /// </summary>
        [JsonProperty("userId")]
        public string UserId { get; set; }
    }
}
