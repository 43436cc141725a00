using Newtonsoft.Json;

namespace ReviewInfo
{
    /// <summary>请求信息类
    /// 
    /// </summary>
    public class ReviewRequestInfo
    {
        /// <summary>是否获取参数
        /// 
        /// </summary>
        [JsonProperty("getParam")]
        public int GetParam { get; set; } = 0;

        /// <summary>内核类型
        /// 
        /// </summary>
        [JsonProperty("coreType")]
        public string CoreType { get; set; }

        /// <summary>参考文本
        /// 
        /// </summary>
        [JsonProperty("refText")]
        public string RefText { get; set; }

        /// <summary>是否给出单词内部评测结果－音素级评分（重音、音素音准度、流利度等指标）
        /// 
        /// </summary>
        [JsonProperty("phoneme_output")]
        public int PhonemeOutPut { get; set; }

        /// <summary>精度控制
        /// 
        /// </summary>
        [JsonProperty("precision")]
        public double Precision { get; set; } = 0.4;
    }
}
