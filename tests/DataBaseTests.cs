/*
 * Exercises the two database contexts, UserDBContext and AppDBContext, on fresh files. Each test
 * creates a database under a new temp folder, awaits InitTableMapping for the tables it uses, then
 * adds, queries, updates and deletes rows before dropping the database. Calls are made both as
 * instance methods and through DBExtension's static methods, and the asserts expect both forms to
 * see the same rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RaldaVel;
using RalletraControl.DataBase;
using RenraVex.Tables;
using Xunit;

namespace NorvoZa.Tests
{
    public class DataBaseTests
    {
        /// <summary>
        /// Builds a path inside a new Guid folder without creating anything; CreateDataBase
        /// receives it.
        /// </summary>
        private static string TempName(string name) => Path.Combine(Path.GetTempPath(), "norvoza-tests", Guid.NewGuid().ToString("N"), name);

        [Fact]
        public async Task UserDatabaseStoresQueriesUpdatesAndDeletesRows()
        {
            var db = UserDBContext.Instance;
            db.CreateDataBase(TempName("OverlordUserData"));
            await db.InitTableMapping(new IUserTableMapping[] { new UserAritcleTable(), new UserDataCacheTable(), new UserProgramTable() });

            await db.AddEntity(new UserAritcleTable { ArticleId = 1, ProgramId = 7, DownloadStatus = 1 });
            // This add passes false and the row is still stored, as the status-5 query below finds
            // it.
            await db.AddEntity(new UserAritcleTable { ArticleId = 2, ProgramId = 7, DownloadStatus = 5 }, false);
            await db.AddEntity(new UserDataCacheTable { CacheName = "grade", CacheContent = "1" });
            // CacheName is the key DeleteEntity uses; after this second add the lookup returns
            // "2", and one delete leaves nothing for a second.
            await db.AddEntity(new UserDataCacheTable { CacheName = "grade", CacheContent = "2" });

            var downloaded = await DBExtension.GetEntityListByWhere<UserAritcleTable>(db, p => p.ProgramId == 7 && p.DownloadStatus == 5);
            Assert.Equal(new[] { 2 }, downloaded.Select(p => p.ArticleId));
            Assert.Equal("2", (await db.GetEntityByWhere<UserDataCacheTable>(p => p.CacheName == "grade")).CacheContent);

            var article = await DBExtension.GetEntityByWhere<UserAritcleTable>(db, p => p.ArticleId == 1);
            article.DownloadStatus = 5;
            await DBExtension.UpdateEntity(db, article);
            // Moving article 1 to status 5 makes both articles match the query.
            Assert.Equal(2, (await db.GetEntityListByWhere<UserAritcleTable>(p => p.DownloadStatus == 5)).Count);

            // DeleteEntity takes the table type and the key type; it returns true when a row was
            // removed and false when none matched.
            Assert.True(await db.DeleteEntity<UserDataCacheTable, string>("grade"));
            Assert.False(await db.DeleteEntity<UserDataCacheTable, string>("grade"));
            Assert.Null(await db.GetEntityByWhere<UserDataCacheTable>(p => p.CacheName == "grade"));
            await db.DropDataBase();
        }

        [Fact]
        public async Task AppDatabaseFindsTheActiveAutoLoginConfig()
        {
            var db = AppDBContext.Instance;
            db.CreateDataBase(TempName("NorvoZaApp"));
            await db.InitTableMapping(new IAppTableMapping[] { new AppConfigTable(), new UserInfoTable() });
            await db.AddEntity(new AppConfigTable { UserId = 3, IsActivate = false, IsAutoLogin = true });
            await db.AddEntity(new AppConfigTable { UserId = 4, IsActivate = true, IsAutoLogin = true });

            // Both rows have IsAutoLogin, but only user 4 is also active, so the combined
            // condition picks that row.
            var active = await db.GetEntityByWhere<AppConfigTable>(p => p.IsActivate && p.IsAutoLogin);
            Assert.Equal(4, active.UserId);
            Assert.Equal(2, (await db.GetEntityListByWhere<AppConfigTable>(p => p.IsAutoLogin)).Count);
            await db.DropDataBase();
        }
    }
}
