using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 学习等级数据信息
    /// </summary>
    public class StudyLevelDataInfo
    {
        /// <summary>
        /// 用户等级信息
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("user_level")]
        public StudyLevelInfo UserLevelInfo { get; set; }
        /// <summary>
        /// 等级列表
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("level_list")]
        public List<StudyLevelInfo> LevelList { get; set; }
    }
}
