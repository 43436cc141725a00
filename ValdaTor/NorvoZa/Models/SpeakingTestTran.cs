/*
 * Plain data holder pairing a unit id and chapter id with a chapter score, with no change
 * notification.
 */
namespace NorvoZa.Models
{
    public class SpeakingTestTran
    {
        public int UnitId { get; set; }
        public int ChapterId { get; set; }
        public int ChapterScore { get; set; }
    }
}
