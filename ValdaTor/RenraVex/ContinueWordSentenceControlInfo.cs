/*
 * Bindable state for one word position in a sentence: the expected word (CorrentWord), the entered
 * word, whether input is wanted, selection and correctness, display flags and a brush for the
 * entered text. The properties are independent, and no setter derives one value from another. Code
 * that grades the input must therefore set IsCorrect, IsShowErrorLine and InputTextForeground
 * itself.
 */
using Caliburn.Micro;
using System.Windows.Media;

namespace RenraVex
{
    public class ContinueWordSentenceControlInfo : PropertyChangedBase
    {
        public int WordNo
        {
            get => wordNo;
            set => Set(ref wordNo, value);
        }

        public string CorrentWord
        {
            get => correntWord;
            set => Set(ref correntWord, value);
        }

        public string InputWord
        {
            get => inputWord;
            set => Set(ref inputWord, value);
        }

        public bool IsWantInput
        {
            get => isWantInput;
            set => Set(ref isWantInput, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => Set(ref isSelected, value);
        }

        public bool IsCorrect
        {
            get => isCorrect;
            set => Set(ref isCorrect, value);
        }

        /// <summary>
        /// Opacity is stored as an int, so only whole values such as 0 or 1 fit; a fractional value
        /// like 0.5 cannot be held here.
        /// </summary>
        public int WordOpacity
        {
            get => wordOpacity;
            set => Set(ref wordOpacity, value);
        }


        public bool IsShowWord
        {
            get => isShowWord;
            set => Set(ref isShowWord, value);
        }

        public bool IsShowInputWord
        {
            get => isShowInputWord;
            set => Set(ref isShowInputWord, value);
        }

        public bool IsShowErrorLine
        {
            get => isShowErrorLine;
            set => Set(ref isShowErrorLine, value);
        }

        public Brush InputTextForeground
        {
            get => inputTextForeground;
            set => Set(ref inputTextForeground, value);
        }

        #region Private
        private int wordNo;
        private string correntWord;
        private string inputWord;
        private bool isWantInput;
        private bool isSelected;
        private bool isCorrect;
        private int wordOpacity;

        private bool isShowWord;
        private bool isShowInputWord;
        private bool isShowErrorLine;
        private Brush inputTextForeground;

        #endregion
    }
}
