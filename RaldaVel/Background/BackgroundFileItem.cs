using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace RaldaVel.Background
{
    /// <summary>
    /// 后台下载项
    /// </summary>
    public class BackgroundFileItem
    {
        /// <summary>
        /// 文件编号(文章编号)
        /// </summary>
        public string FileId { get; set; }

        public string DownloadUrl { get; set; }

        /// <summary>
        /// 1:音频(.mp3) 2:视频(.mp4)
        /// </summary>
        public int DownloadType { get; set; }

        public string DownloadDirectory { get; set; }

        /// <summary>
        /// 下载完成后的文件(加密保存, 播放时解密), 如 Audio\42.mp3
        /// </summary>
        internal string FilePath => Path.Combine(DownloadDirectory, FileId + (DownloadType == 1 ? ".mp3" : ".mp4"));

        /// <summary>
        /// 已下载的部分, 暂停后继续时从其末尾续传
        /// </summary>
        internal string PartPath => FilePath + ".download";

        internal CancellationTokenSource Cancellation { get; set; }

        internal Task<bool> Running { get; set; } = Task.FromResult(false);
    }
}
