/*
 * Bindable grade entry pairing an id with a display name; each setter raises PropertyChanged only
 * when its value actually changes.
 */
using Caliburn.Micro;

namespace RenraVex
{
    public class GradeLevelInfo : PropertyChangedBase
    {
        public int GradeId
        {
            get => gradeId;
            set => Set(ref gradeId, value);
        }


        public string GradeName
        {
            get => gradeName;
            set => Set(ref gradeName, value);
        }


        #region Private
        private int gradeId;
        private string gradeName;
        #endregion
    }
}
