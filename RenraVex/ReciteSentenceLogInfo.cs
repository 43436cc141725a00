using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 背诵句子日志信息类
    /// </summary>
    public class ReciteSentenceLogInfo
    {
        /// <summary>
        /// 书本Id
        /// </summary>
        [JsonProperty("book_id")]
        public int BookId { get; set; }

        /// <summary>
        /// 单元Id
        /// </summary>
        [JsonProperty("unit_id")]
        public int UnitId { get; set; }

        /// <summary>
        /// 课文Id
        /// </summary>
        [JsonProperty("txt_id")]
        public int ChapterId { get; set; }

        /// <summary>
        /// 分数
        /// </summary>
        [JsonProperty("point")]
        public int Score { get; set; }

        /// <summary>
        /// 使用时间
        /// </summary>
        [JsonProperty("used_time")]
        public int UsedTime { get; set; }

        /// <summary>
        /// 时间戳
        /// </summary>
        [JsonProperty("time")]
        public long Timestamp { get; set; }
    }
}
