/*
 * A RangeBase drawn as a row of star glyphs in a StackPanel built in code. CreateStars rebuilds
 * one star per whole unit of Maximum when the template is applied or Maximum changes. UpdateStars
 * recolors the stars whenever Value changes. Clicking a star sets Value to its number, which runs
 * back through OnValueChanged to recolor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 评分: 显示 Maximum 颗星, Value 为点亮的星数, 点击第 n 颗星 Value 为 n
    /// </summary>
    public class SCRate : RangeBase
    {
        private const string PanelName = "PART_Stars";

        private static readonly Brush OnBrush = new SolidColorBrush(Color.FromRgb(0xFF, 0x99, 0x00));
        private static readonly Brush OffBrush = new SolidColorBrush(Color.FromRgb(0xD0, 0xD4, 0xD8));

        private Panel panel;

        static SCRate()
        {
            MaximumProperty.OverrideMetadata(typeof(SCRate), new FrameworkPropertyMetadata(5.0));
        }

        public SCRate()
        {
            var stars = new FrameworkElementFactory(typeof(StackPanel), PanelName);
            stars.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            stars.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
            Template = new ControlTemplate(typeof(SCRate)) { VisualTree = stars };
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            panel = GetTemplateChild(PanelName) as Panel;
            CreateStars();
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            CreateStars();
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            UpdateStars();
        }

        private void CreateStars()
        {
            // Maximum can change before the template is applied; OnApplyTemplate then builds the
            // stars.
            if (panel == null)
            {
                return;
            }
            panel.Children.Clear();
            // Maximum is truncated and floored at 0: Maximum 3.7 gives 3 stars, and a negative
            // Maximum gives none.
            for (var i = 1; i <= (int)Math.Max(0, Maximum); i++)
            {
                // Tag holds the star's 1-based number, read by the click handler and by
                // UpdateStars. The font size is at least 16 and is read only when the stars are
                // built.
                var star = new TextBlock { Text = "★", FontSize = Math.Max(FontSize, 16), Margin = new Thickness(0, 0, 4, 0), Cursor = Cursors.Hand, Tag = i };
                // RangeBase coerces the new Value into the Minimum to Maximum range.
                star.MouseLeftButtonUp += (s, e) => Value = (int)((TextBlock)s).Tag;
                panel.Children.Add(star);
            }
            UpdateStars();
        }

        private void UpdateStars()
        {
            if (panel == null)
            {
                return;
            }
            foreach (TextBlock star in panel.Children)
            {
                // Math.Round uses banker's rounding: Value 2.5 lights 2 stars, 3.5 lights 4, and
                // 2.6 lights 3.
                star.Foreground = (int)star.Tag <= Math.Round(Value) ? OnBrush : OffBrush;
            }
        }
    }
}
