using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 文章信息
    /// </summary>
    [Table("Aritcle")]
    public class UserAritcleTable : IUserTableMapping
    {

        /// <summary>
        /// 文章编号
        /// </summary>
        [PrimaryKey]
        public int ArticleId { get; set; }

        /// <summary>
        /// 文章名称
        /// </summary>
        public string AritcleName { get; set; }

        /// <summary>
        /// 文章内容
        /// </summary>
        public string AritcleContent { get; set; }

        /// <summary>
        /// 学习人数
        /// </summary>
        public int StudyPerson { get; set; }

        /// <summary>
        /// 下载状态
        /// </summary>
        public int DownloadStatus { get; set; }

        /// <summary>
        /// 关联课程编号
        /// </summary>
        public int ProgramId { get; set; }

        /// <summary>
        /// 最后更新时间
        /// </summary>
        public long LastUpdateTime { get; set; }

        /// <summary>
        /// 下载百分比
        /// </summary>
        public int DownloadPercent { get; set; }

    }
}
