using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 用户信息
    /// </summary>
    [Table("UserInfo")]
    public class UserInfoTable : IAppTableMapping
    {

        /// <summary>
        /// 用户编号
        /// </summary>
        [PrimaryKey]
        public int UserId { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 用户邮箱
        /// </summary>
        public string UserEmail { get; set; }

        /// <summary>
        /// 用户头像
        /// </summary>
        public string UserHeadImage { get; set; }

        /// <summary>
        /// 用户手机
        /// </summary>
        public string UserMobile { get; set; }

        /// <summary>
        /// 用户微博
        /// </summary>
        public string UserWeibo { get; set; }

        /// <summary>
        /// 用户QQ
        /// </summary>
        public string UserQQ { get; set; }

        /// <summary>
        /// 用户微信
        /// </summary>
        public string UserWeiXin { get; set; }

        /// <summary>
        /// 是否为VIP
        /// </summary>
        public bool UserIsVIP { get; set; }

        /// <summary>
        /// Vip过期时间
        /// </summary>
        public long VIPTime { get; set; }

        /// <summary>
        /// 年级编号
        /// </summary>
        public int UserGradeId { get; set; }

        /// <summary>
        /// 用户密钥
        /// </summary>
        public string UserKey { get; set; }

        /// <summary>
        /// 用户令牌
        /// </summary>
        public string UserToken { get; set; }

        /// <summary>
        /// 练习课本编号
        /// </summary>
        public int PracticeBookId { get; set; }

        /// <summary>
        /// 练习课本名称
        /// </summary>
        public string PracticeBookName { get; set; }

        /// <summary>
        /// 练习课本图片
        /// </summary>
        public string PracticeBookImage { get; set; }

    }
}
