using System.Windows.Controls;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 连线/排序题控件(内容由使用者提供)
    /// </summary>
    public class MatchSentenceControl : ContentControl
    {
    }
}
