using Newtonsoft.Json;

namespace ReviewInfo
{
    /// <summary>参数类
    /// 
    /// </summary>
    public class ReviewParameter
    {
        /// <summary>APPinfo对象
        /// 
        /// </summary>
        [JsonProperty("app")]
        public ReviewAPPInfo AppInfo { get; set; }

        /// <summary>音频信息对象
        /// 
        /// </summary>
        [JsonProperty("audio")]
        public ReviewAudioInfo AudioInfo { get; set; }

        /// <summary>请求信息对象
        /// 
        /// </summary>
        [JsonProperty("request")]
        public ReviewRequestInfo RequestInfo { get; set; }

        /// <summary>内核类型
        /// cloud
        /// </summary>
        [JsonProperty("coreProvideType")]
        public string CoreType { get; set; } = "cloud";

    }
}
