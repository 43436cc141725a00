/*
 * Static forwards that take the context as an explicit argument and pass each call straight to the
 * matching BaseDBContext method, so they behave exactly like the instance methods, including
 * needing CreateDataBase to have run.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace RalletraControl.DataBase
{
    /// <summary>
    /// 以上下文为参数的数据库操作
    /// </summary>
    public static class DBExtension
    {
        public static Task<T> GetEntityByWhere<T>(BaseDBContext context, Expression<Func<T, bool>> predicate) where T : new()
            => context.GetEntityByWhere(predicate);

        public static Task<List<T>> GetEntityListByWhere<T>(BaseDBContext context, Expression<Func<T, bool>> predicate) where T : new()
            => context.GetEntityListByWhere(predicate);

        public static Task<int> UpdateEntity<T>(BaseDBContext context, T entity)
            => context.UpdateEntity(entity);
    }
}
