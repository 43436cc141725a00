/*
 * Adapts a .NET stream to the FFME player's input interface, passing reads, seeks and disposal
 * straight to it.
 */
using System;
using System.IO;
using Unosquare.FFME.Common;

namespace RalriRel
{
    /// <summary>
    /// 交给播放器读取的媒体流(本地文件, 或已取得的流)
    /// </summary>
    public class MediaInputStream : IMediaInputStream
    {
        private readonly Stream stream;

        /// <summary>
        /// Reads the whole file into memory, so the stream is seekable and keeps no file handle
        /// open; the path also serves as the stream's URI.
        /// </summary>
        public MediaInputStream(string path)
            : this(new MemoryStream(File.ReadAllBytes(path)), path)
        {
        }

        public MediaInputStream(Stream stream, string url)
        {
            this.stream = stream;
            // RelativeOrAbsolute accepts both plain file paths and full URLs.
            StreamUri = new Uri(url, UriKind.RelativeOrAbsolute);
        }

        public Uri StreamUri { get; }

        public bool CanSeek => stream.CanSeek;

        public int Read(byte[] buffer, int offset, int count) => stream.Read(buffer, offset, count);

        public long Seek(long offset, SeekOrigin origin) => stream.Seek(offset, origin);

        public void Dispose() => stream.Dispose();
    }
}
