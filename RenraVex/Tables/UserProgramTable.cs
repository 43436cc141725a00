using SQLite;

namespace RenraVex.Tables
{
    /// <summary>
    /// 课程信息
    /// </summary>
    [Table("Program")]
    public class UserProgramTable : IUserTableMapping
    {

        /// <summary>
        /// 课程编号
        /// </summary>
        [PrimaryKey]
        public int ProgramId { get; set; }

        /// <summary>
        /// 课程名称
        /// </summary>
        public string ProgramName { get; set; }

        /// <summary>
        /// 课程图片
        /// </summary>
        public string ProgramImage { get; set; }

        /// <summary>
        /// 课程文章总数
        /// </summary>
        public int ArticleNum { get; set; }

        /// <summary>
        /// 课程价格
        /// </summary>
        public double ProgramPrice { get; set; }

    }
}
