/*
 * Keeps a single shared SQLite context in Instance; the private constructor stops code outside the
 * class from creating more.
 */
namespace RalletraControl.DataBase
{
    /// <summary>
    /// 应用数据库, 单例
    /// </summary>
    public class AppDBContext : BaseDBContext
    {
        private AppDBContext()
        {
        }

        public static AppDBContext Instance { get; } = new AppDBContext();
    }
}
