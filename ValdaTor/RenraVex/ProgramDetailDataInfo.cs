/*
 * Bindable group with an id, a title and a BindableCollection of ProgramDetailItemInfo items; each
 * setter notifies only when its property gets a different value.
 */
using Caliburn.Micro;

namespace RenraVex
{
    public class ProgramDetailDataInfo : PropertyChangedBase
    {
        public int DataId
        {
            get => dataId;
            set => Set(ref dataId, value);
        }

        public string DataTitle
        {
            get => dataTitle;
            set => Set(ref dataTitle, value);
        }

        /// <summary>
        /// Starts null. Item changes notify through the collection, not through this property.
        /// </summary>
        public BindableCollection<ProgramDetailItemInfo> ItemList
        {
            get => itemList;
            set => Set(ref itemList, value);
        }

        #region Private
        private int dataId;
        private string dataTitle;
        private BindableCollection<ProgramDetailItemInfo> itemList;
        #endregion
    }
}
