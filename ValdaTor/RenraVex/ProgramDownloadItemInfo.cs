/*
 * Describes one program album queued for download as a bindable object: its id, name, image,
 * paying flag, size text and the list of articles to fetch. Each setter goes through
 * PropertyChangedBase.Set, which stores and notifies only when the value differs.
 * ArticleDownloadNum and DownloadTotalSize are stored values, not computed from ArticleList, so a
 * caller that changes the list must update them as well.
 */
using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 电台专辑下载对象信息
    /// </summary>
    public class ProgramDownloadItemInfo: PropertyChangedBase
    {
        /// <summary>
        /// 节目专辑Id
        /// </summary>
        private int programId;
        public int ProgramId
        {
            get { return programId; }
            set
            {
                Set(ref programId, value);
            }
        }
        /// <summary>
        /// 节目专辑标题
        /// </summary>
        private string programName;
        public string ProgramName
        {
            get { return programName; }
            set
            {
                Set(ref programName, value);
            }
        }
        /// <summary>
        /// 节目展示图片
        /// </summary>
        private string programImageUrl;
        public string ProgramImageUrl
        {
            get { return programImageUrl; }
            set
            {
                Set(ref programImageUrl, value);
            }
        }
        /// <summary>
        /// 节目专辑下载文章数
        /// </summary>
        private int articleDownloadNum;
        public int ArticleDownloadNum
        {
            get { return articleDownloadNum; }
            set
            {
                Set(ref articleDownloadNum, value);
            }
        }
        /// <summary>
        /// 节目专辑是否需要付费
        /// </summary>
        private bool programIsPay = false;
        /// <summary>
        /// The explicit initializer gives the same false a bool field has by default.
        /// </summary>
        public bool ProgramIsPay
        {
            get { return programIsPay; }
            set
            {
                Set(ref programIsPay, value);
            }
        }
        /// <summary>
        /// 已下载总量
        /// </summary>
        private string downloadTotalSize;
        /// <summary>
        /// The size is held as display text, so it cannot be summed or compared here.
        /// </summary>
        public string DownloadTotalSize
        {
            get { return downloadTotalSize; }
            set
            {
                Set(ref downloadTotalSize, value);
            }
        }
        /// <summary>
        /// 要下载的文章列表
        /// </summary>
        private BindableCollection<ArticleDownloadItemInfo> articleList;
        /// <summary>
        /// Starts as null. Assigning a new collection notifies ArticleList; adding or removing
        /// items in the current collection raises the collection's own change events instead, so
        /// bound item views update without a new assignment.
        /// </summary>
        public BindableCollection<ArticleDownloadItemInfo> ArticleList
        {
            get { return articleList; }
            set
            {
                Set(ref articleList, value);
            }
        }

    }
}
