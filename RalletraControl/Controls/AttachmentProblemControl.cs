using System.Windows.Controls;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 附件题控件(内容由使用者提供)
    /// </summary>
    public class AttachmentProblemControl : ContentControl
    {
    }
}
