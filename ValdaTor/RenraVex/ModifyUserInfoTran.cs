namespace RenraVex
{
    /// <summary>
    /// A plain carrier of profile fields to change. None of its properties notify or validate.
    /// </summary>
    public class ModifyUserInfoTran
    {
        /// <summary>
        /// 手机号码
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 等级名称
        /// </summary>
        public string GradeName { get; set; }
    }
}
