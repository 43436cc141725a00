namespace RenraVex
{
    /// <summary>
    /// 发送验证码参数
    /// </summary>
    public class ValidateCodePara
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
        /// 用户名
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("username")]
        public string UserName { get; set; }
        /// <summary>
        /// 验证码类型 :1代表注册验证码,0代表找回密码时验证码
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("isnew")]
        public int IsNew { get; set; }
        /// <summary>
        /// 验证码类型 :"b"代表手机修改密码验证, "a"代表邮箱修改密码验证
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("flag")]
        public string Flag { get; set; }
    }
}
