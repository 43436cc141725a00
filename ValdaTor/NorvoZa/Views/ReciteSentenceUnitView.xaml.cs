/*
 * Code-behind that only builds the recite sentence unit view's XAML-declared elements when
 * constructed.
 */
namespace NorvoZa.Views
{
    public partial class ReciteSentenceUnitView
    {
        public ReciteSentenceUnitView()
        {
            InitializeComponent();
        }
    }
}
