using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 评论项
    /// </summary>
    public class CommentItemInfo
    {
        /// <summary>
        /// 评论ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("comment_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CommentId { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("uid", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Uid { get; set; }
        /// <summary>
        /// 用户昵称
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("username")]
        public string NickName { get; set; }
        /// <summary>
        /// 删除标记 :1已删除
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("delete_flag", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DeleteFlag { get; set; }
        /// <summary>
        /// 文本信息
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("message")]
        public string Content { get; set; }
        /// <summary>
        /// 当前评论所在城市
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("location")]
        public string LocationCity { get; set; }
        /// <summary>
        /// 点击次数
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("clickrate", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ClickRate { get; set; }
        /// <summary>
        /// 点赞状态:0没赞过、1赞过
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("ispraise", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsPraise { get; set; }
        /// <summary>
        /// 发表时间戳
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("dateline", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long DateLine { get; set; }
        /// <summary>
        /// 评论附件信息
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("attachments")]
        public List<CommentAttachInfo> Attachments { get; set; }
        /// <summary>
        /// 点赞者列表
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("praiselist")]
        public List<CommentPraiseInfo> PraiseList { get; set; }
        /// <summary>
        /// 评论点赞总数
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("praisecount", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PraiseCount { get; set; }
        /// <summary>
        /// 用户头像
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("icon")]
        public string UserHead { get; set; }
        /// <summary>
        /// 用户等级([蓝钻会员:price_group_id+3,VIP:price_group_id+1,游客或机构会员:price_group_id])
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("level", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Level { get; set; }
        /// <summary>
        /// 评论回复总次数
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("replynum", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ReplyNum { get; set; }
        /// <summary>
        /// 移动端类型(OPPO AR10,或:XiaoMi MI 5)
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("mobiletype")]
        public string MobileType { get; set; }
        /// <summary>
        /// 回复评论信息
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("reply")]
        public List<CommentReplyInfo> ReplyList { get; set; }
    }
}
