/*
 * Code-behind for the register-and-login user control; its constructor just loads the XAML markup.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 注册登陆界面
    /// </summary>
    public partial class RegisterLoginView : UserControl
    {
        public RegisterLoginView()
        {
            InitializeComponent();
        }
    }
}
