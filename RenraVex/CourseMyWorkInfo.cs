using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 我的成果信息类
    /// </summary>
    public class CourseMyWorkInfo
    {
        /// <summary>
        /// 成果Id
        /// </summary>
        [JsonProperty("record_id", NullValueHandling = NullValueHandling.Ignore)]
        public int RecordId { get; set; }

        /// <summary>
        /// 同步本名称
        /// </summary>
        [JsonProperty("name")]
        public string CourseName { get; set; }

        /// <summary>
        /// 课文名称
        /// </summary>
        [JsonProperty("txt_name")]
        public string ChapterName { get; set; }

        /// <summary>
        /// 课文短标题
        /// </summary>
        [JsonProperty("sub_title")]
        public string ChapterShortName { get; set; }

        /// <summary>
        /// 单元名称
        /// </summary>
        [JsonProperty("unit_name")]
        public string UnitName { get; set; }

        /// <summary>
        /// 单元缩写名称
        /// </summary>
        [JsonProperty("unit_shortname")]
        public string UnitShortName { get; set; }

        /// <summary>
        /// 评分
        /// </summary>
        [JsonProperty("point", NullValueHandling = NullValueHandling.Ignore)]
        public int Score { get; set; }

        /// <summary>
        /// 添加时间戳
        /// </summary>
        [JsonProperty("dateline", NullValueHandling = NullValueHandling.Ignore)]
        public long DateLine { get; set; }

        /// <summary>
        /// 字符串时间
        /// </summary>
        [JsonIgnore]
        public string TimeString { get; set; }
    }
}
