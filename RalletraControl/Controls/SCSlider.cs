/*
 * Raises SCPreviewMouseLeftButtonDown before the base Slider handles a left press, so subscribers
 * see the press even where the thumb or track later marks it handled.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 滑块
    /// </summary>
    public class SCSlider : Slider
    {
        /// <summary>
        /// 鼠标左键按下(预览), 按在滑块或轨道上都会触发
        /// </summary>
        public event MouseButtonEventHandler SCPreviewMouseLeftButtonDown;

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            SCPreviewMouseLeftButtonDown?.Invoke(this, e);
            base.OnPreviewMouseLeftButtonDown(e);
        }
    }
}
