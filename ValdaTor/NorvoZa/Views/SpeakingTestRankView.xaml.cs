/*
 * Code-behind for a user control with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace NorvoZa.Views
{
    /// <summary>
    /// 口说测试排行视图
    /// </summary>
    public partial class SpeakingTestRankView : UserControl
    {
        public SpeakingTestRankView()
        {
            this.InitializeComponent();
        }
    }
}
