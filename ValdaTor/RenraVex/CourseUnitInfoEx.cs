/*
 * Bindable unit holding an id, a name and a BindableCollection of its CourseUnitChapterInfoEx
 * chapters, forming a two-level unit and chapter tree.
 */
using Caliburn.Micro;


namespace RenraVex
{
    public class CourseUnitInfoEx : PropertyChangedBase
    {
        public int UnitId
        {
            get => unitId;
            set => Set(ref unitId, value);
        }

        public string UnitName
        {
            get => unitName;
            set => Set(ref unitName, value);
        }


        /// <summary>
        /// Starts null. Adding a chapter notifies through the collection; only a replaced list
        /// notifies this property.
        /// </summary>
        public BindableCollection<CourseUnitChapterInfoEx> ChapterList
        {
            get => chapterList;
            set => Set(ref chapterList, value);
        }

        #region Private
        private int unitId;
        private string unitName;
        private BindableCollection<CourseUnitChapterInfoEx> chapterList;
        #endregion
    }
}
