/*
 * Bindable row for one chapter inside a course unit: id, name, study count, audio URL, score text
 * and color, and flags for background, score visibility, title-only layout and playback. Values
 * are only stored and announced through Caliburn.Micro's Set. Nothing here keeps IsPlaying,
 * IsShowScore or IsOnlyShowTitle consistent with each other, so callers set each one explicitly.
 */
using Caliburn.Micro;

namespace RenraVex
{
    public class CourseUnitChapterInfoEx : PropertyChangedBase
    {
        public int ChapterId
        {
            get => chapterId;
            set => Set(ref chapterId, value);
        }

        public string ChapterName
        {
            get => chapterName;
            set => Set(ref chapterName, value);
        }

        /// <summary>
        /// The property is spelled IsDeepenBackgroun while its field is isDeepenBackground. Set
        /// reports the calling property's own name, so bindings and listeners must use the shorter
        /// spelling.
        /// </summary>
        public bool IsDeepenBackgroun
        {
            get => isDeepenBackground;
            set => Set(ref isDeepenBackground, value);
        }

        public int ChapterStudyNum
        {
            get => chapterStudyNum;
            set => Set(ref chapterStudyNum, value);
        }

        public string ChapterAudioUrl
        {
            get => chapterAudioUrl;
            set => Set(ref chapterAudioUrl, value);
        }

        public string ChapterScoreText
        {
            get => chapterScoreText;
            set => Set(ref chapterScoreText, value);
        }

        public string ChapterScoreColor
        {
            get => chapterScoreColor;
            set => Set(ref chapterScoreColor, value);
        }

        public bool IsShowScore
        {
            get => isShowScore;
            set => Set(ref isShowScore, value);
        }

        public bool IsOnlyShowTitle
        {
            get => isOnlyShowTitle;
            set => Set(ref isOnlyShowTitle, value);
        }

        public bool IsPlaying
        {
            get => isPlaying;
            set => Set(ref isPlaying, value);
        }

        #region Private
        private int chapterId;
        private string chapterName;
        private bool isDeepenBackground;
        private string chapterAudioUrl;
        private int chapterStudyNum;
        private string chapterScoreText;
        private string chapterScoreColor;
        private bool isShowScore;
        private bool isOnlyShowTitle;
        private bool isPlaying;
        #endregion
    }
}
