/*
 * A ProgressBar whose IsIndeterminate default is overridden to true, so it shows continuous
 * waiting without a Value.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 加载等待(不确定进度)
    /// </summary>
    public class SCLoadingCircle : ProgressBar
    {
        static SCLoadingCircle()
        {
            IsIndeterminateProperty.OverrideMetadata(typeof(SCLoadingCircle), new FrameworkPropertyMetadata(true));
        }
    }
}
