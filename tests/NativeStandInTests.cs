/*
 * Scores two generated recordings with ReviewManager.ReviewDataResult on an engine from
 * Common.CreateEngine: two seconds of silence and two seconds of a noisy 440 Hz tone. Both WAV
 * files are written by WriteWav into a fresh temp folder deleted in finally. Each result must
 * carry the reference text and its four words, with silence scoring below 20, the tone above 60
 * and every tone word above the silence total.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using QuaroDor;
using QuaroDor.ReviewInfo;
using Xunit;

namespace NorvoZa.Tests
{
    /// <summary>
    /// The speaking job's scoring through QuaroDor's own wrappers, over the skegn stand-in of
    /// stubs/native.
    /// </summary>
    public class NativeStandInTests
    {
        [Fact]
        public async Task ReviewScoresToneAboveSilenceAndReturnsTheWords()
        {
            var engine = Common.CreateEngine();
            // A zero handle fails the test before any scoring.
            Assert.NotEqual(IntPtr.Zero, engine);
            const string text = "Hello, how are you?";
            var dir = Path.Combine(Path.GetTempPath(), "norvoza-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var silent = WriteWav(Path.Combine(dir, "silent.wav"), t => 0);
                // The fixed seed 7 makes the noise identical on every run.
                var rnd = new Random(7);
                // 440 Hz tone in bursts of 0.3 s with 0.1 s gaps, plus a little noise.
                var tone = WriteWav(Path.Combine(dir, "tone.wav"),
                    t => (t % 0.4 < 0.3 ? 8000 * Math.Sin(2 * Math.PI * 440 * t) : 0) + rnd.Next(-60, 60));

                var quiet = await ReviewManager.ReviewDataResult(ReviewType.Sentence, engine, "1", text, silent);
                var spoken = await ReviewManager.ReviewDataResult(ReviewType.Sentence, engine, "1", text, tone);

                foreach (var result in new[] { quiet, spoken })
                {
                    Assert.NotNull(result);
                    Assert.Equal(1, result.EOF);
                    Assert.Equal(text, result.RefText);
                    // Punctuation is dropped: "Hello, how are you?" yields four words.
                    Assert.Equal(new[] { "Hello", "how", "are", "you" }, result.ResultInfo.WordList.Select(w => w.Word));
                }
                Assert.True(quiet.ResultInfo.TotalScore < 20, $"silence scored {quiet.ResultInfo.TotalScore}");
                Assert.True(spoken.ResultInfo.TotalScore > 60, $"tone scored {spoken.ResultInfo.TotalScore}");
                Assert.All(spoken.ResultInfo.WordList, w => Assert.True(w.ScoreInfo.Overall > quiet.ResultInfo.TotalScore));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>Writes 2 s of 16 kHz 16-bit mono PCM after a 44-byte WAV header.</summary>
        private static string WriteWav(string path, Func<double, double> sample)
        {
            // count is 32000 samples, two seconds; at 2 bytes each the data chunk is 64000 bytes
            // and the RIFF size field 36 + 64000.
            const int rate = 16000, count = rate * 2;
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + count * 2); w.Write(Encoding.ASCII.GetBytes("WAVE"));
                w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)1);
                // Byte rate 32000 and block align 2 follow from 16 kHz, one channel and 16 bits
                // per sample.
                w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
                w.Write(Encoding.ASCII.GetBytes("data")); w.Write(count * 2);
                for (var i = 0; i < count; i++)
                    w.Write((short)Math.Max(short.MinValue, Math.Min(short.MaxValue, sample((double)i / rate))));
            }
            return path;
        }
    }
}
