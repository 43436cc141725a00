namespace RenraVex
{
    /// <summary>
    /// 找回密码参数
    /// </summary>
    public class RetrievePasswordPara
    {
        /// <summary>
        /// 手机
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("mobile")]
        public string Mobile { get; set; }
        /// <summary>
        /// 邮箱
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("email")]
        public string Email { get; set; }
        /// <summary>
        /// 手机验证码
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("mobilecode")]
        public string MobileCode { get; set; }
        /// <summary>
        /// 邮箱验证码
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("emailcode")]
        public string EmailCode { get; set; }
        /// <summary>
        /// 密码  [:MD5加密后的密码]
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("password")]
        public string Password { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("username")]
        public string UserName { get; set; }
        /// <summary>
        /// 验证码类型 :"b"代表手机修改密码, "a"代表邮箱修改密码
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("flag")]
        public string Flag { get; set; }
    }
}
