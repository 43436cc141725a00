using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 课文内容信息类
    /// </summary>
    public class ChapterContentInfo
    {
        /// <summary>
        /// 课文Id
        /// </summary>
        [JsonProperty("txt_id", NullValueHandling = NullValueHandling.Ignore)]
        public int ChapterId { get; set; }

        /// <summary>
        /// 句子英文
        /// </summary>
        [JsonProperty("en")]
        public string SentenceEnglish { get; set; }

        /// <summary>
        /// 句子中文
        /// </summary>
        [JsonProperty("cn")]
        public string SentenceChinese { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [JsonProperty("time")]
        public string SentenceStartTime { get; set; }

        /// <summary>
        /// 开始时间点
        /// </summary>
        [JsonProperty("millisecond", NullValueHandling = NullValueHandling.Ignore)]
        public double SentenceStartPoint { get; set; }

        /// <summary>
        /// 操作信息
        /// </summary>
        [JsonProperty("des")]
        public List<ExplainOperateInfo> SentenceOperate { get; set; }
    }

    /// <summary>
    /// 课文信息类
    /// </summary>
    public class ChapterDataInfo
    {
        /// <summary>
        /// 课文标题
        /// </summary>
        [JsonProperty("title")]
        public string ChapterTitle { get; set; }

        /// <summary>
        /// 音频播放地址
        /// </summary>
        [JsonProperty("mp3")]
        public string AudioPlayUrl { get; set; }

        /// <summary>
        /// 视频播放地址
        /// </summary>
        [JsonProperty("playurl")]
        public string VideoPlayUrl { get; set; }

        /// <summary>
        /// 下载地址
        /// </summary>
        [JsonProperty("download")]
        public string DownloadUrl { get; set; }

        /// <summary>
        /// 是否视频
        /// </summary>
        [JsonProperty("ismp4srt", NullValueHandling = NullValueHandling.Ignore)]
        public int IsVideo { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public int Type { get; set; }

        /// <summary>
        /// 课文开关
        /// </summary>
        [JsonProperty("switch", NullValueHandling = NullValueHandling.Ignore)]
        public int ChapterSwitch { get; set; }

        /// <summary>
        /// 栏目Id
        /// </summary>
        [JsonProperty("catid", NullValueHandling = NullValueHandling.Ignore)]
        public int ProgramId { get; set; }

        /// <summary>
        /// 栏目名称
        /// </summary>
        [JsonProperty("catname")]
        public string ProgramName { get; set; }

        /// <summary>
        /// 栏目图片
        /// </summary>
        [JsonProperty("lmpic")]
        public string ProgramImage { get; set; }

        /// <summary>
        /// 听说Id
        /// </summary>
        [JsonProperty("ting", NullValueHandling = NullValueHandling.Ignore)]
        public int Ting { get; set; }

        /// <summary>
        /// 评论数量
        /// </summary>
        [JsonProperty("commentcount")]
        public int CommentCount { get; set; }

        /// <summary>
        /// 分享地址
        /// </summary>
        [JsonProperty("shareurl")]
        public string ShareUrl { get; set; }

        /// <summary>
        /// 课文内容
        /// </summary>
        [JsonProperty("content")]
        public List<ChapterContentInfo> ContentList { get; set; }

        /// <summary>
        /// 特别讲解
        /// </summary>
        [JsonProperty("teach")]
        public object ExplainList { get; set; }
    }


    /// <summary>
    /// 课文句子信息类
    /// </summary>
    public class ChapterSentenceInfo
    {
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
        /// 句子英文
        /// </summary>
        [JsonProperty("en")]
        public string SentenceEnglish { get; set; }

        /// <summary>
        /// 句子中文
        /// </summary>
        [JsonProperty("cn")]
        public string SentenceChinese { get; set; }

        /// <summary>
        /// 音频地址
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
    }

    /// <summary>
    /// 内容图片信息类
    /// </summary>
    public class ContentImageInfo
    {
        /// <summary>
        /// 图片地址
        /// </summary>
        public string Url { get; set; }


        /// <summary>
        /// 宽度
        /// </summary>
        [JsonProperty("width", NullValueHandling = NullValueHandling.Ignore)]
        public double Width { get; set; }


        /// <summary>
        /// 高度
        /// </summary>
        [JsonProperty("height", NullValueHandling = NullValueHandling.Ignore)]
        public double Height { get; set; }
    }
}
