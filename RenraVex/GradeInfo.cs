using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 同步本年级信息类
    /// </summary>
    public class GradeInfo
    {
        /// <summary>
        /// 年级Id
        /// </summary>
        [JsonProperty("key", NullValueHandling = NullValueHandling.Ignore)]
        public int GradeId { get; set; }

        /// <summary>
        /// 年级名称
        /// </summary>
        [JsonProperty("name")]
        public string GradeName { get; set; }
    }
}
