using System.Windows.Controls;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 滚动视图
    /// </summary>
    public class SCScrollViewer : ScrollViewer
    {
    }
}
