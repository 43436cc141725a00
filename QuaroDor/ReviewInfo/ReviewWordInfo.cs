/*
 * Maps one word of the scoring result JSON: its text, a char type, nested scores, a start/end span
 * and a phonics list. Fields marked NullValueHandling.Ignore keep their default 0 when the JSON
 * value is null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ReviewInfo
{
    /// <summary> 单词信息类
    /// 
    /// </summary>
    public class ReviewWordInfo
    {
        /// <summary>单词
        /// 
        /// </summary>
        [JsonProperty("word")]
        public string Word { get; set; }

        /// <summary>字典类型－ǵ（是否是关键词）
        /// 
        /// </summary>
        [JsonProperty("charType", NullValueHandling = NullValueHandling.Ignore)]
        public int CharType { get; set; }

        /// <summary>分数
        /// 
        /// </summary>
        [JsonProperty("scores")]
        public ReviewWordScoreInfo ScoreInfo { get; set; }

        /// <summary>开始和结束时间戳
        /// 
        /// </summary>
        [JsonProperty("span")]
        public ReviewWordSpan SpanInfo { get; set; }

        /// <summary>
        /// Deserialized from the phonics array; it stays null when the JSON has no such field.
        /// </summary>
        [JsonProperty("phonics")]
        public List<ReviewWordPhonicsInfo> PhonicsList { get; set; }
    }
}
