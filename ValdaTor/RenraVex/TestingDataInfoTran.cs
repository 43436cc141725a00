namespace RenraVex
{
    /// <summary>
    /// 流利说考试所需参数数据对象
    /// </summary>
    public class TestingDataInfoTran
    {
        /// <summary>
        /// 课程Id
        /// </summary>
        public int BookId { get; set; }
        /// <summary>
        /// 节Id
        /// </summary>
        public int UnitId { get; set; }
        /// <summary>
        /// 课Id
        /// </summary>
        public int ChapterId { get; set; }
        /// <summary>
        /// 是否跳转下一课的考试 
        /// true ：是，此时跳转的是课程的下一个课的考试页面
        /// false：不是，跳转的就是本课的考试页面
        /// </summary>
        public bool IsNextTesting { get; set; } = false;
    }
}
