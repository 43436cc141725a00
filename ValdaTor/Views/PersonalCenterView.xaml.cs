/*
 * Code-behind for the personal center user control; its constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace ValdaTor.Views
{
    /// <summary>
    /// 个人中心界面
    /// </summary>
    public partial class PersonalCenterView : UserControl
    {
        public PersonalCenterView()
        {
            InitializeComponent();
        }
    }
}
