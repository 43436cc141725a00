/*
 * Code-behind for a user control with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace NorvoZa.Views
{
    /// <summary>
    /// 口说我的作品视图
    /// </summary>
    public partial class SpeakingMyWorksView : UserControl
    {
        public SpeakingMyWorksView()
        {
            this.InitializeComponent();
        }
    }
}
