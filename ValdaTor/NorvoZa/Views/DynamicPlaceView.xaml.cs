/*
 * Code-behind that only builds the dynamic place view's XAML-declared elements when constructed.
 */
namespace NorvoZa.Views
{
    public partial class DynamicPlaceView
    {
        public DynamicPlaceView()
        {
            InitializeComponent();
        }
    }
}
