/*
 * Code-behind for the password-change user control; its constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 修改密码界面
    /// </summary>
    public partial class ModifyPasswordView : UserControl
    {
        public ModifyPasswordView()
        {
            InitializeComponent();
        }
    }
}
