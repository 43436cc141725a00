using System.Windows.Controls;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 录音测评控件(内容由使用者提供)
    /// </summary>
    public class RecordReviewControl : ContentControl
    {
    }
}
