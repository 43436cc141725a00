/*
 * A ListBox whose template, built in code, shows only the selected item and overlays previous and
 * next buttons on it. A ContentPresenter bound to SelectedItem draws the item with the
 * ItemTemplate or ItemTemplateSelector. OnApplyTemplate finds the buttons by part name and wires
 * them to step SelectedIndex within the item range. Their visibility follows
 * SwitchButtonVisibility, which starts collapsed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 轮播: 每次显示选中的一项(按 ItemTemplate), 两侧的切换按钮切换上一项/下一项
    /// </summary>
    public class SCCarousel : ListBox
    {
        private const string PreviousButtonName = "PART_Previous";
        private const string NextButtonName = "PART_Next";

        /// <summary>
        /// Defaults to Collapsed, so the switch buttons stay hidden until the owner shows them; the
        /// selection can still be changed through SelectedIndex.
        /// </summary>
        public static readonly DependencyProperty SwitchButtonVisibilityProperty =
            DependencyProperty.Register(nameof(SwitchButtonVisibility), typeof(Visibility), typeof(SCCarousel), new PropertyMetadata(Visibility.Collapsed));

        private Button previousButton;
        private Button nextButton;

        public SCCarousel()
        {
            Template = CreateTemplate();
        }

        /// <summary>
        /// 切换按钮是否显示
        /// </summary>
        public Visibility SwitchButtonVisibility
        {
            get { return (Visibility)GetValue(SwitchButtonVisibilityProperty); }
            set { SetValue(SwitchButtonVisibilityProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Unhook the previous template's buttons first, so a reapplied template leaves one
            // handler per click, not two.
            if (previousButton != null)
            {
                previousButton.Click -= PreviousClick;
            }
            if (nextButton != null)
            {
                nextButton.Click -= NextClick;
            }
            previousButton = GetTemplateChild(PreviousButtonName) as Button;
            nextButton = GetTemplateChild(NextButtonName) as Button;
            if (previousButton != null)
            {
                previousButton.Click += PreviousClick;
            }
            if (nextButton != null)
            {
                nextButton.Click += NextClick;
            }
        }

        private void PreviousClick(object sender, RoutedEventArgs e)
        {
            // Stops at the first item; with SelectedIndex -1 (nothing selected) nothing happens.
            if (SelectedIndex > 0)
            {
                SelectedIndex--;
            }
        }

        private void NextClick(object sender, RoutedEventArgs e)
        {
            // With 3 items, index 2 stays at 2 because 2 < 2 fails. From -1 the first click
            // selects index 0. An empty list gives -1 < -1 and does nothing.
            if (SelectedIndex < Items.Count - 1)
            {
                SelectedIndex++;
            }
        }

        private static ControlTemplate CreateTemplate()
        {
            var root = new FrameworkElementFactory(typeof(Grid));

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            // The template has no ItemsPresenter, so only the selected item is drawn; with nothing
            // selected the presenter is empty.
            content.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(SelectedItem)) { RelativeSource = RelativeSource.TemplatedParent });
            content.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding(nameof(ItemTemplate)) { RelativeSource = RelativeSource.TemplatedParent });
            content.SetBinding(ContentPresenter.ContentTemplateSelectorProperty, new Binding(nameof(ItemTemplateSelector)) { RelativeSource = RelativeSource.TemplatedParent });
            root.AppendChild(content);

            // The buttons follow the presenter in the same Grid cell, so they are drawn above the
            // item at its left and right edges.
            root.AppendChild(CreateSwitchButton(PreviousButtonName, "‹", HorizontalAlignment.Left));
            root.AppendChild(CreateSwitchButton(NextButtonName, "›", HorizontalAlignment.Right));

            return new ControlTemplate(typeof(SCCarousel)) { VisualTree = root };
        }

        private static FrameworkElementFactory CreateSwitchButton(string name, string text, HorizontalAlignment alignment)
        {
            var button = new FrameworkElementFactory(typeof(Button), name);
            button.SetValue(ContentControl.ContentProperty, text);
            button.SetValue(FrameworkElement.HorizontalAlignmentProperty, alignment);
            button.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            // Each switch button has a fixed size of 32 by 48 and is centered vertically.
            button.SetValue(FrameworkElement.WidthProperty, 32.0);
            button.SetValue(FrameworkElement.HeightProperty, 48.0);
            button.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(SwitchButtonVisibility)) { RelativeSource = RelativeSource.TemplatedParent });
            return button;
        }
    }
}
