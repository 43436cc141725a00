/*
 * Bindable, JSON-serializable state for one picture item. It holds the item's number and id, the
 * option, answer and selected labels, image data as bytes or a URL, and flags for point, result,
 * selection and correctness. Each property carries Json.NET's JsonProperty, which includes it even
 * under opt-in member serialization, while the private backing fields are left out. Setters use
 * Caliburn.Micro's Set and notify only on a changed value.
 */
using Caliburn.Micro;
using Newtonsoft.Json;

namespace RenraVex
{
    public class ListenPictureSortInfo : PropertyChangedBase
    {
        [JsonProperty]
        public int ImgNo
        {
            get => imgNo;
            set => Set(ref imgNo, value);
        }

        [JsonProperty]
        public string OptionNo
        {
            get => optionNo;
            set => Set(ref optionNo, value);
        }

        [JsonProperty]
        public string AnswerNo
        {
            get => answerNo;
            set => Set(ref answerNo, value);
        }

        [JsonProperty]
        public int ImgId
        {
            get => imgId;
            set => Set(ref imgId, value);
        }

        /// <summary>
        /// Json.NET writes a byte array as a Base64 string. Set compares arrays by reference, so
        /// changing bytes in place raises no notification; assign a new array instead.
        /// </summary>
        [JsonProperty]
        public byte[] ImgBytes
        {
            get => imgBytes;
            set => Set(ref imgBytes, value);
        }

        [JsonProperty]
        public string TopicPictureUrl
        {
            get => topicPictureUrl;
            set => Set(ref topicPictureUrl, value);
        }

        [JsonProperty]
        public bool IsNetImage
        {
            get => isNetImage;
            set => Set(ref isNetImage, value);
        }

        [JsonProperty]
        public string SelectedNo
        {
            get => selectedNo;
            set => Set(ref selectedNo, value);
        }


        [JsonProperty]
        public bool IsPoint
        {
            get => isPoint;
            set => Set(ref isPoint, value);
        }

        [JsonProperty]
        public bool IsResult
        {
            get => isResult;
            set => Set(ref isResult, value);
        }

        [JsonProperty]
        public bool IsSelected
        {
            get => isSelected;
            set => Set(ref isSelected, value);
        }

        [JsonProperty]
        public bool IsCorrect
        {
            get => isCorrect;
            set => Set(ref isCorrect, value);
        }

        #region Private
        private int imgNo;
        private string optionNo;
        private string answerNo;
        private int imgId;
        private byte[] imgBytes;
        private string topicPictureUrl;
        private bool isNetImage;
        private string selectedNo;
        private bool isPoint;
        private bool isResult;
        private bool isSelected;
        private bool isCorrect;

        #endregion
    }
}
