using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using QuaroDor;
using Xunit;

namespace NorvoZa.Tests
{
    public class CompressManagerTests
    {
        [Fact]
        public void SevenZipArchiveIsUnpackedWithProgressAndCompletion()
        {
            var dir = Path.Combine(Path.GetTempPath(), "norvoza-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var archive = Path.Combine(dir, "lesson.7z");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "lesson.7z"), archive);
            var progress = new List<int>();
            object completed = null;
            EventHandler<object> onProgress = (s, e) => progress.Add((((int, string))e).Item1);
            EventHandler<object> onCompleted = (s, e) => completed = e;
            CompressManager.Manager.UnCompressProgress += onProgress;
            CompressManager.Manager.UnCompressComplated += onCompleted;
            try
            {
                CompressManager.Manager.SevenZipUnCompress(archive, "lesson.txt", true);
            }
            finally
            {
                CompressManager.Manager.UnCompressProgress -= onProgress;
                CompressManager.Manager.UnCompressComplated -= onCompleted;
            }

            var text = File.ReadAllBytes(Path.Combine(dir, "lesson.txt"));
            Assert.Equal("c690864a8719fda9e8f6c33449e01f0a", Convert.ToHexString(MD5.HashData(text)).ToLowerInvariant());
            Assert.Equal(100, progress[^1]);
            Assert.Equal("lesson", completed);
        }
    }
}
