using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 同步本章节信息类
    /// </summary>
    public class CourseUnitChapterInfo
    {
        /// <summary>
        /// 同步本Id
        /// </summary>
        [JsonProperty("book_id", NullValueHandling = NullValueHandling.Ignore)]
        public int CourseId { get; set; }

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
        /// 课文名称
        /// </summary>
        [JsonProperty("title")]
        public string ChapterName { get; set; }

        /// <summary>
        /// 课文短标题
        /// </summary>
        [JsonProperty("sub_title")]
        public string ChapterShortName { get; set; }

        /// <summary>
        /// 音频播放地址
        /// </summary>
        [JsonProperty("voice_url")]
        public string AudioUrl { get; set; }

        /// <summary>
        /// 点击数量
        /// </summary>
        [JsonProperty("hits", NullValueHandling = NullValueHandling.Ignore)]
        public int Hits { get; set; }

        /// <summary>
        /// 评分
        /// </summary>
        [JsonProperty("point", NullValueHandling = NullValueHandling.Ignore)]
        public int Score { get; set; }
    }
}
