/*
 * Code-behind for a user control that, on every content resize, offsets gdLeft by half the width
 * beyond 760 and recomputes cmtControl's mask margin.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorvoZa.Views
{
    /// <summary>
    /// 口说作品结果视图
    /// </summary>
    public partial class SpeakWorkResultView : UserControl
    {
        public SpeakWorkResultView()
        {
            this.InitializeComponent();
        }

        private void GridContentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double writingHalfWidth = 0;
            // writingHalfWidth stays 0 unless gdLeft still has no left margin, such as before the
            // first resize.
            if (this.gdLeft.Margin.Left == 0)
            {
                writingHalfWidth = (e.NewSize.Width - 760) / 2;
            }
            // Example: new width 1000 gives a left margin of (1000 - 760) / 2 = 120; widths under
            // 760 give a negative margin.
            this.gdLeft.Margin = new System.Windows.Thickness((e.NewSize.Width - 760) / 2, 0, 0, 0);
            this.cmtControl.MaskMargin = new System.Windows.Thickness(this.cmtControl.ActualWidth - e.NewSize.Width - writingHalfWidth, -60, 0, -54);
        }
    }
}
