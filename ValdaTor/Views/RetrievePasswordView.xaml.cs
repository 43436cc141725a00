/*
 * Code-behind for the password-recovery user control; its constructor does nothing but load the
 * XAML markup.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 找回密码界面
    /// </summary>
    public partial class RetrievePasswordView : UserControl
    {
        public RetrievePasswordView()
        {
            InitializeComponent();
        }
    }
}
