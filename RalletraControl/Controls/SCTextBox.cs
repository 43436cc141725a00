/*
 * Draws Placeholder in gray over the empty TextBox through an adorner on the box's adorner layer.
 * UpdatePlaceholder creates the adorner on first use and afterward only asks it to redraw. It runs
 * on load, on each text change and on each Placeholder change, and the adorner's OnRender decides
 * whether anything is drawn.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 文本框, 内容为空时显示占位提示
    /// </summary>
    public class SCTextBox : TextBox
    {
        public static readonly DependencyProperty PlaceholderProperty =
            DependencyProperty.Register(nameof(Placeholder), typeof(string), typeof(SCTextBox), new PropertyMetadata(null, (d, e) => ((SCTextBox)d).UpdatePlaceholder()));

        private PlaceholderAdorner placeholderAdorner;

        public SCTextBox()
        {
            // Before loading there may be no adorner layer, so early UpdatePlaceholder calls can
            // return without an adorner; Loaded retries once the box is in the tree.
            Loaded += (s, e) => UpdatePlaceholder();
        }

        /// <summary>
        /// 占位提示
        /// </summary>
        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            UpdatePlaceholder();
        }

        private void UpdatePlaceholder()
        {
            if (placeholderAdorner == null)
            {
                var layer = AdornerLayer.GetAdornerLayer(this);
                if (layer == null)
                {
                    return;
                }
                placeholderAdorner = new PlaceholderAdorner(this);
                layer.Add(placeholderAdorner);
            }
            placeholderAdorner.InvalidateVisual();
        }

        /// <summary>
        /// 在文本框上绘制占位提示
        /// </summary>
        private class PlaceholderAdorner : Adorner
        {
            public PlaceholderAdorner(SCTextBox box) : base(box)
            {
                // Hit testing is off, so clicks on the placeholder reach the TextBox beneath.
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                var box = (SCTextBox)AdornedElement;
                if (!string.IsNullOrEmpty(box.Text) || string.IsNullOrEmpty(box.Placeholder))
                {
                    return;
                }
                var text = new FormattedText(box.Placeholder, CultureInfo.CurrentCulture, box.FlowDirection,
                    new Typeface(box.FontFamily, box.FontStyle, box.FontWeight, box.FontStretch), box.FontSize, Brushes.Gray,
                    VisualTreeHelper.GetDpi(box).PixelsPerDip)
                {
                    MaxTextWidth = System.Math.Max(1, box.ActualWidth - box.Padding.Left - box.Padding.Right - 8),
                    MaxLineCount = box.TextWrapping == TextWrapping.NoWrap ? 1 : int.MaxValue,
                    Trimming = TextTrimming.CharacterEllipsis
                };
                // A centered box places the text midway; any other alignment puts it just below
                // the top border and padding.
                var top = box.VerticalContentAlignment == VerticalAlignment.Center
                    ? (box.ActualHeight - text.Height) / 2
                    : box.BorderThickness.Top + box.Padding.Top + 1;
                drawingContext.DrawText(text, new Point(box.BorderThickness.Left + box.Padding.Left + 3, top));
            }
        }
    }
}
