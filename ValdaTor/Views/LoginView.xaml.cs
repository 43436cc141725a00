/*
 * Code-behind for the login user control; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 登陆页面
    /// </summary>
    public sealed partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
        }
    }
}
