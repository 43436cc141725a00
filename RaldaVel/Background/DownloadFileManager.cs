/*
 * Runs a single-instance background download queue. PlayDownload starts RunQueue on the thread
 * pool when it is not already running. RunQueue keeps taking the head of DownloadList, awaits
 * DownloadFile for it, then removes it and raises DownloadCompleted unless the item was paused.
 * DownloadList, startedItems and IsStarted are shared between callers and the loop, and are
 * guarded by one lock. Pausing cancels the item's token and leaves the partial file, which the
 * next DownloadFile continues with a Range request. Deleting pauses first, waits for the item's
 * task, then removes its files.
 */
using RalletraControl.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace RaldaVel.Background
{
    /// <summary>
    /// 后台下载管理: 依次下载 DownloadList 中的文件, 完整后加密保存; 进度与完成事件的 sender 为下载项;
    /// 完成时 ProgressPercentage 为 100, 失败为 -1。暂停保留已下载的部分, 再次开始时续传。
    /// </summary>
    public class DownloadFileManager : RalletraService
    {
        /// <summary>
        /// Each read fills at most 64 KiB, and one progress event is raised per chunk written.
        /// </summary>
        private const int BufferSize = 64 * 1024;
        /// <summary>
        /// Within this class, all reads and writes of DownloadList, startedItems and IsStarted go
        /// through this lock.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// 开始过下载的文件(可能留有部分), 删除时按编号找到其文件
        /// </summary>
        private readonly Dictionary<string, BackgroundFileItem> startedItems = new Dictionary<string, BackgroundFileItem>();

        /// <summary>
        /// The constructor is private, so Manager is the only instance.
        /// </summary>
        private DownloadFileManager()
        {
        }

        public static DownloadFileManager Manager { get; } = new DownloadFileManager();

        public List<BackgroundFileItem> DownloadList { get; } = new List<BackgroundFileItem>();

        public bool IsStarted { get; private set; }

        public event EventHandler<UpDownProgressEventArgs> DownloadProgressChanged;

        public event EventHandler<UpDownProgressEventArgs> DownloadCompleted;

        /// <summary>
        /// 开始下载队列, 指定编号的文件先下载
        /// </summary>
        public void PlayDownload(string fileId)
        {
            lock (sync)
            {
                // An empty or unknown id finds nothing and leaves the order alone; the list
                // overload calls this with "".
                var item = DownloadList.FirstOrDefault(p => p.FileId == fileId);
                if (item != null)
                {
                    DownloadList.Remove(item);
                    // Moving the item to the head makes RunQueue pick it next. A download already
                    // running is not interrupted; it is removed when it ends, and the chosen item
                    // is then at the head.
                    DownloadList.Insert(0, item);
                }
                // IsStarted is set here and cleared only by RunQueue when the list is empty, both
                // under the lock, so at most one loop runs.
                if (!IsStarted)
                {
                    IsStarted = true;
                    Task.Run(RunQueue);
                }
            }
        }

        /// <summary>
        /// 加入队列中没有的文件并开始下载
        /// </summary>
        public void PlayDownload(List<BackgroundFileItem> items)
        {
            lock (sync)
            {
                // A null list adds nothing, and an item whose FileId is already queued is skipped.
                DownloadList.AddRange((items ?? new List<BackgroundFileItem>()).Where(p => DownloadList.All(d => d.FileId != p.FileId)));
            }
            // "" matches no item, so this only starts the loop if it is idle.
            PlayDownload("");
        }

        /// <summary>
        /// 暂停: 移出队列, 保留已下载的部分
        /// </summary>
        public void PauseDownload(string fileId)
        {
            lock (sync)
            {
                foreach (var item in DownloadList.Where(p => p.FileId == fileId).ToList())
                {
                    // Cancelling stops a running DownloadFile and keeps its partial file. An item
                    // that was never started may have no token.
                    item.Cancellation?.Cancel();
                    // When the cancelled task ends, RunQueue sees the cancellation and raises no
                    // completed event for this item.
                    DownloadList.Remove(item);
                }
            }
        }

        public void PauseAllDownload()
        {
            lock (sync)
            {
                DownloadList.ForEach(p => p.Cancellation?.Cancel());
                DownloadList.Clear();
            }
        }

        /// <summary>
        /// 删除: 停止下载并删除文件
        /// </summary>
        public async Task DeleteDownload(string fileId)
        {
            // Pausing first stops the download from writing before its files are deleted.
            PauseDownload(fileId);
            await DeleteFiles(p => p.FileId == fileId);
        }

        public async Task DeleteAllDownload()
        {
            PauseAllDownload();
            await DeleteFiles(p => true);
        }

        private async Task DeleteFiles(Func<BackgroundFileItem, bool> predicate)
        {
            List<BackgroundFileItem> items;
            lock (sync)
            {
                // Only items that were started can have files. They are taken out under the lock,
                // and the deletion below runs outside it because it awaits.
                items = startedItems.Values.Where(predicate).ToList();
                items.ForEach(p => startedItems.Remove(p.FileId));
            }
            foreach (var item in items)
            {
                // ContinueWith yields the task's exception instead of throwing it. That lets
                // deletion wait for the download to finish whether it succeeded, failed or was
                // cancelled.
                await item.Running.ContinueWith(t => t.Exception);
                // File.Delete does not treat a missing file as an error, so both paths can be
                // deleted whether or not they exist.
                File.Delete(item.PartPath);
                File.Delete(item.FilePath);
            }
        }

        private async Task RunQueue()
        {
            while (true)
            {
                BackgroundFileItem item;
                lock (sync)
                {
                    // The loop always works on the head of the list, which PlayDownload may have
                    // reordered.
                    item = DownloadList.FirstOrDefault();
                    if (item is null)
                    {
                        IsStarted = false;
                        return;
                    }
                    // Each run gets a new token source, so a token cancelled by an earlier pause
                    // is never reused.
                    item.Cancellation = new CancellationTokenSource();
                    // The download is started and its token stored under the lock, so a pause
                    // cannot slip in between and miss the token.
                    item.Running = DownloadFile(item, item.Cancellation.Token);
                    // The item is recorded so that Delete can still find its files after it leaves
                    // DownloadList.
                    startedItems[item.FileId] = item;
                }
                bool isDone;
                try
                {
                    isDone = await item.Running;
                }
                catch (Exception)
                {
                    // Network errors and cancellation both count as a failed download.
                    isDone = false;
                }
                lock (sync)
                {
                    // A paused item has already been removed by PauseDownload, so the loop skips
                    // the completed event and moves on to the new head.
                    if (item.Cancellation.IsCancellationRequested)
                    {
                        continue;
                    }
                    DownloadList.Remove(item);
                }
                // The event is raised outside the lock. The percentage is 100 on success and -1 on
                // failure, and the byte counts are 0.
                DownloadCompleted?.Invoke(item, new UpDownProgressEventArgs(0, 0, isDone ? 100 : -1));
            }
        }

        /// <summary>
        /// 下载(续传)一个文件, 完整后移到目标文件名
        /// </summary>
        private async Task<bool> DownloadFile(BackgroundFileItem item, CancellationToken token)
        {
            Directory.CreateDirectory(item.DownloadDirectory);
            // The resume offset is the size of the existing part file, or 0 when there is none.
            var start = File.Exists(item.PartPath) ? new FileInfo(item.PartPath).Length : 0;
            var headers = start > 0 ? new Dictionary<string, string> { { "Range", $"bytes={start}-" } } : null;
            // ResponseHeadersRead lets the body be streamed in chunks instead of buffered. Null
            // content means the request failed.
            var (content, status) = await GetResponseInfo(HttpMethod.Get, item.DownloadUrl, null, headers, null, HttpCompletionOption.ResponseHeadersRead);
            if (content is null)
            {
                return false;
            }
            // The server may ignore Range and send the whole file. Resetting start makes the
            // FileStream below use Create, which overwrites the part file.
            if (status != HttpStatusCode.PartialContent)
            {
                start = 0;
            }
            // Example: with 1000 bytes on disk and a ContentLength of 4000, total is 5000. When
            // the length is unknown and start is 0, total is -1, so progress reports 0 and the
            // final length is not checked.
            var total = start + (content.Headers.ContentLength ?? -1);
            using (var input = await content.ReadAsStreamAsync())
            using (var output = new FileStream(item.PartPath, start > 0 ? FileMode.Append : FileMode.Create))
            {
                var buffer = new byte[BufferSize];
                var received = start;
                int read;
                while ((read = await input.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                {
                    // ReadAsync also gets the token; this catches a cancellation that arrives
                    // after a read has completed.
                    token.ThrowIfCancellationRequested();
                    await output.WriteAsync(buffer, 0, read);
                    received += read;
                    // With 2500 of 5000 bytes received, the percentage is 50.
                    DownloadProgressChanged?.Invoke(item, new UpDownProgressEventArgs(received, total, total > 0 ? received * 100.0 / total : 0));
                }
                // A body shorter than expected fails the download but leaves the part file, so a
                // later run resumes from its end.
                if (total > 0 && received != total)
                {
                    return false;
                }
            }
            // Kept encrypted, as the player decrypts a downloaded lesson before it plays it.
            await QuaroDor.Common.EncryptFile(item.PartPath, item.FilePath);
            // The part file is removed only after the encrypted copy has been written.
            File.Delete(item.PartPath);
            return File.Exists(item.FilePath);
        }
    }
}
