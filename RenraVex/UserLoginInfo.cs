namespace RenraVex
{
    /// <summary>
    /// 用户登录信息
    /// </summary>
    public class UserLoginInfo
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("uid", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int UID { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("username")]
        public string UserName { get; set; }
        /// <summary>
        /// 邮箱
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("email")]
        public string Email { get; set; }
        /// <summary>
        /// 手机
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("mobile")]
        public string Mobile { get; set; }
        /// <summary>
        /// 是否已设置密码 :1设置,0未设置
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("ispassword")]
        public string IsPassword { get; set; }
        /// <summary>
        /// 头像链接
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("icon")]
        public string IconUrl { get; set; }
        /// <summary>
        /// 中等头像链接
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("middle")]
        public string MiddleIconUrl { get; set; }
        /// <summary>
        /// 新浪微博
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("sina")]
        public string SinaWeibo { get; set; }
        /// <summary>
        /// 腾讯QQ
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("qq")]
        public string TencentQQ { get; set; }
        /// <summary>
        /// 微信
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("weixin")]
        public string TencentWeiXin { get; set; }
        /// <summary>
        /// 私钥 :解密的密钥  [若加密必传]
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("key")]
        public string DecryptKey { get; set; }
        /// <summary>
        /// 是否是老师用户 [Y是 N不是]
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("is_teacher")]
        public string IsTeacher { get; set; }
        /// <summary>
        /// 该用户是否已配置老师信息 [若is_teacher为"Y"时会返回]
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("is_teachconfig", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int IsTeachConfig { get; set; }
        /// <summary>
        /// 需要加解密才有的
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("iv")]
        public string DecryptIv { get; set; }
    }
}
