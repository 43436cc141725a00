/*
 * Code-behind that only builds the course selection view's XAML-declared elements when
 * constructed.
 */
namespace NorvoZa.Views
{
    public partial class CourseSelectionView
    {
        public CourseSelectionView()
        {
            InitializeComponent();
        }
    }
}
