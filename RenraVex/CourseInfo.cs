using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 同步本信息类
    /// </summary>
    public class CourseInfo
    {
        /// <summary>
        /// 同步本Id
        /// </summary>
        [JsonProperty("course_id", NullValueHandling = NullValueHandling.Ignore)]
        public int CourseId { get; set; }

        /// <summary>
        /// 同步本名称
        /// </summary>
        [JsonProperty("course_name")]
        public string CourseName { get; set; }

        /// <summary>
        /// 分班测试类型
        /// </summary>
        [JsonProperty("is_test", NullValueHandling = NullValueHandling.Ignore)]
        public int TestType { get; set; }

        /// <summary>
        /// 同步本版本
        /// </summary>
        [JsonProperty("version", NullValueHandling = NullValueHandling.Ignore)]
        public int Version { get; set; }

        /// <summary>
        /// 同步本图片
        /// </summary>
        [JsonProperty("ico")]
        public string CourseImage { get; set; }

        /// <summary>
        /// 离线包下载地址
        /// </summary>
        [JsonProperty("download_url")]
        public string DownloadUrl { get; set; }

        /// <summary>
        /// 出版社名称
        /// </summary>
        [JsonProperty("shortname")]
        public string PressName { get; set; }

        /// <summary>
        /// 出版社缩写名称
        /// </summary>
        [JsonProperty("press_shortname")]
        public string PressShortName { get; set; }

        /// <summary>
        /// 栏目Id
        /// </summary>
        [JsonProperty("catid", NullValueHandling = NullValueHandling.Ignore)]
        public int ProgramId { get; set; }

        /// <summary>
        /// 普通Id
        /// </summary>
        [JsonProperty("classid", NullValueHandling = NullValueHandling.Ignore)]
        public int SyncClassId { get; set; }

        /// <summary>
        /// 精品Id
        /// </summary>
        [JsonProperty("class_id", NullValueHandling = NullValueHandling.Ignore)]
        public int BoutiqueSyncClassId { get; set; }

        /// <summary>
        /// 点读类型
        /// </summary>
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public int IsEnableClickRead { get; set; }

        /// <summary>
        /// 跳转课文列表
        /// </summary>
        [JsonProperty("skip_list", NullValueHandling = NullValueHandling.Ignore)]
        public int IsSkipList { get; set; }

        /// <summary>
        /// 年级Id
        /// </summary>
        [JsonProperty("grade", NullValueHandling = NullValueHandling.Ignore)]
        public int GradeId { get; set; }

        /// <summary>
        /// 是否视听
        /// </summary>
        [JsonProperty("is_ting", NullValueHandling = NullValueHandling.Ignore)]
        public int IsEnableTing { get; set; }

        /// <summary>
        /// 是否口语
        /// </summary>
        [JsonProperty("is_kouyu", NullValueHandling = NullValueHandling.Ignore)]
        public int IsEnableKouYu { get; set; }

        /// <summary>
        /// 是否背句子
        /// </summary>
        [JsonProperty("is_bjz", NullValueHandling = NullValueHandling.Ignore)]
        public int IsEnableReciteSentence { get; set; }
    }

    /// <summary>
    /// 课文信息类
    /// </summary>
    public class CourseDataInfo
    {
        /// <summary>
        /// 出版社Id
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int PressId { get; set; }

        /// <summary>
        /// 出版社名称
        /// </summary>
        [JsonProperty("name")]
        public string PressName { get; set; }

        /// <summary>
        /// 出版社缩写名称
        /// </summary>
        [JsonProperty("short_name")]
        public string PressShortName { get; set; }

        /// <summary>
        /// 是否听说课
        /// </summary>
        [JsonProperty("is_ting", NullValueHandling = NullValueHandling.Ignore)]
        public int IsEnableTing { get; set; }

        /// <summary>
        /// 是否口语课
        /// </summary>
        [JsonProperty("is_kouyu", NullValueHandling = NullValueHandling.Ignore)]
        public int IsEnableKouYu { get; set; }

        /// <summary>
        /// 同步本列表
        /// </summary>
        [JsonProperty("course_list")]
        public List<CourseInfo> CourseList { get; set; }
    }
}
