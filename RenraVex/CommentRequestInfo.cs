using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 提交评论信息
    /// </summary>
    public class CommentRequestInfo
    {
        /// <summary>
        /// 评论内容
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("message")]
        public string Content { get; set; }
        /// <summary>
        /// 用户昵称
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("username")]
        public string NickName { get; set; }
        /// <summary>
        /// 发布评论所在城市
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("location")]
        public string LocationCity { get; set; }
        /// <summary>
        /// 评论目标对象 :1课本、2课程、3章节
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("from_id")]
        public int CommentTarget { get; set; }
        /// <summary>
        /// 评论类型 :0课本、1课程、2章节
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("type_flag")]
        public int CommentType { get; set; }
        /// <summary>
        /// 分数
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("point")]
        public double Score { get; set; }
        /// <summary>
        /// 手机型号
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("brand")]
        public string Brand { get; set; }
        /// <summary>
        /// 附件列表
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("attachments")]
        public List<CommentRequestAttachInfo> AttachmentList { get; set; }
    }
}
