using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 学习记录详细信息
    /// </summary>
    public class SpeakRecordDetailInfo
    {
        /// <summary>
        /// 记录ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("record_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int RecordId { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("user_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int UserId { get; set; }

        /// <summary>
        /// 用户昵称
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("user_name")]
        public string UserName { get; set; }

        /// <summary>
        /// 用户头像
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("icon")]
        public string UserIcon { get; set; }

        /// <summary>
        /// 课本ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("book_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int BookId { get; set; }

        /// <summary>
        /// 课本名称
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("name")]
        public string BookName { get; set; }

        /// <summary>
        /// 课本图标
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("ico")]
        public string BookIcon { get; set; }

        /// <summary>
        /// 单元ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("unit_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int UnitId { get; set; }

        /// <summary>
        /// 章节ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("txt_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ChapterId { get; set; }

        /// <summary>
        /// 章节名称
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("title")]
        public string ChapterName { get; set; }

        /// <summary>
        /// 章节副标题
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("sub_title")]
        public string ChapterShortName { get; set; }

        /// <summary>
        /// 学习记录得分
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("point", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Point { get; set; }

        /// <summary>
        /// 学习记录时间
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("dateline", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long DateLine { get; set; }

        /// <summary>
        /// 保存的文件编号
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("file_code", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int FileCode { get; set; }

        /// <summary>
        /// 准确度
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("accuracy", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Accuracy { get; set; }

        /// <summary>
        /// 流畅度
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("fluency", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Fluency { get; set; }

        /// <summary>
        /// 完整度
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("integrity", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Integrity { get; set; }

        /// <summary>
        /// 是否已经赞过
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("ispraised", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsPraised { get; set; }

        /// <summary>
        /// 播放次数
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("play_num", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PlayNum { get; set; }

        /// <summary>
        /// 点赞数
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("praise_num", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PraiseNum { get; set; }

        /// <summary>
        /// 测试结果
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("test_result")]
        public List<SpeakRecordTestResult> TestResult { get; set; }
    }


    /// <summary>
    /// 学习记录测试结果
    /// </summary>
    public class SpeakRecordTestResult
    {
        /// <summary>
        /// 句子ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("sentence_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SentenceId { get; set; }

        /// <summary>
        /// 语音链接
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("voice")]
        public string Voice { get; set; }

        /// <summary>
        /// 英文语句
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("en")]
        public string English { get; set; }

        /// <summary>
        /// 中文语句
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("cn")]
        public string Chinese { get; set; }

        /// <summary>
        /// 得分
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("point", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Point { get; set; }

        /// <summary>
        /// 测试结果详细
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("detail")]
        public List<SpeakRecordTestResultDetail> Detail { get; set; }
    }


    /// <summary>
    /// 学习记录测试结果细节
    /// </summary>
    public class SpeakRecordTestResultDetail
    {
        /// <summary>
        /// 结果得分
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("score", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Score { get; set; }

        /// <summary>
        /// 英语单词
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("en")]
        public string EnglishWord { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("end", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int End { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("start", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Start { get; set; }
    }
}
