using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 句子听写信息类
    /// </summary>
    public class SentenDictateInfo
    {
        /// <summary>
        /// 书本Id
        /// </summary>
        [JsonProperty("book_id")]
        public int BookId { get; set; }

        /// <summary>
        /// 单元Id
        /// </summary>
        [JsonProperty("unit_id", NullValueHandling = NullValueHandling.Ignore)]
        public int UnitId { get; set; }

        /// <summary>
        /// 课文Id
        /// </summary>
        [JsonProperty("txt_id", NullValueHandling = NullValueHandling.Ignore)]
        public int ChapterId { get; set; }

        /// <summary>
        /// 句子Id
        /// </summary>
        [JsonProperty("sentence_id", NullValueHandling = NullValueHandling.Ignore)]
        public int SentenceId { get; set; }

        /// <summary>
        /// 音频Url
        /// </summary>
        [JsonProperty("voice_url")]
        public string VoiceUrl { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [JsonProperty("start", NullValueHandling = NullValueHandling.Ignore)]
        public int StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [JsonProperty("end", NullValueHandling = NullValueHandling.Ignore)]
        public int EndTime { get; set; }

        /// <summary>
        /// 表格句子英文
        /// </summary>
        [JsonProperty("link_en")]
        public string FormSentenceEN { get; set; }

        /// <summary>
        /// 表格句子中文
        /// </summary>
        [JsonProperty("link_cn")]
        public string FormSentenceCN { get; set; }

        /// <summary>
        /// 拼写句子英文
        /// </summary>
        [JsonProperty("spell_en")]
        public string SpellSentenceEN { get; set; }

        /// <summary>
        /// 拼写句子中文
        /// </summary>
        [JsonProperty("spell_cn")]
        public string SpellSentenceCN { get; set; }

        /// <summary>
        /// 非拼写单词英文
        /// </summary>
        [JsonProperty("no_show_word")]
        public string NoJoinWordEN { get; set; }

        /// <summary>
        /// 非拼写单词中文
        /// </summary>
        [JsonProperty("no_show_word_cn")]
        public string NoJoinWordCN { get; set; }
    }
}
