/*
 * Downloads one encrypted media file to a uniquely named temp file while reporting whole-number
 * percentages, then runs Common.DecryptFile and returns a read-only stream over the decrypted
 * copy. Each instance owns its own temp path, built from a new GUID under the program's Temp
 * folder, which CreateHttpVideo creates. The decrypted file is opened with DeleteOnClose, so
 * CloseStream, or disposing the returned stream, removes it from disk. A failure in either the
 * download or the decryption returns null instead of throwing.
 */
using QuaroDor;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace RalriRel
{
    /// <summary>
    /// 加密媒体的网络加载: 下载到临时文件(报告进度百分比), 解密后以流交给播放器
    /// </summary>
    public class HttpLoadStream
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly string url;
        private readonly string tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", Guid.NewGuid().ToString("N"));
        private Stream mediaStream;

        private HttpLoadStream(string url)
        {
            this.url = url;
        }

        public event EventHandler<int> DownloadProgressChanged;

        public static Task<HttpLoadStream> CreateHttpVideo(string url)
        {
            // Ensures the Temp folder exists, because the download writes straight into it.
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp"));
            return Task.FromResult(new HttpLoadStream(url));
        }

        /// <summary>
        /// 解密后的媒体流, 失败为null
        /// </summary>
        public async Task<Stream> GetMediaStream()
        {
            try
            {
                // Header-first reading lets the body be streamed to disk as it arrives instead of
                // being buffered in memory.
                using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                using (var input = await response.EnsureSuccessStatusCode().Content.ReadAsStreamAsync())
                using (var output = File.Create(tempPath + ".download"))
                {
                    var total = response.Content.Headers.ContentLength ?? 0;
                    var buffer = new byte[64 * 1024];
                    int read;
                    while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await output.WriteAsync(buffer, 0, read);
                        // Integer arithmetic on the bytes written so far, so 65536 of 200000 bytes
                        // gives 32; without a Content-Length every block reports 0.
                        DownloadProgressChanged?.Invoke(this, total > 0 ? (int)(output.Length * 100 / total) : 0);
                    }
                }
                // Decryption runs only after the usings have closed, so the downloaded file is
                // complete and no longer held open.
                await Common.DecryptFile(tempPath + ".download", tempPath);
                File.Delete(tempPath + ".download");
                mediaStream = new FileStream(tempPath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose);
                return mediaStream;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void CloseStream()
        {
            mediaStream?.Close();
            mediaStream = null;
        }
    }
}
