using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 用户数据缓存
    /// </summary>
    [Table("UserDataCache")]
    public class UserDataCacheTable : IUserTableMapping
    {

        /// <summary>
        /// 缓存名称
        /// </summary>
        [PrimaryKey]
        public string CacheName { get; set; }

        /// <summary>
        /// 缓存内容
        /// </summary>
        public string CacheContent { get; set; }
    }
}
