using System.Windows.Controls;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 听音排图题控件(内容由使用者提供)
    /// </summary>
    public class ListenPictureSortControl : ContentControl
    {
    }
}
