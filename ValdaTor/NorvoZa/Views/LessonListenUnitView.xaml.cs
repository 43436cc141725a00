/*
 * Code-behind that only builds the lesson listen unit view's XAML-declared elements when
 * constructed.
 */
namespace NorvoZa.Views
{
    public partial class LessonListenUnitView
    {
        public LessonListenUnitView()
        {
            InitializeComponent();
        }
    }
}
