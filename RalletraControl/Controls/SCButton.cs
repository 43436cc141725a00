using System.Windows.Controls;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 按钮
    /// </summary>
    public class SCButton : Button
    {
    }
}
