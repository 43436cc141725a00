/*
 * A change-notifying sentence item holding an id, the SentenceEN and SentenceCN strings and an
 * integer SentenceDictateType. Its setters use Caliburn.Micro's Set, so PropertyChanged fires only
 * on a real change, and no value is checked.
 */
using Caliburn.Micro;

namespace RenraVex
{
    public class SentenceDictateInfoEx : PropertyChangedBase
    {
        private int sentenceId;
        public int SentenceId
        {
            get => sentenceId;
            set => Set(ref sentenceId, value);
        }

        private string sentenceEN;
        public string SentenceEN
        {
            get => sentenceEN;
            set => Set(ref sentenceEN, value);
        }

        private string sentenceCN;
        public string SentenceCN
        {
            get => sentenceCN;
            set => Set(ref sentenceCN, value);
        }

        private int sentenceDictateType;
        public int SentenceDictateType
        {
            get => sentenceDictateType;
            set => Set(ref sentenceDictateType, value);
        }
    }
}
