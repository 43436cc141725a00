using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 出版社信息类
    /// </summary>
    public class PressInfo
    {
        /// <summary>
        /// 出版社Id
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int PressId { get; set; }

        /// <summary>
        /// 出版社缩写名称
        /// </summary>
        [JsonProperty("short_name")]
        public string PressShortName { get; set; }

        /// <summary>
        /// 出版社名称
        /// </summary>
        [JsonProperty("name")]
        public string PressName { get; set; }
    }
}
