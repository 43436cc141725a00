/*
 * Code-behind that only builds the recite sentence test detail view's XAML-declared elements when
 * constructed.
 */
namespace NorvoZa.Views
{
    public partial class ReciteSentenceTestDetailView
    {
        public ReciteSentenceTestDetailView()
        {
            InitializeComponent();
        }
    }
}
