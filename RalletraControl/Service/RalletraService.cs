/*
 * Builds and sends HTTP requests over one shared HttpClient and returns the body as text, bytes or
 * raw content. GetResponseInfo does the work: GET carries the parameters in the query string,
 * while other methods get a body from CreateContent, which picks a multipart upload, a raw JSON
 * body or a URL-encoded form. A download handler switches the request to header-first reading so
 * that ReadWithProgress can copy the body in blocks and report each one. Any failure, including a
 * non-success status, ends as null content, so callers test for null rather than catching.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace RalletraControl.Service
{
    /// <summary>
    /// HTTP请求基类
    /// GET的参数放在查询串; POST的参数为表单, 键为空的唯一一项为原始JSON正文; 有流参数时为multipart上传
    /// </summary>
    public class RalletraService
    {
        /// <summary>
        /// Block size for both the download copy loop and the upload serializer.
        /// </summary>
        private const int BufferSize = 8192;

        /// <summary>
        /// Static, so every derived service shares one client and its connections; the ten-minute
        /// timeout has to cover whole uploads and downloads.
        /// </summary>
        protected static HttpClient Client { get; } = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };

        protected async Task<string> GetResponseString(HttpMethod method, string url, IDictionary<string, object> parameters, IDictionary<string, string> headers, IDictionary<string, (Stream, string)> streamPrams)
        {
            // Buffers the whole body; null content from a failed request comes back as a null
            // string.
            var content = (await GetResponseInfo(method, url, parameters, headers, streamPrams, HttpCompletionOption.ResponseContentRead)).Item1;
            return content is null ? null : await content.ReadAsStringAsync();
        }

        protected async Task<byte[]> GetResponseByteArray(HttpMethod method, string url, IDictionary<string, object> parameters, IDictionary<string, string> headers, IDictionary<string, (Stream, string)> streamPrams)
        {
            var content = (await GetResponseInfo(method, url, parameters, headers, streamPrams, HttpCompletionOption.ResponseContentRead)).Item1;
            return content is null ? null : await content.ReadAsByteArrayAsync();
        }

        /// <summary>
        /// 发送请求, 返回成功回复的内容(失败为null)和状态码
        /// </summary>
        protected async Task<(HttpContent, HttpStatusCode)> GetResponseInfo(HttpMethod method, string url, IDictionary<string, object> parameters, IDictionary<string, string> headers, IDictionary<string, (Stream, string)> streamPrams, HttpCompletionOption option, EventHandler<UpDownProgressEventArgs> download = null, EventHandler<UpDownProgressEventArgs> upload = null)
        {
            try
            {
                // For GET the parameters go into the URL and no body is attached.
                var request = new HttpRequestMessage(method, method == HttpMethod.Get ? AppendQuery(url, parameters) : url);
                if (method != HttpMethod.Get)
                {
                    request.Content = CreateContent(parameters, streamPrams, upload);
                }
                // Headers go on the request, not the content; TryAddWithoutValidation returns
                // false instead of throwing, so a content header such as Content-Type is simply
                // not added here.
                foreach (var header in headers ?? new Dictionary<string, string>())
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                // With a download handler the call returns once headers arrive, so the body can be
                // read block by block; otherwise the caller's completion option applies.
                var response = await Client.SendAsync(request, download is null ? option : HttpCompletionOption.ResponseHeadersRead);
                if (!response.IsSuccessStatusCode)
                {
                    // A failed status still reports its code, but no content.
                    return (null, response.StatusCode);
                }
                if (download is null)
                {
                    return (response.Content, response.StatusCode);
                }
                // The body is buffered while progress is reported, then rewrapped with the
                // original content type, so callers receive the same kind of content either way.
                var bytes = await ReadWithProgress(response.Content, download);
                var content = new ByteArrayContent(bytes);
                content.Headers.ContentType = response.Content.Headers.ContentType;
                return (content, response.StatusCode);
            }
            catch (Exception)
            {
                // Status 0 marks an exception, such as a network error, a timeout or an invalid
                // URL, as distinct from any answer the server gave.
                return (null, 0);
            }
        }

        private static string AppendQuery(string url, IDictionary<string, object> parameters)
        {
            if (parameters is null || parameters.Count == 0)
            {
                return url;
            }
            // Keys and values are percent-escaped and null values become empty; for example {a: "x
            // y", b: null} appended to "/list?p=1" gives "/list?p=1&a=x%20y&b=".
            var query = string.Join("&", parameters.Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(p.Value?.ToString() ?? "")}"));
            return url + (url.Contains("?") ? "&" : "?") + query;
        }

        private HttpContent CreateContent(IDictionary<string, object> parameters, IDictionary<string, (Stream, string)> streamPrams, EventHandler<UpDownProgressEventArgs> upload)
        {
            // Any stream forces a multipart body, and the plain parameters then travel as text
            // parts next to the files.
            if (streamPrams?.Count > 0)
            {
                var multipart = new MultipartFormDataContent();
                foreach (var para in parameters ?? new Dictionary<string, object>())
                {
                    multipart.Add(new StringContent(para.Value?.ToString() ?? ""), para.Key);
                }
                // Only seekable streams add their full Length to the total; when none is seekable
                // the total is 0 and the reported percentage stays 0.
                var total = streamPrams.Values.Sum(p => p.Item1.CanSeek ? p.Item1.Length : 0);
                var sent = 0L;
                foreach (var para in streamPrams)
                {
                    // All parts share the sent counter, so progress is cumulative across files;
                    // two 8000-byte files report 8000 of 16000 (50%) after the first is written.
                    var fileContent = new ProgressStreamContent(para.Value.Item1, count =>
                    {
                        sent += count;
                        upload?.Invoke(this, new UpDownProgressEventArgs(sent, total, total > 0 ? sent * 100.0 / total : 0));
                    });
                    fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                    // The dictionary key becomes the form field name and the tuple's string
                    // becomes the file name.
                    multipart.Add(fileContent, para.Key, para.Value.Item2);
                }
                return multipart;
            }
            // A single entry under the empty key is posted verbatim as a UTF-8 JSON body; {"":
            // "{\"id\":1}"} sends {"id":1}.
            if (parameters != null && parameters.Count == 1 && parameters.ContainsKey(""))
            {
                return new StringContent(parameters[""]?.ToString() ?? "", Encoding.UTF8, "application/json");
            }
            // Anything else becomes a URL-encoded form, with each value converted through
            // ToString.
            return new FormUrlEncodedContent((parameters ?? new Dictionary<string, object>()).Select(p => new KeyValuePair<string, string>(p.Key, p.Value?.ToString())));
        }

        private async Task<byte[]> ReadWithProgress(HttpContent content, EventHandler<UpDownProgressEventArgs> download)
        {
            // An unknown length is -1, and the percentage then stays 0.
            var total = content.Headers.ContentLength ?? -1;
            using (var input = await content.ReadAsStreamAsync())
            using (var output = new MemoryStream())
            {
                var buffer = new byte[BufferSize];
                int read;
                while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    // Reported after every block; a 20000-byte body read in full blocks reports
                    // about 41%, 82% and 100% for 8192, 8192 and 3616 bytes.
                    download(this, new UpDownProgressEventArgs(output.Length, total, total > 0 ? output.Length * 100.0 / total : 0));
                }
                return output.ToArray();
            }
        }

        /// <summary>
        /// 上传流, 每写出一块报告一次
        /// </summary>
        private class ProgressStreamContent : HttpContent
        {
            private readonly Stream stream;
            private readonly Action<long> progress;

            public ProgressStreamContent(Stream stream, Action<long> progress)
            {
                this.stream = stream;
                this.progress = progress;
            }

            /// <summary>
            /// Copies the stream from its current position into the request in blocks and reports
            /// each block's size after it is written.
            /// </summary>
            protected override async Task SerializeToStreamAsync(Stream target, TransportContext context)
            {
                var buffer = new byte[BufferSize];
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await target.WriteAsync(buffer, 0, read);
                    progress(read);
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                // A seekable stream reports the bytes left from its current position, so the
                // request can carry a length; otherwise the length stays unknown.
                length = stream.CanSeek ? stream.Length - stream.Position : -1;
                return stream.CanSeek;
            }
        }
    }
}
