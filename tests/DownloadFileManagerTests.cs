/*
 * Drives the shared DownloadFileManager.Manager singleton against files served by
 * ApiServerFixture: a full download, a pause and resume, a delete during a transfer and a URL the
 * server does not have. Items are added to DownloadList and PlayDownload starts the manager when
 * it is not running; results arrive through the DownloadProgressChanged and DownloadCompleted
 * events, so tests wait on a TaskCompletionSource with a 30 s limit. A finished file is kept
 * encrypted as id.mp3 in the download folder and read through QuaroDor.Common.DecryptFile, and a
 * partial one as id.mp3.download. Every handler is removed after use because the singleton
 * outlives each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RaldaVel.Background;
using RalletraControl.Service;
using Xunit;

namespace NorvoZa.Tests
{
    [Collection("server")]
    public class DownloadFileManagerTests
    {
        private readonly ApiServerFixture fx;
        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own download folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "norvoza-tests", Guid.NewGuid().ToString("N"), "Audio");

        public DownloadFileManagerTests(ApiServerFixture fx) => this.fx = fx;

        private static DownloadFileManager Manager => DownloadFileManager.Manager;

        /// <summary>The downloaded lesson as the player reads it: decrypted to a copy.</summary>
        private async Task<byte[]> Played(string id)
        {
            var copy = Path.Combine(dir, id + ".played");
            // The saved .mp3 does not equal the served bytes until it is decrypted to a .played
            // copy.
            await QuaroDor.Common.DecryptFile(Path.Combine(dir, id + ".mp3"), copy);
            return File.ReadAllBytes(copy);
        }

        private BackgroundFileItem Item(string id, string url) => new BackgroundFileItem { FileId = id, DownloadUrl = url, DownloadType = 1, DownloadDirectory = dir };

        /// <summary>Queues the item as the download manager view does, and waits for its completion event.</summary>
        private static async Task<double> Download(BackgroundFileItem item, EventHandler<UpDownProgressEventArgs> progress = null)
        {
            var done = new TaskCompletionSource<double>();
            // The sender is the item; completions of other items are ignored. In these tests a
            // success completes with 100 and a failure with -1.
            EventHandler<UpDownProgressEventArgs> completed = (s, e) => { if (((BackgroundFileItem)s).FileId == item.FileId) done.TrySetResult(e.ProgressPercentage); };
            Manager.DownloadCompleted += completed;
            // Adding or removing a null handler is allowed in C#, so the progress argument can be
            // left out.
            Manager.DownloadProgressChanged += progress;
            try
            {
                Manager.DownloadList.Add(item);
                // PlayDownload is called only when the manager is idle; if it is already running,
                // the new entry is expected to be taken up without another call.
                if (!Manager.IsStarted)
                {
                    Manager.PlayDownload("");
                }
                // WaitAsync throws a TimeoutException after 30 s, failing the test instead of
                // hanging it.
                return await done.Task.WaitAsync(TimeSpan.FromSeconds(30));
            }
            finally
            {
                Manager.DownloadCompleted -= completed;
                Manager.DownloadProgressChanged -= progress;
            }
        }

        private static async Task WaitIdle()
        {
            // Polls every 50 ms for at most 200 rounds, about 10 s, and returns without failing if
            // the manager is still running.
            for (var i = 0; i < 200 && Manager.IsStarted; i++) await Task.Delay(50);
        }

        [Fact]
        public async Task ADownloadReportsProgressAndCompletesWithTheServersBytes()
        {
            var url = $"{fx.Url}/media/chapter/10111.mp3";
            var percents = new List<double>();
            Assert.Equal(100, await Download(Item("10111", url), (s, e) => percents.Add(e.ProgressPercentage)));

            Assert.Equal(await fx.Http.GetByteArrayAsync(url), await Played("10111"));
            // At least one report comes before the end, and the last one is 100.
            Assert.True(percents.Count > 1 && percents[0] < 100 && percents[^1] == 100);
            Assert.Empty(Manager.DownloadList);
        }

        [Fact]
        public async Task APausedDownloadKeepsWhatArrivedAndContinuesLater()
        {
            var url = $"{fx.Url}/media/chapter/10112.mp3";
            var paused = new TaskCompletionSource<long>();
            // The first progress event pauses the item from inside the handler and records the
            // bytes transferred at that moment.
            EventHandler<UpDownProgressEventArgs> pauseFirst = (s, e) => { Manager.PauseDownload("10112"); paused.TrySetResult(e.BytesTransferred); };
            Manager.DownloadProgressChanged += pauseFirst;
            Manager.DownloadList.Add(Item("10112", url));
            Manager.PlayDownload("");
            var arrived = await paused.Task.WaitAsync(TimeSpan.FromSeconds(30));
            Manager.DownloadProgressChanged -= pauseFirst;
            await WaitIdle();

            var whole = await fx.Http.GetByteArrayAsync(url);
            var part = Path.Combine(dir, "10112.mp3.download");
            // The partial file holds at least the bytes reported at the pause and fewer than the
            // whole file.
            Assert.InRange(new FileInfo(part).Length, arrived, whole.Length - 1);
            Assert.False(File.Exists(Path.Combine(dir, "10112.mp3")));

            // Queuing the same id again finishes the transfer: the result matches the whole file
            // and the .download file is gone.
            Assert.Equal(100, await Download(Item("10112", url)));
            Assert.Equal(whole, await Played("10112"));
            Assert.False(File.Exists(part));
        }

        [Fact]
        public async Task DeleteStopsTheDownloadAndRemovesItsFile()
        {
            var reached = new TaskCompletionSource<bool>();
            var gate = new ManualResetEventSlim();
            var completions = 0;
            // Blocks the download's thread on the gate for up to 10 s, holding the transfer
            // mid-way while the delete starts.
            EventHandler<UpDownProgressEventArgs> holdFirst = (s, e) => { reached.TrySetResult(true); gate.Wait(TimeSpan.FromSeconds(10)); };
            EventHandler<UpDownProgressEventArgs> completed = (s, e) => Interlocked.Increment(ref completions);
            Manager.DownloadProgressChanged += holdFirst;
            Manager.DownloadCompleted += completed;
            try
            {
                Manager.DownloadList.Add(Item("10121", $"{fx.Url}/media/chapter/10121.mp3"));
                Manager.PlayDownload("");
                await reached.Task.WaitAsync(TimeSpan.FromSeconds(30));
                // The delete is started while the transfer is held, and only then is the gate
                // opened, so it meets a running download.
                var deleting = Manager.DeleteDownload("10121");
                gate.Set();
                await deleting;
                await WaitIdle();
            }
            finally
            {
                Manager.DownloadProgressChanged -= holdFirst;
                Manager.DownloadCompleted -= completed;
            }

            // Neither a partial nor a finished file remains, and no completion was raised.
            Assert.Empty(Directory.GetFiles(dir));
            Assert.Equal(0, completions);
            Assert.Empty(Manager.DownloadList);
        }

        [Fact]
        public async Task AMissingFileEndsAsAFailedDownload()
        {
            // A URL the server does not have completes with -1, leaves no file and clears the
            // list.
            Assert.Equal(-1, await Download(Item("99999", $"{fx.Url}/media/chapter/99999.mp3")));
            Assert.False(File.Exists(Path.Combine(dir, "99999.mp3")));
            Assert.Empty(Manager.DownloadList);
        }
    }
}
