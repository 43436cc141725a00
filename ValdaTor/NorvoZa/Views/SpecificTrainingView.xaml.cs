/*
 * Code-behind for a user control with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace NorvoZa.Views
{
    /// <summary>
    /// 专项训练视图
    /// </summary>
    public partial class SpecificTrainingView : UserControl
    {
        public SpecificTrainingView()
        {
            this.InitializeComponent();
        }
    }
}
