using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 成果动态信息类
    /// </summary>
    public class CourseDynamicInfo
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        [JsonProperty("uid", NullValueHandling = NullValueHandling.Ignore)]
        public int UserId { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        [JsonProperty("user_name")]
        public string UserName { get; set; }

        /// <summary>
        /// 用户头像
        /// </summary>
        [JsonProperty("icon")]
        public string UserIcon { get; set; }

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
        /// 同步本图片
        /// </summary>
        [JsonProperty("ico")]
        public string CourseImage { get; set; }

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
        /// 评分
        /// </summary>
        [JsonProperty("point", NullValueHandling = NullValueHandling.Ignore)]
        public int Score { get; set; }


        /// <summary>
        /// 播放数量
        /// </summary>
        [JsonProperty("play_num", NullValueHandling = NullValueHandling.Ignore)]
        public int PlayNum { get; set; }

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
