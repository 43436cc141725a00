using System.Windows.Controls;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 连词成句题控件(内容由使用者提供)
    /// </summary>
    public class ContinueWordSentenceControl : ContentControl
    {
    }
}
