/*
 * Code-behind for a user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorvoZa.Views
{
    /// <summary>
    /// 口说测试试题详情视图
    /// </summary>
    public partial class SpeakingTestDetailView : UserControl
    {
        public SpeakingTestDetailView()
        {
            this.InitializeComponent();
        }
    }
}
