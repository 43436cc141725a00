/*
 * Carries one sentence of a scored recording to the view: an id, English and Chinese text, and the
 * SentenceVoice string that SpeakWorkResultViewModel assigns to MediaPlayUrl. Each setter notifies
 * through Set only when the value actually changes.
 */
using Caliburn.Micro;

namespace NorvoZa.Models
{
    public class SpeakRecordSentenceInfo : PropertyChangedBase
    {

        private int sentenceId;
        public int SentenceId
        {
            get => sentenceId;
            set => Set(ref sentenceId, value);
        }

        private string sentenceEnglish;
        public string SentenceEnglish
        {
            get => sentenceEnglish;
            set => Set(ref sentenceEnglish, value);
        }

        private string sentenceChinese;
        public string SentenceChinese
        {
            get => sentenceChinese;
            set => Set(ref sentenceChinese, value);
        }

        private string sentenceVoice;
        public string SentenceVoice
        {
            get => sentenceVoice;
            set => Set(ref sentenceVoice, value);
        }
    }
}
