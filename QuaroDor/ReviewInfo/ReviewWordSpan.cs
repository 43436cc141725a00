using Newtonsoft.Json;

namespace ReviewInfo
{
    /// <summary>单词时间数据类
    /// 
    /// </summary>
    public class ReviewWordSpan
    {
        /// <summary>开始时间戳
        /// 
        /// </summary>
        [JsonProperty("start", NullValueHandling = NullValueHandling.Ignore)]
        public int StartTime { get; set; }

        /// <summary>结束时间戳
        /// </summary>
        [JsonProperty("end", NullValueHandling = NullValueHandling.Ignore)]
        public int EndTime { get; set; }
    }
}
