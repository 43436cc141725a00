/*
 * Unpacks 7z archives with SharpCompress through one shared instance and reports progress and
 * completion through two events. SevenZipUnCompress resolves the archive path and records the
 * target folder, the base name, the total uncompressed size and whether the archive holds a single
 * file. It then writes each file entry to a path built by GetFileFullPath.
 * ReaderEntryExtractionProgress turns transferred bytes into a percentage and raises
 * UnCompressComplated once that reaches 100. The counters are instance fields, so two unpackings
 * on the shared Manager must not run at once.
 */
using SharpCompress.Archives;
using SharpCompress.Archives.GZip;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Common;
using SharpCompress.Common.GZip;
using SharpCompress.Common.SevenZip;
using SharpCompress.Common.Tar;
using SharpCompress.IO;
using SharpCompress.Readers;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Media.TextFormatting;

namespace QuaroDor
{
    public class CompressManager
    {
        private static readonly CompressManager manager = new CompressManager();
        private string unCompressFileName = "";
        private string unComDir = "";
        private long totalFilesSize;
        private long compressFilesSize;
        private bool isSingleEntry;
        public static CompressManager Manager => manager;

        /// <summary>
        /// Raised with a boxed (int percent, string name) tuple, where the name is the archive file
        /// name without its extension.
        /// </summary>
        public event EventHandler<object> UnCompressProgress;
        public event EventHandler<object> UnCompressComplated;

        public void SevenZipUnCompress(string filePath, string name = "", bool isWantFileName = false)
        {
            // Paths starting with ms- or http are treated as archives already saved as name under
            // the application's Download folder. Any other path is opened as given.
            string path = (filePath.StartsWith("ms-") || filePath.StartsWith("http") || filePath.StartsWith("https")) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Download", name) : filePath;
            SevenZipUnCompress(new FileInfo(path), name, isWantFileName);
        }

        public void SevenZipUnCompress(FileInfo file, string name = "", bool isWantFileName = false)
        {
            try
            {
                if (file != null)
                {
                    using (SevenZipArchive archive = SevenZipArchive.Open(file))
                    {
                        unComDir = file.DirectoryName;
                        unCompressFileName = Path.GetFileNameWithoutExtension(file.Name);
                        totalFilesSize = archive.TotalUncompressSize;
                        // Counts only file entries, so an archive holding one file inside folders
                        // still counts as single.
                        isSingleEntry = archive.Entries.Count(entry => !entry.IsDirectory) == 1;
                        using (IReader reader = archive.ExtractAllEntries())
                        {
                            // Removing the handler before adding it keeps it attached at most
                            // once.
                            reader.EntryExtractionProgress -= ReaderEntryExtractionProgress;
                            reader.EntryExtractionProgress += ReaderEntryExtractionProgress;
                            while (reader.MoveToNextEntry())
                            {
                                if (!reader.Entry.IsDirectory)
                                {
                                    string fileToWrite = GetFileFullPath(reader.Entry.Key, name, isWantFileName);
                                    if (!string.IsNullOrEmpty(fileToWrite))
                                    {
                                        // Creates the target's folder first so that entry keys
                                        // containing folders can be written.
                                        Directory.CreateDirectory(Path.GetDirectoryName(fileToWrite));
                                        reader.WriteEntryToFile(fileToWrite);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The next unpacking starts its progress afresh; the caller learns of the failure.
                compressFilesSize = 0;
                totalFilesSize = 0;
                throw;
            }
        }

        private void ReaderEntryExtractionProgress(object sender, ReaderExtractionEventArgs<IEntry> e)
        {
            // Adds bytes only when the archive has exactly one entry or the current entry reports
            // 100 percent read. A multi-entry archive therefore advances once per finished entry.
            if ((e.Item is SevenZipArchiveEntry entry && entry.Archive.Entries?.Count() == 1) ||
                 (e.ReaderProgress?.PercentageRead >= 100 && e.ReaderProgress?.PercentageReadExact >= 100))
            {
                // BytesTransferred counts the whole entry so far: a single entry's progress is that count.
                compressFilesSize = (e.Item as SevenZipArchiveEntry)?.Archive.Entries?.Count() == 1 ? e.ReaderProgress.BytesTransferred : compressFilesSize + e.ReaderProgress.BytesTransferred;
            }
            // For example, 500,000 of 2,000,000 uncompressed bytes gives 25; Convert.ToInt32
            // rounds halves to even.
            int result = Convert.ToInt32((compressFilesSize / (double)totalFilesSize) * 100);
            UnCompressProgress?.Invoke(this, (result, unCompressFileName));
            // On reaching 100, the counters reset and the handler detaches from the reader before
            // completion is announced.
            if (result >= 100)
            {
                compressFilesSize = 0;
                totalFilesSize = 0;
                (sender as SharpCompress.Readers.IReader).EntryExtractionProgress -= ReaderEntryExtractionProgress;
                UnCompressComplated?.Invoke(this, unCompressFileName);
            }
        }

        /// <summary>
        /// 获取解压文件保存路径: a single-entry package is saved under the given name, each entry of a
        /// larger one under its own path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private string GetFileFullPath(string path, string name, bool isWantFileName)
        {
            name = isSingleEntry ? name : path;
            // Falls back to the application's Download folder when no directory was recorded. The
            // file name is used as is when isWantFileName is set, otherwise it is the MD5 hex
            // string of the name. For example, the entry key a/b.txt becomes one 32-character file
            // name with no folders.
            return Path.Combine(string.IsNullOrEmpty(unComDir) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Download") : unComDir, isWantFileName ? name : Common.MD5EncryptString(name));
        }
    }

    /// <summary>
    /// Two 32-bit ints in declaration order, matching the Win32 POINT layout so that Common's
    /// GetCursorPos can fill it.
    /// </summary>
    public struct MPoint
    {
        public int X;
        public int Y;
        public MPoint(int x, int y) { X = x; Y = y; }
    }
}
