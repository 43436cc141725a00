/*
 * Bindable, JSON-serializable answer option. It holds a letter, content text, an image as bytes or
 * a URL with an IsNetImage flag, selection and correctness flags, and a background, foreground and
 * border thickness stored as strings. JsonProperty on every property makes Json.NET write them
 * even under opt-in serialization, so the visual strings travel with the saved state. Setters use
 * Caliburn.Micro's Set and notify only on a changed value.
 */
using Caliburn.Micro;
using Newtonsoft.Json;

namespace RenraVex
{
    public class PraciteOptionInfo : PropertyChangedBase
    {
        [JsonProperty]
        public string Letter
        {
            get => letter;
            set => Set(ref letter, value);
        }

        [JsonProperty]
        public string Content
        {
            get => content;
            set => Set(ref content, value);
        }

        /// <summary>
        /// Json.NET serializes this array as Base64. Because Set compares by reference, editing the
        /// array in place raises no notification.
        /// </summary>
        [JsonProperty]
        public byte[] ImageBytes
        {
            get => imageBytes;
            set => Set(ref imageBytes, value);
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
        public bool IsSelected
        {
            get => isSelected;
            set => Set(ref isSelected, value);
        }

        [JsonProperty]
        public bool IsSelectedCorrect
        {
            get => isSelectedCorrect;
            set => Set(ref isSelectedCorrect, value);
        }

        [JsonProperty]
        public string SelectedBackground
        {
            get => selectedBackground;
            set => Set(ref selectedBackground, value);
        }

        [JsonProperty]
        public string SelectedForeground
        {
            get => selectedForeground;
            set => Set(ref selectedForeground, value);
        }

        /// <summary>
        /// If this is bound to a Thickness, WPF's converter parses strings such as "2" or
        /// "1,2,1,2"; nothing here validates the text.
        /// </summary>
        [JsonProperty]
        public string SelectedBorderThickness
        {
            get => selectedBorderThickness;
            set => Set(ref selectedBorderThickness, value);
        }


        #region Private
        private string letter;
        private string content;
        private byte[] imageBytes;
        private string topicPictureUrl;
        private bool isNetImage;
        private bool isSelected;
        private bool isSelectedCorrect;
        private string selectedBackground;
        private string selectedForeground;
        private string selectedBorderThickness;


        #endregion
    }
}
