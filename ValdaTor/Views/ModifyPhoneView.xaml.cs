/*
 * Code-behind for the phone-change user control; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 修改手机界面    
    /// </summary>
    public partial class ModifyPhoneView : UserControl
    {
        public ModifyPhoneView()
        {
            InitializeComponent();
        }
    }
}
