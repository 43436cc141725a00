/*
 * Code-behind for a window whose constructor only builds the UI declared in XAML.
 */
using System.Windows;

namespace ValdaTor.Views
{
    /// <summary>
    /// PrepareView.xaml 的交互逻辑
    /// </summary>
    public partial class PrepareView : Window
    {
        public PrepareView()
        {
            InitializeComponent();
        }
    }
}
