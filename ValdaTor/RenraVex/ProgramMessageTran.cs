namespace RenraVex
{
    /// <summary>
    /// 节目详情页跳转传递参数
    /// </summary>
    public class ProgramMessageTran
    {
        /// <summary>
        /// 选择的节目专辑
        /// </summary>
        public int ProgramId { get; set; }
        /// <summary>
        /// 节目是否是需要付费
        /// </summary>
        public bool IsWantPay { get; set; } = false;
    }
}
