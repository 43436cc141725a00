/*
 * Builds a dialog template in code: a semi-transparent black layer fills the control, and a white
 * padded box sits centered on it. Inside the box a close button is docked at the top right, above
 * the Content. OnApplyTemplate finds the close button by part name, and a click only raises
 * CloseClicked; hiding or removing the dialog is left to the handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 提示对话框: 半透明遮罩上居中显示内容, 右上角为关闭按钮
    /// </summary>
    public class SCDialogPrompt : ContentControl
    {
        private const string CloseButtonName = "PART_Close";

        private Button closeButton;

        public SCDialogPrompt()
        {
            Template = CreateTemplate();
        }

        /// <summary>
        /// 点击关闭按钮
        /// </summary>
        public event EventHandler CloseClicked;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Detach from the old template's button before taking the new one, so one click raises
            // CloseClicked once.
            if (closeButton != null)
            {
                closeButton.Click -= CloseButtonClick;
            }
            closeButton = GetTemplateChild(CloseButtonName) as Button;
            if (closeButton != null)
            {
                closeButton.Click += CloseButtonClick;
            }
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            CloseClicked?.Invoke(this, EventArgs.Empty);
        }

        private static ControlTemplate CreateTemplate()
        {
            var mask = new FrameworkElementFactory(typeof(Grid));
            // Alpha 0x99 is 153 of 255, about 60% opacity, so the page behind stays visible but
            // dimmed.
            mask.SetValue(Panel.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x99, 0, 0, 0)));

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, Brushes.White);
            border.SetValue(Border.PaddingProperty, new Thickness(20));
            border.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            border.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            mask.AppendChild(border);

            var panel = new FrameworkElementFactory(typeof(DockPanel));
            border.AppendChild(panel);

            var close = new FrameworkElementFactory(typeof(Button), CloseButtonName);
            close.SetValue(ContentControl.ContentProperty, "✕");
            close.SetValue(DockPanel.DockProperty, Dock.Top);
            close.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
            close.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            close.SetValue(Control.BorderThicknessProperty, new Thickness(0));
            panel.AppendChild(close);

            // No binding is set here. In a ControlTemplate that targets a ContentControl, the
            // ContentPresenter takes the templated parent's Content on its own. As the DockPanel's
            // last child it fills the space below the close button.
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            panel.AppendChild(content);

            return new ControlTemplate(typeof(SCDialogPrompt)) { VisualTree = mask };
        }
    }
}
