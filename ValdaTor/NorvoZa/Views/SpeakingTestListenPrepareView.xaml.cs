/*
 * Code-behind for a user control; its content and behavior come from the XAML loaded here.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorvoZa.Views
{
    /// <summary>
    /// 口说试题听力准备视图
    /// </summary>
    public partial class SpeakingTestListenPrepareView : UserControl
    {
        public SpeakingTestListenPrepareView()
        {
            this.InitializeComponent();
        }
    }
}
