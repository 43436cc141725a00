namespace RenraVex
{
    /// <summary>
    /// 评论点赞信息
    /// </summary>
    public class CommentPraiseInfo
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("uid", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Uid { get; set; }
        /// <summary>
        /// 用户名称
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("username")]
        public string NickName { get; set; }
        /// <summary>
        /// 用户头像
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("icon")]
        public string Icon { get; set; }
    }
}
