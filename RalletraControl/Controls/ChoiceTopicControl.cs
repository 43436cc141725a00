using System.Windows.Controls;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 选择题控件(内容由使用者提供)
    /// </summary>
    public class ChoiceTopicControl : ContentControl
    {
    }
}
