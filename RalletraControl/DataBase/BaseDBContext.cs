/*
 * Wraps one async SQLite connection behind generic query, insert, update and delete helpers.
 * CreateDataBase must run first, because it sets both the file path and DbContext, which every
 * other method reads. DropDataBase closes the connection, sets DbContext to null and deletes the
 * file, so CreateDataBase has to run again before any further call. InitTableMapping creates one
 * table per element's runtime type, so it takes instances rather than types.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace RalletraControl.DataBase
{
    /// <summary>
    /// SQLite数据库上下文
    /// </summary>
    public class BaseDBContext
    {
        private string dbPath;

        public SQLiteAsyncConnection DbContext { get; private set; }

        /// <summary>
        /// 创建(打开)数据库, 相对名称放在程序目录下
        /// </summary>
        public void CreateDataBase(string name)
        {
            // A name with subfolders such as "data/user" lands in that subfolder of the program
            // directory; a rooted name makes Path.Combine ignore the base directory.
            dbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".db");
            // Makes sure the folder holding the file exists before the connection opens it.
            Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            DbContext = new SQLiteAsyncConnection(dbPath);
        }

        /// <summary>
        /// 按表的类型建表
        /// </summary>
        public async Task InitTableMapping<T>(IEnumerable<T> tables)
        {
            foreach (var table in tables)
            {
                // Uses each element's runtime type, not T, so a list typed by an interface or base
                // class still maps every concrete class.
                await DbContext.CreateTableAsync(table.GetType());
            }
        }

        public async Task DropDataBase()
        {
            // Closing first releases the file so it can be deleted; DbContext stays null
            // afterwards, so the query and write helpers fail until CreateDataBase runs again.
            await DbContext.CloseAsync();
            DbContext = null;
            if (File.Exists(dbPath))
            {
                File.Delete(dbPath);
            }
        }

        public async Task<T> GetEntityByWhere<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            // Returns the first matching row, or default (null for classes) when no row matches.
            return await DbContext.Table<T>().Where(predicate).FirstOrDefaultAsync();
        }

        public async Task<List<T>> GetEntityListByWhere<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            return await DbContext.Table<T>().Where(predicate).ToListAsync();
        }

        /// <summary>
        /// 添加(按主键存在则替换; 自增主键为0的新行插入并取得编号)
        /// </summary>
        public async Task<int> AddEntity<T>(T entity, bool isRunInTransaction = true)
        {
            var pk = (await DbContext.GetMappingAsync(entity.GetType())).PK;
            // A row counts as new only if its key is auto-increment and still 0; an entity with
            // auto-increment Id 0 is inserted and gets a fresh Id, while Id 5 replaces the row
            // with key 5 or inserts it if absent.
            var isNewRow = pk != null && pk.IsAutoInc && Equals(pk.GetValue(entity), 0);
            if (!isRunInTransaction)
            {
                return isNewRow ? await DbContext.InsertAsync(entity) : await DbContext.InsertOrReplaceAsync(entity);
            }
            var count = 0;
            // The lambda runs on the synchronous connection inside the transaction and passes the
            // row count out through the captured variable.
            await DbContext.RunInTransactionAsync(conn => count = isNewRow ? conn.Insert(entity) : conn.InsertOrReplace(entity));
            return count;
        }

        public async Task<int> UpdateEntity<T>(T entity)
        {
            return await DbContext.UpdateAsync(entity);
        }

        public async Task<bool> DeleteEntity<T, K>(K key) where T : new()
        {
            // True when at least one row with that primary key was removed.
            return await DbContext.DeleteAsync<T>(key) > 0;
        }
    }
}
