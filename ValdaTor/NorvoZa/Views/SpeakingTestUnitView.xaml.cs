using System.Windows.Controls;

namespace NorvoZa.Views
{
    /// <summary>
    /// 口说测试单元视图
    /// </summary>
    public partial class SpeakingTestUnitView : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the element tree declared in the matching XAML file.
        /// </summary>
        public SpeakingTestUnitView()
        {
            this.InitializeComponent();
        }
    }
}
