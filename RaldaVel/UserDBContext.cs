/*
 * Exposes one shared BaseDBContext subclass through Instance; the private constructor allows no
 * other instance.
 */
namespace RaldaVel
{
    public class UserDBContext : RalletraControl.DataBase.BaseDBContext
    {
        private UserDBContext()
        {
        }

        public static UserDBContext Instance { get; } = new UserDBContext();
    }
}
