/*
 * Immutable progress snapshot for upload and download handlers: bytes so far, the expected total
 * (0 for uploads and -1 for downloads when unknown), and the percentage, which stays 0 when the
 * total is unknown.
 */
using System;

namespace RalletraControl.Service
{
    /// <summary>
    /// 上传/下载进度, ProgressPercentage 为 -1 表示失败
    /// </summary>
    public class UpDownProgressEventArgs : EventArgs
    {
        public UpDownProgressEventArgs(long bytesTransferred, long totalBytes, double progressPercentage)
        {
            BytesTransferred = bytesTransferred;
            TotalBytes = totalBytes;
            ProgressPercentage = progressPercentage;
        }

        public long BytesTransferred { get; }

        public long TotalBytes { get; }

        public double ProgressPercentage { get; }
    }
}
