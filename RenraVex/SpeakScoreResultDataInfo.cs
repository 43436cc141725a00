using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 口语评测结果信息
    /// </summary>
    public class SpeakScoreResultDataInfo
    {
        /// <summary>
        /// 课本ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("book_id")]
        public int BookId { get; set; }

        /// <summary>
        /// 单元ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("unit_id")]
        public int UnitId { get; set; }

        /// <summary>
        /// 章节ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("txt_id")]
        public int ChapterId { get; set; }

        /// <summary>
        /// 记录时间
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("time")]
        public long Time { get; set; }

        /// <summary>
        /// 记录用时
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("used_time")]
        public int UsedTime { get; set; }

        /// <summary>
        /// 得分
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("point")]
        public int Point { get; set; }

        /// <summary>
        /// 准确度
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("accuracy")]
        public int Accuracy { get; set; }

        /// <summary>
        /// 流畅度
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("fluency")]
        public int Fluency { get; set; }

        /// <summary>
        /// 完整度
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("integrity")]
        public int Integrity { get; set; }

        /// <summary>
        /// 保存语音的编号
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("file_code")]
        public int FileCode { get; set; }

        /// <summary>
        /// 句子测试结果列表
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("test_result")]
        public List<SpeakScoreResultInfo> SentenceList { get; set; }
    }


    /// <summary>
    /// 口语测评结果句子详细信息
    /// </summary>
    public class SpeakScoreResultDetailInfo
    {
        /// <summary>
        /// 单词
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("en")]
        public string Word { get; set; }

        /// <summary>
        /// 得分
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("score")]
        public int Score { get; set; }
    }


    /// <summary>
    /// 口语测评结果句子信息
    /// </summary>
    public class SpeakScoreResultInfo
    {
        /// <summary>
        /// 句子ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("sentence_id")]
        public int SentenceId { get; set; }

        /// <summary>
        /// 英文语句
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("en")]
        public string SentenceEnglish { get; set; }

        /// <summary>
        /// 中文语句
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("cn")]
        public string SentenceChinese { get; set; }

        /// <summary>
        /// 语音链接
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("voice")]
        public string VoiceUrl { get; set; }

        /// <summary>
        /// 得分
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("point")]
        public int Point { get; set; }

        /// <summary>
        /// 细节信息列表
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("detail")]
        public List<SpeakScoreResultDetailInfo> DetailList { get; set; }
    }
}
