namespace RenraVex
{
    /// <summary>
    /// 学习等级项
    /// </summary>
    public class StudyLevelInfo
    {
        /// <summary>
        /// 等级ID号
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("level", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int LevelId { get; set; }
        /// <summary>
        /// 等级名
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("name")]
        public string LevelName { get; set; }
    }
}
