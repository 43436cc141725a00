/*
 * Wraps one ranking entry with the extra values a ranking list row needs. These are the entry
 * itself, a study-time text, the rank number, a rank background image, a personal-info background
 * and flags for ranking, studying and the user's own row. Each setter goes through
 * PropertyChangedBase.Set, so assigning an unchanged value raises no notification.
 */
using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 排行榜 排名信息 扩
    /// </summary>
    public class RankSortInfoEx: PropertyChangedBase
    {
        /// <summary>
        /// 排行数据对象
        /// </summary>
        private BookRankSortInfo rankInfo;
        /// <summary>
        /// Replacing RankInfo notifies only RankInfo; this class does not subscribe to the wrapped
        /// object, so changes made inside it are not relayed from here.
        /// </summary>
        public BookRankSortInfo RankInfo
        {
            get { return rankInfo; }
            set { Set(ref rankInfo, value); }
        }
        /// <summary>
        /// 学习时长描述内容
        /// </summary>
        private string useTimeText;
        public string UseTimeText
        {
            get { return useTimeText; }
            set { Set(ref useTimeText, value); }
        }
        /// <summary>
        /// 是否可以排行
        /// </summary>
        private bool isOnRank;
        public bool IsOnRank
        {
            get { return isOnRank; }
            set { Set(ref isOnRank, value); }
        }
        /// <summary>
        /// 是否可以学习
        /// </summary>
        private bool isStudy;
        public bool IsStudy
        {
            get { return isStudy; }
            set { Set(ref isStudy, value); }
        }
        /// <summary>
        /// 是否展示排名序号背景图片
        /// </summary>
        private bool isShowSortBg;
        public bool IsShowSortBg
        {
            get { return isShowSortBg; }
            set { Set(ref isShowSortBg, value); }
        }
        /// <summary>
        /// 排名序号背景图片
        /// </summary>
        private string sortBgUrl;
        public string SortBgUrl
        {
            get { return sortBgUrl; }
            set { Set(ref sortBgUrl, value); }
        }
        /// <summary>
        /// 排序序号
        /// </summary>
        private int sortNo;
        /// <summary>
        /// SortNo is its own field and is not read from RankInfo, so a caller sets it, along with
        /// IsShowSortBg and SortBgUrl, for each row.
        /// </summary>
        public int SortNo
        {
            get { return sortNo; }
            set { Set(ref sortNo, value); }
        }
        /// <summary>
        /// 个人信息背景
        /// </summary>
        private string myInfoBackground;
        public string MyInfoBackground
        {
            get { return myInfoBackground; }
            set { Set(ref myInfoBackground, value); }
        }
        /// <summary>
        /// 是否为个人信息
        /// </summary>
        private bool isMyInfo;
        public bool IsMyInfo
        {
            get { return isMyInfo; }
            set { Set(ref isMyInfo, value); }
        }
    }
}
