using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 句子解释操作类
    /// </summary>
    public class ExplainOperateInfo
    {
        /// <summary>
        /// 起始位置
        /// </summary>
        [JsonProperty("start")]
        public int StartPosition { get; set; }

        /// <summary>
        /// 操作长度
        /// </summary>
        [JsonProperty("len")]
        public int OperateLength { get; set; }

        /// <summary>
        /// 是否加粗
        /// </summary>
        [JsonProperty("bold")]
        public int IsBold { get; set; }

        /// <summary>
        /// 文本颜色
        /// </summary>
        [JsonProperty("color")]
        public string TextColor { get; set; }
    }
}
