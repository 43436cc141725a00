using Newtonsoft.Json;
using System.Collections.Generic;

namespace ReviewInfo
{
    /// <summary>评测结果数据类
    /// 
    /// </summary>
    public class ReviewResultInfo
    {
        /// <summary>总分
        /// 
        /// </summary>
        [JsonProperty("overall", NullValueHandling = NullValueHandling.Ignore)]
        public double TotalScore { get; set; }

        /// <summary>单词列表
        /// 
        /// </summary>
        [JsonProperty("words")]
        public List<ReviewWordInfo> WordList { get; set; }

        /// <summary>流利度
        /// 
        /// </summary>
        [JsonProperty("fluency", NullValueHandling = NullValueHandling.Ignore)]
        public double Fluency { get; set; }

        /// <summary>时长
        /// 
        /// </summary>
        [JsonProperty("duration", NullValueHandling = NullValueHandling.Ignore)]
        public double Duration { get; set; }

        /// <summary>句尾语调
        /// 
        /// </summary>
        [JsonProperty("rear_tone")]
        public string RearTone { get; set; }

        /// <summary>语速
        /// 
        /// </summary>
        [JsonProperty("speed", NullValueHandling = NullValueHandling.Ignore)]
        public int Speed { get; set; }

        /// <summary>警告列表
        /// 
        /// </summary>
        [JsonProperty("warning")]
        public List<ReviewWarningInfo> WarningList { get; set; }

        /// <summary>完整性
        /// 
        /// </summary>
        [JsonProperty("integrity", NullValueHandling = NullValueHandling.Ignore)]
        public double Integrity { get; set; }

        /// <summary>发音准确度
        /// 
        /// </summary>
        [JsonProperty("pronunciation", NullValueHandling = NullValueHandling.Ignore)]
        public double Pronunciation { get; set; }

        /// <summary>韵律
        /// 
        /// </summary>
        [JsonProperty("rhythm", NullValueHandling = NullValueHandling.Ignore)]
        public double Rhythm { get; set; }

        /// <summary>
        /// 内核版本
        /// </summary>
        [JsonProperty("kernel_version")]
        public string KernelVersion { get; set; }

        /// <summary>
        /// 资源版本
        /// </summary>
        [JsonProperty("resource_version")]
        public string ResourceVersion { get; set; }
    }
}
