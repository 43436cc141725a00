namespace RenraVex
{
    /// <summary>
    /// 评论附件信息
    /// </summary>
    public class CommentRequestAttachInfo
    {
        /// <summary>
        /// 文件名
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("content")]
        public string FileContent { get; set; }
        /// <summary>
        /// 文件地址
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("path")]
        public string FilePath { get; set; }
        /// <summary>
        /// 内容类型 :图片、语音、视频文件
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("contentflag")]
        public int ContentFlag { get; set; }
        /// <summary>
        /// 文件后缀名
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("filename")]
        public string Extension { get; set; }
        /// <summary>
        /// 文件排序编号
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("sortnum")]
        public int SortNum { get; set; }
    }
}
