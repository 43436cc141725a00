/*
 * A ListView whose template, built in code, stacks a header presenter, the items and a bottom
 * status line inside one ScrollViewer, so the header and status line scroll with the items.
 * OnApplyTemplate finds the scroll viewer and the status text by part name. The ScrollChanged
 * handler raises DataLoading when the view is at the bottom. The owner reports progress back
 * through IsLoadingFinished and IsAllLoaded, which set both the status text and whether further
 * requests are made.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 列表: 列表项上方可显示头部内容, 下方显示加载状态; 滚动到底部或列表未填满时请求加载更多(DataLoading)
    /// </summary>
    public class SCListView : ListView
    {
        private const string ScrollViewerName = "PART_ScrollViewer";
        private const string BottomName = "PART_Bottom";

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(SCListView), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register(nameof(HeaderTemplate), typeof(DataTemplate), typeof(SCListView), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderTemplateSelectorProperty =
            DependencyProperty.Register(nameof(HeaderTemplateSelector), typeof(DataTemplateSelector), typeof(SCListView), new PropertyMetadata(null));

        /// <summary>
        /// NaN, the default, leaves the status text auto-sized; with the default Stretch alignment
        /// it spans the list width.
        /// </summary>
        public static readonly DependencyProperty BootomWidthProperty =
            DependencyProperty.Register(nameof(BootomWidth), typeof(double), typeof(SCListView), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty BottomShowHorizontalAlignmentProperty =
            DependencyProperty.Register(nameof(BottomShowHorizontalAlignment), typeof(HorizontalAlignment), typeof(SCListView), new PropertyMetadata(HorizontalAlignment.Stretch));

        /// <summary>
        /// Both load flags share one callback, and it only refreshes the status text. Changing them
        /// raises no DataLoading; a new request waits for the next ScrollChanged.
        /// </summary>
        public static readonly DependencyProperty IsAllLoadedProperty =
            DependencyProperty.Register(nameof(IsAllLoaded), typeof(bool), typeof(SCListView), new PropertyMetadata(false, OnLoadStateChanged));

        /// <summary>
        /// Starts true, so requests are allowed from the outset. While it is false the scroll
        /// handler makes none, which keeps one load from being asked for twice.
        /// </summary>
        public static readonly DependencyProperty IsLoadingFinishedProperty =
            DependencyProperty.Register(nameof(IsLoadingFinished), typeof(bool), typeof(SCListView), new PropertyMetadata(true, OnLoadStateChanged));

        private ScrollViewer scrollViewer;
        private TextBlock bottomText;

        public SCListView()
        {
            Template = CreateTemplate();
        }

        /// <summary>
        /// 滚动到底部或列表未填满, 需要加载更多数据
        /// </summary>
        public event EventHandler DataLoading;

        /// <summary>
        /// 头部内容
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        public DataTemplateSelector HeaderTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(HeaderTemplateSelectorProperty); }
            set { SetValue(HeaderTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// 底部加载状态的宽度
        /// </summary>
        public double BootomWidth
        {
            get { return (double)GetValue(BootomWidthProperty); }
            set { SetValue(BootomWidthProperty, value); }
        }

        /// <summary>
        /// 底部加载状态的水平对齐
        /// </summary>
        public HorizontalAlignment BottomShowHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(BottomShowHorizontalAlignmentProperty); }
            set { SetValue(BottomShowHorizontalAlignmentProperty, value); }
        }

        /// <summary>
        /// 是否已全部加载(不再请求加载更多)
        /// </summary>
        public bool IsAllLoaded
        {
            get { return (bool)GetValue(IsAllLoadedProperty); }
            set { SetValue(IsAllLoadedProperty, value); }
        }

        /// <summary>
        /// 本次加载是否完成(未完成时不再请求)
        /// </summary>
        public bool IsLoadingFinished
        {
            get { return (bool)GetValue(IsLoadingFinishedProperty); }
            set { SetValue(IsLoadingFinishedProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Unhook the old viewer first, so a reapplied template leaves one ScrollChanged
            // subscription.
            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged -= ScrollViewerScrollChanged;
            }
            scrollViewer = GetTemplateChild(ScrollViewerName) as ScrollViewer;
            bottomText = GetTemplateChild(BottomName) as TextBlock;
            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged += ScrollViewerScrollChanged;
            }
            // UpdateBottomText ignored flag changes made before the template existed, so the
            // status text is set here.
            UpdateBottomText();
        }

        private static void OnLoadStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SCListView)d).UpdateBottomText();
        }

        private void UpdateBottomText()
        {
            if (bottomText == null)
            {
                return;
            }
            // Loading wins over all-loaded: IsLoadingFinished false shows the loading text
            // whatever IsAllLoaded is. Finished and all loaded shows the end text. Otherwise the
            // text is empty and the line collapses, taking no space.
            bottomText.Text = !IsLoadingFinished ? "加载中..." : IsAllLoaded ? "没有更多了" : "";
            bottomText.Visibility = string.IsNullOrEmpty(bottomText.Text) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void ScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // At the bottom, or holding items that don't fill the list (nothing to scroll); an empty
            // list asks nothing, its first page is loaded by its owner.
            var viewer = (ScrollViewer)sender;
            // The 1-pixel slack absorbs fractional offsets: with ScrollableHeight 500, an offset
            // of 499.5 passes. When the items don't fill the view, ScrollableHeight is 0 and
            // offset 0 passes. Each ScrollChanged, such as the extent change when items arrive,
            // then asks again while the load flags allow, until the list fills or IsAllLoaded is
            // true.
            if (HasItems && viewer.VerticalOffset >= viewer.ScrollableHeight - 1
                && IsLoadingFinished && !IsAllLoaded)
            {
                DataLoading?.Invoke(this, EventArgs.Empty);
            }
        }

        private static ControlTemplate CreateTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));

            var scroll = new FrameworkElementFactory(typeof(ScrollViewer), ScrollViewerName);
            // CanContentScroll false makes the viewer scroll by pixels over the whole stack rather
            // than by item. The header and status line are then part of the scrolled extent, and
            // VerticalOffset is a pixel value for the bottom test.
            scroll.SetValue(ScrollViewer.CanContentScrollProperty, false);
            // Focusable false keeps the viewer itself out of keyboard focus, leaving focus to the
            // items.
            scroll.SetValue(UIElement.FocusableProperty, false);
            scroll.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, new TemplateBindingExtension(ScrollViewer.HorizontalScrollBarVisibilityProperty));
            scroll.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, new TemplateBindingExtension(ScrollViewer.VerticalScrollBarVisibilityProperty));
            border.AppendChild(scroll);

            var panel = new FrameworkElementFactory(typeof(StackPanel));
            scroll.AppendChild(panel);

            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderProperty));
            header.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(HeaderTemplateProperty));
            header.SetValue(ContentPresenter.ContentTemplateSelectorProperty, new TemplateBindingExtension(HeaderTemplateSelectorProperty));
            panel.AppendChild(header);

            // The ItemsPresenter sits between the header and the status line, so the items lay out
            // in the ListView's items panel within the stack.
            panel.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));

            // Found by BottomName in OnApplyTemplate; its Text and Visibility are set in code, not
            // bound.
            var bottom = new FrameworkElementFactory(typeof(TextBlock), BottomName);
            bottom.SetValue(TextBlock.ForegroundProperty, Brushes.Gray);
            bottom.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
            bottom.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 8, 0, 8));
            bottom.SetValue(FrameworkElement.WidthProperty, new TemplateBindingExtension(BootomWidthProperty));
            bottom.SetValue(FrameworkElement.HorizontalAlignmentProperty, new TemplateBindingExtension(BottomShowHorizontalAlignmentProperty));
            panel.AppendChild(bottom);

            return new ControlTemplate(typeof(SCListView)) { VisualTree = border };
        }
    }
}
