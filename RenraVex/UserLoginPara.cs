using System;

namespace RenraVex
{
    /// <summary>
    /// 用户登录参数
    /// </summary>
    public class UserLoginPara
    {
        /// <summary>
        /// 用户名
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("username")]
        public string UserName { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("password")]
        public string Password { get; set; }
        /// <summary>
        /// 手机    [username、mobile、code 参数三选一]
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("mobile")]
        public string Mobile { get; set; }
        /// <summary>
        /// 验证码     [username、mobile、code三选一]
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("code")]
        public string LoginCode { get; set; }
        /// <summary>
        /// 是否登录老师端(0ai学生端 , 1ai老师端)    [v2/user/login 新加字段, 不传值默认访问学生端]
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("is_teacher")]
        public string IsTeacher { get; set; }
        /// <summary>
        /// 微信OpenID     [微信登录参数]
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("openid")]
        public string OpenId { get; set; }
        /// <summary>
        /// 三方授权Token    [微信、微博第三方登录参数,QQ不支持返回Token]
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("accesstoken")]
        public string AccessToken { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("nickname")]
        public string NickName { get; set; }
        /// <summary>
        /// 头像链接
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("head")]
        public string Head { get; set; }
        /// <summary>
        /// 微信MD5验证码     [微信登录参数 预留功能, 已取消使用]
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("unionid")]
        public string UnionId { get; set; }
        /// <summary>
        /// token:用户身份验证标识   [sdkmini.php返回的Token与该参数对应]
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("token")]
        public string Token { get; set; }
        /// <summary>
        /// 第三方登录参数(微信、微博、QQ)[Android(1微信,2微博,3QQ),IOS(4微信,5微博,6QQ),自动获取的(0:自动获取)]
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("opentype")]
        public int OpenType { get; set; }
        /// <summary>
        /// 登录类型[1:账户密码;2:手机验证码;3:sso;4:手机一键登录;5:自动登录;6:第三方登录]
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("type")]
        public int Type { get; set; }
    }
}
