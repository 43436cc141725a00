// Stand-in for Unosquare.FFME (ffme.win): Library. Written from NorvoZa's callers; not the real
// library's code.
namespace Unosquare.FFME
{
    public static class Library
    {
        /// <summary>
        /// Where FFmpeg's libraries would be loaded from. Kept only as a setting: this stand-in
        /// plays through WPF and loads no FFmpeg.
        /// </summary>
        public static string FFmpegDirectory { get; set; }
    }
}
