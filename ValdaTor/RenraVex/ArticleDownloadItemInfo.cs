/*
 * Holds the state of one article download as bindable properties: its identity, source URL, size
 * in bytes, progress, status and a pause flag. Every setter goes through Caliburn.Micro's Set. Set
 * stores the value and raises PropertyChanged only when it differs from the current one. A view
 * bound to progress or status therefore refreshes while code keeps writing into the same instance.
 */
using Caliburn.Micro;

namespace RenraVex
{
    public class ArticleDownloadItemInfo : PropertyChangedBase
    {
        public int ArticleId
        {
            get => articleId;
            set => Set(ref articleId, value);
        }

        public string ArticleName
        {
            get => articleName;
            set => Set(ref articleName, value);
        }

        public string ArticleDownloadUrl
        {
            get => articleDownloadUrl;
            set => Set(ref articleDownloadUrl, value);
        }

        public int StudyNum
        {
            get => studyNum;
            set => Set(ref studyNum, value);
        }

        public int ArticleType
        {
            get => articleType;
            set => Set(ref articleType, value);
        }

        /// <summary>
        /// The byte count is a long, so sizes above int's limit of about 2.1 billion fit; the other
        /// counters are int.
        /// </summary>
        public long ArticleTotalBytes
        {
            get => articleTotalBytes;
            set => Set(ref articleTotalBytes, value);
        }

        /// <summary>
        /// Writing the same progress value twice raises one notification only, because Set ignores
        /// an unchanged value.
        /// </summary>
        public int DownloadProgress
        {
            get => downloadProgress;
            set => Set(ref downloadProgress, value);
        }

        public int DownloadStatus
        {
            get => downloadStatus;
            set => Set(ref downloadStatus, value);
        }

        public bool IsPauseDownload
        {
            get => isPauseDownload;
            set => Set(ref isPauseDownload, value);
        }

        #region Private
        private int articleId;
        private string articleName;
        private string articleDownloadUrl;
        private int studyNum;
        private int articleType;
        private long articleTotalBytes;
        private int downloadProgress;
        private int downloadStatus;
        private bool isPauseDownload;
        #endregion
    }
}
