namespace RenraVex
{
    /// <summary>
    /// 评论回复
    /// </summary>
    public class CommentReplyInfo
    {
        /// <summary>
        /// 回复ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("replyid", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ReplyId { get; set; }
        /// <summary>
        /// 回复的文本内容
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("message")]
        public string Content { get; set; }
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
        /// 用户头像
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("icon")]
        public string UserHead { get; set; }
        /// <summary>
        /// 被回复者ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("touid", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TouId { get; set; }
        /// <summary>
        /// 被回复者昵称
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("tousername")]
        public string TouserName { get; set; }
        /// <summary>
        /// 被回复者头像
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("toicon")]
        public string ToIcon { get; set; }
        /// <summary>
        /// 用户等级([蓝钻会员:price_group_id+3,VIP:price_group_id+1,游客或机构会员:price_group_id])
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("level", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Level { get; set; }
        /// <summary>
        /// 文件内容类型  :图片、语音、视频文件
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("contentflag", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ContentFlag { get; set; }
        /// <summary>
        /// 附件地址
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("fileurl")]
        public string Fileurl { get; set; }
        /// <summary>
        /// 好评星级:3代表"好评",2代表"中评",1代表"差评"
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("grade", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Grade { get; set; }
        /// <summary>
        /// 删除标记 :1已删除
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("delete_flag", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DeleteFlag { get; set; }
        /// <summary>
        /// 音频时间长度
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("timelen", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TimeLen { get; set; }
    }
}
