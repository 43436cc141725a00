/*
 * Code-behind that only builds the recite lesson unit view's XAML-declared elements when
 * constructed.
 */
namespace NorvoZa.Views
{
    public partial class ReciteLessonUnitView
    {
        public ReciteLessonUnitView()
        {
            InitializeComponent();
        }
    }
}
