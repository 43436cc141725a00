/*
 * Code-behind that only builds the recite lesson test detail view's XAML-declared elements when
 * constructed.
 */
namespace NorvoZa.Views
{
    public partial class ReciteLessonTestDetailView
    {
        public ReciteLessonTestDetailView()
        {
            InitializeComponent();
        }
    }
}
