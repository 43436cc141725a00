using Newtonsoft.Json;

namespace ReviewInfo
{
    /// <summary>单词评测分数数据类
    /// 
    /// </summary>
    public class ReviewWordScoreInfo
    {
        /// <summary>单词突出度
        /// 
        /// </summary>
        [JsonProperty("prominence", NullValueHandling = NullValueHandling.Ignore)]
        public double Prominence { get; set; }

        /// <summary>单词评测分数
        /// </summary>
        [JsonProperty("overall", NullValueHandling = NullValueHandling.Ignore)]
        public double Overall { get; set; }

        /// <summary>单词发音准确度
        /// </summary>
        [JsonProperty("pronunciation", NullValueHandling = NullValueHandling.Ignore)]
        public double Pronunciation { get; set; }
    }
}
