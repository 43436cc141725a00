namespace RenraVex
{
    /// <summary>
    /// 附件
    /// </summary>
    public class CommentAttachInfo
    {
        /// <summary>
        /// 文件地址
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("fileurl")]
        public string FileUrl { get; set; }
        /// <summary>
        /// 文件内容类型  :图片、语音、视频文件
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("contentflag", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ContentFlag { get; set; }
        /// <summary>
        /// 文件夹时间长度
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("timelen", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TimeLen { get; set; }
        /// <summary>
        /// 文件排序编号
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("sortnum", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SortNum { get; set; }
    }
}
