using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 同步本课文信息类
    /// </summary>
    public class CourseUnitDataInfo
    {
        /// <summary>
        /// 同步本Id
        /// </summary>
        [JsonProperty("book_id", NullValueHandling = NullValueHandling.Ignore)]
        public int CourseId { get; set; }

        /// <summary>
        /// 同步本名称
        /// </summary>
        [JsonProperty("name")]
        public string CourseName { get; set; }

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
        /// 课程图片
        /// </summary>
        [JsonProperty("ico")]
        public string CourseImage { get; set; }

        /// <summary>
        /// 年级Id
        /// </summary>
        [JsonProperty("grade", NullValueHandling = NullValueHandling.Ignore)]
        public int GradeId { get; set; }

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
        /// 是否背句子
        /// </summary>
        [JsonProperty("is_bjz", NullValueHandling = NullValueHandling.Ignore)]
        public int IsEnableReciteSentence { get; set; }

        /// <summary>
        /// 课文总数
        /// </summary>
        [JsonProperty("txt_total", NullValueHandling = NullValueHandling.Ignore)]
        public int ChapterTotal { get; set; }

        /// <summary>
        /// 单元列表
        /// </summary>
        [JsonProperty("unitInfo")]
        public List<CourseUnitInfo> UnitList { get; set; }

        /// <summary>
        /// 动态列表
        /// </summary>
        [JsonProperty("dynamic_info")]
        public List<CourseDynamicInfo> DynamicList { get; set; }
    }

    /// <summary>
    /// 同步本单元信息类
    /// </summary>
    public class CourseUnitInfo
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
        /// 单元名称
        /// </summary>
        [JsonProperty("name")]
        public string UnitName { get; set; }

        /// <summary>
        /// 单元缩写名称
        /// </summary>
        [JsonProperty("shortname")]
        public string UnitShortName { get; set; }

        /// <summary>
        /// 课文列表
        /// </summary>
        [JsonProperty("child")]
        public List<CourseUnitChapterInfo> ChapterList { get; set; }
    }
}
