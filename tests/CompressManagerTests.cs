/*
 * Unpacks 7z archives through the shared CompressManager.Manager singleton and checks the files
 * written and the events raised. Each test copies an archive from the Data folder beside the test
 * binaries into a fresh temp folder, so the unpacked files land next to it and runs never share
 * output. Handlers are attached to UnCompressProgress and UnCompressComplated before the call and
 * detached in finally, because the singleton outlives each test and a leftover handler would keep
 * counting in later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using QuaroDor;
using Xunit;

namespace NorvoZa.Tests
{
    public class CompressManagerTests
    {
        /// <summary>Copies a test archive into a new folder of its own; returns its path there.</summary>
        private static string CopyArchive(string name)
        {
            // The Guid in "N" format is 32 hex digits with no hyphens, so each call gets a
            // distinct folder name.
            var dir = Path.Combine(Path.GetTempPath(), "norvoza-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // File.Copy throws if the named archive is not under Data in the test output folder.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", name), Path.Combine(dir, name));
            return Path.Combine(dir, name);
        }

        [Fact]
        public void SevenZipArchiveIsUnpackedWithProgressAndCompletion()
        {
            var archive = CopyArchive("lesson.7z");
            var dir = Path.GetDirectoryName(archive);
            var progress = new List<int>();
            object completed = null;
            // The progress argument arrives boxed as an (int, string) tuple and only the int
            // percentage is kept; the cast throws if anything else is raised.
            EventHandler<object> onProgress = (s, e) => progress.Add((((int, string))e).Item1);
            var completions = 0;
            EventHandler<object> onCompleted = (s, e) => { completed = e; completions++; };
            CompressManager.Manager.UnCompressProgress += onProgress;
            CompressManager.Manager.UnCompressComplated += onCompleted;
            try
            {
                // The asserts follow this call directly, with no wait, so the test relies on it
                // returning only after the file is written and both events have fired.
                CompressManager.Manager.SevenZipUnCompress(archive, "lesson.txt", true);
            }
            finally
            {
                CompressManager.Manager.UnCompressProgress -= onProgress;
                CompressManager.Manager.UnCompressComplated -= onCompleted;
            }

            var text = File.ReadAllBytes(Path.Combine(dir, "lesson.txt"));
            Assert.Equal("9b9452ff8fdd7c4d7706ec98cc683cf7", Convert.ToHexString(MD5.HashData(text)).ToLowerInvariant());
            // The archive unpacks in several steps: progress rises to 100 and completion comes once, at the end.
            Assert.True(progress.Count > 2);
            // Comparing the list with its sorted copy checks that the percentage never goes down;
            // repeated equal values still pass.
            Assert.Equal(progress.OrderBy(p => p), progress);
            Assert.Equal(100, progress[^1]);
            Assert.Equal(1, completions);
            // The completion argument is compared with "lesson", while the call was given
            // "lesson.txt".
            Assert.Equal("lesson", completed);
        }

        [Fact]
        public void EachEntryOfAPackageIsUnpackedToItsOwnFileAndAFailureReachesTheCaller()
        {
            var archive = CopyArchive("unit.7z");
            var dir = Path.GetDirectoryName(archive);
            var completions = 0;
            EventHandler<object> onCompleted = (s, e) => completions++;
            CompressManager.Manager.UnCompressComplated += onCompleted;
            try
            {
                // Entries keep their relative paths inside the package, so b.txt is written into a
                // sub folder beside the archive.
                CompressManager.Manager.SevenZipUnCompress(archive, "unit", true);
                Assert.Equal("Unit 1: Hello, Alice!\n", File.ReadAllText(Path.Combine(dir, "a.txt")));
                Assert.Equal("Unit 1 words: hello, morning, thanks\n", File.ReadAllText(Path.Combine(dir, "sub", "b.txt")));
                Assert.Equal(1, completions);

                var broken = Path.Combine(dir, "broken.7z");
                File.WriteAllText(broken, "not an archive");
                // A text file under a .7z name must make the call throw rather than return
                // quietly; ThrowsAny accepts any exception type.
                Assert.ThrowsAny<Exception>(() => CompressManager.Manager.SevenZipUnCompress(broken, "broken", true));
            }
            finally
            {
                CompressManager.Manager.UnCompressComplated -= onCompleted;
            }
        }
    }
}
