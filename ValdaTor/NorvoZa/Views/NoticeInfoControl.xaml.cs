/*
 * Shows one notice at a time from NoticeList using two text blocks, tb1 and tb2, and runs a
 * storyboard whenever SelectedIndex changes to a new value. Setting NoticeList places its first
 * entry in tb1. Each later change of SelectedIndex to a non-negative value writes the chosen
 * notice into tb2 and tb1 in turn, as tracked by isTb1Show, and starts the storyboard that matches
 * that block. After loading, both blocks take their foreground and font size from the control
 * itself.
 */
using RenraVex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace NorvoZa.Views
{
    /// <summary>
    /// NoticeInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class NoticeInfoControl : UserControl
    {
        public NoticeInfoControl()
        {
            InitializeComponent();

            // Foreground and font size bindings for both text blocks are attached when the control
            // loads.
            this.Loaded += NoticeInfoControlLoaded;
        }

        /// <summary>
        /// 公告
        /// </summary>
        public IEnumerable<string> NoticeList
        {
            get { return (IEnumerable<string>)GetValue(NoticeListProperty); }
            set { SetValue(NoticeListProperty, value); }
        }

        /// <summary>
        /// 默认公告索引
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public static readonly DependencyProperty NoticeListProperty =
            DependencyProperty.Register(nameof(NoticeList), typeof(IEnumerable<string>), typeof(NoticeInfoControl), new PropertyMetadata(null, OnNoticeListChanged));

        /// <summary>
        /// The default is 0, so setting SelectedIndex to 0 first raises no change. The first switch
        /// needs a value other than 0.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(NoticeInfoControl), new PropertyMetadata(0, OnSelectedIndexChanged));

        /// <summary>
        /// 切换显示公告
        /// </summary>
        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is int value)
            {
                NoticeInfoControl control = d as NoticeInfoControl;

                // Negative indexes are ignored. An index past the end still switches, and
                // ElementAtOrDefault then writes null text.
                if (value > -1)
                {
                    var data = control.NoticeList;

                    // Count() walks the whole sequence on every index change.
                    if (data is not null && data.Count() > 0)
                    {
                        control.SwitchNotice();
                    }
                }
            }
        }

        /// <summary>
        /// Only the first notice is written here. SelectedIndex is not reset, and a null or empty
        /// list leaves the current text in place.
        /// </summary>
        private static void OnNoticeListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is IEnumerable<string> list)
            {
                if (list is not null)
                {
                    if (list.Count() > 0)
                    {
                        NoticeInfoControl control = d as NoticeInfoControl;

                        control.tb1.Text = list.ElementAt(0);
                    }
                }
            }
        }

        #region # 切换公告显示 —— private void SwitchNotice()
        /// <summary>
        /// 切换公告显示
        /// </summary>
        private void SwitchNotice()
        {
            if (tb1 != null && tb2 != null)
            {
                // isTb1Show starts false, so the first switch fills tb2 and runs
                // SwitchTextStoryboard1. The next switch fills tb1 and runs SwitchTextStoryboard2,
                // and the two alternate from then on.
                if (isTb1Show)
                {
                    tb1.Text = NoticeList.ElementAtOrDefault(SelectedIndex);

                    // If the storyboard resource is missing, the text is still swapped and
                    // isTb1Show still flips.
                    Storyboard sb2 = Resources["SwitchTextStoryboard2"] as Storyboard;

                    if (sb2 != null)
                    {
                        sb2.Begin();
                    }

                    isTb1Show = false;

                    return;
                }

                tb2.Text = NoticeList.ElementAtOrDefault(SelectedIndex);

                Storyboard sb1 = Resources["SwitchTextStoryboard1"] as Storyboard;

                if (sb1 != null)
                {
                    sb1.Begin();
                }

                isTb1Show = true;
            }
        } 
        #endregion

        /// <summary>
        /// Decides which text block the next switch writes; it flips after every switch.
        /// </summary>
        private bool isTb1Show;

        #region 事件

        private void NoticeInfoControlLoaded(object sender, RoutedEventArgs e)
        {
            // Source = this binds to the control's own Foreground and FontSize, so setting them on
            // the control restyles both blocks together.
            tb1.SetBinding(TextBlock.ForegroundProperty, new Binding { Source = this, Path = new PropertyPath("Foreground") });
            tb1.SetBinding(TextBlock.FontSizeProperty, new Binding { Source = this, Path = new PropertyPath("FontSize") });

            tb2.SetBinding(TextBlock.ForegroundProperty, new Binding { Source = this, Path = new PropertyPath("Foreground") });
            tb2.SetBinding(TextBlock.FontSizeProperty, new Binding { Source = this, Path = new PropertyPath("FontSize") });
        }

        #endregion
    }
}
