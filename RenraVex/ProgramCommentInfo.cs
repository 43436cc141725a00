using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 栏目评论发表参数类
    /// </summary>
    public class ProgramCommentContentPara
    {
        /// <summary>
        /// 评论内容
        /// </summary>
        [JsonProperty("content")]
        public string CommentContent { get; set; }

        /// <summary>
        /// 评论类型
        /// </summary>
        [JsonProperty("typeflag")]
        public int CommentType { get; set; }

        /// <summary>
        /// 虚拟Id
        /// </summary>
        [JsonProperty("replyid")]
        public string ReplyId { get; set; }

        /// <summary>
        /// 栏目Id
        /// </summary>
        [JsonProperty("catid")]
        public int ProgramId { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        [JsonProperty("username")]
        public string UserName { get; set; }
    }


    /// <summary>
    /// 栏目评论信息类
    /// </summary>
    public class ProgramCommentInfo
    {
        /// <summary>
        /// 评论Id
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int CommentId { get; set; }

        /// <summary>
        /// 赞的数量
        /// </summary>
        [JsonProperty("praisecount", NullValueHandling = NullValueHandling.Ignore)]
        public int PraiseCount { get; set; }

        /// <summary>
        /// 站点Id
        /// </summary>
        [JsonProperty("siteid", NullValueHandling = NullValueHandling.Ignore)]
        public int SiteId { get; set; }

        /// <summary>
        /// 栏目Id
        /// </summary>
        [JsonProperty("catid", NullValueHandling = NullValueHandling.Ignore)]
        public int CatId { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        [JsonProperty("userid", NullValueHandling = NullValueHandling.Ignore)]
        public int UserId { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        [JsonProperty("username")]
        public string UserName { get; set; }

        /// <summary>
        /// 用户头像
        /// </summary>
        [JsonProperty("icon")]
        public string UserHead { get; set; }

        /// <summary>
        /// 评论内容
        /// </summary>
        [JsonProperty("content")]
        public string CommentContent { get; set; }

        /// <summary>
        /// 评论时间
        /// </summary>
        [JsonProperty("dateline", NullValueHandling = NullValueHandling.Ignore)]
        public long CommentTime { get; set; }

        /// <summary>
        /// IP地址
        /// </summary>
        [JsonProperty("ip")]
        public string IP { get; set; }

        /// <summary>
        /// 评论类型
        /// </summary>
        [JsonProperty("typeflag")]
        public string CommentType { get; set; }

        /// <summary>
        /// 回复Id
        /// </summary>
        [JsonProperty("replyid", NullValueHandling = NullValueHandling.Ignore)]
        public int ReplyId { get; set; }

        /// <summary>
        /// 回复数量
        /// </summary>
        [JsonProperty("replycount", NullValueHandling = NullValueHandling.Ignore)]
        public int ReplyCount { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [JsonProperty("address")]
        public string Address { get; set; }

        /// <summary>
        /// 是否赞
        /// </summary>
        [JsonProperty("ispraise", NullValueHandling = NullValueHandling.Ignore)]
        public int IsPraise { get; set; }

        /// <summary>
        /// 评论回复
        /// </summary>
        [JsonProperty("reply")]
        public ProgramCommentInfo CommentReply { get; set; }
    }
}
