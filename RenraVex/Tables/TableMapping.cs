namespace RenraVex.Tables
{
    /// <summary>
    /// 应用数据库的表(AppDBContext)
    /// </summary>
    public interface IAppTableMapping
    {
    }

    /// <summary>
    /// 用户数据库的表(UserDBContext)
    /// </summary>
    public interface IUserTableMapping
    {
    }
}
