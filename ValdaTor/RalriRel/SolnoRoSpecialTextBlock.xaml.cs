/*
 * Shows Text in tbText as a sequence of Runs, with parts colored or bolded by a list of
 * TextOperateInfo items. TextOperate changes made before the first Loaded are ignored; Loaded
 * binds font size and foreground to the control, then builds the runs, and later TextOperate
 * changes rebuild them. Items are read in order, each taking Text from where the previous one
 * ended up to its own StartPosition + OperateLength, so they must be sorted and must not overlap.
 */
using QuaroDor;
using RenraVex;
using RalletraControl.Common;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace RalriRel
{
    /// <summary>
    /// SolnoRoSpecialTextBlock.xaml 的交互逻辑
    /// </summary>
    public partial class SolnoRoSpecialTextBlock : UserControl
    {
        /// <summary>
        /// 是否第一次
        /// </summary>
        private bool isFirst = true;
        /// <summary>
        /// No change callback: a new Text shows only after a rebuild, on Loaded or on a TextOperate
        /// change.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(SolnoRoSpecialTextBlock), new PropertyMetadata(null));
        /// <summary>
        /// The callback fires only when a new collection is assigned. Adding items to the same
        /// collection does not change the property value and does not rebuild.
        /// </summary>
        public static readonly DependencyProperty TextOperateProperty =
            DependencyProperty.Register("TextOperate", typeof(IEnumerable<TextOperateInfo>), typeof(SolnoRoSpecialTextBlock), new PropertyMetadata(null, OnTextOperateChanged));

        public SolnoRoSpecialTextBlock()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(SpecialTextBlockLoaded);
        }

        /// <summary>
        /// 文本操作
        /// </summary>
        public IEnumerable<TextOperateInfo> TextOperate
        {
            get
            {
                return (IEnumerable<TextOperateInfo>)GetValue(TextOperateProperty);
            }
            set
            {
                SetValue(TextOperateProperty, value);
            }
        }
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        static void OnTextOperateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is IEnumerable<TextOperateInfo> newList)
            {
                var _this = d as SolnoRoSpecialTextBlock;
                // Before Loaded, the change is left to Loaded, which builds the runs once the font
                // size and foreground bindings exist.
                if (!_this.isFirst)
                {
                    _this.SetOperateList();
                }
            }
        }

        private void SpecialTextBlockLoaded(object sender, RoutedEventArgs e)
        {
            isFirst = false;
            // Runs without an item color copy Foreground as it is at build time, not through a
            // binding. A later Foreground change therefore reaches those runs only on the next
            // rebuild.
            tbText.SetBinding(TextBlock.FontSizeProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("FontSize")
            });
            tbText.SetBinding(TextBlock.ForegroundProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("Foreground")
            });
            // A null TextOperate gives null > 0, which is false, so the plain-text branch runs.
            if (TextOperate?.Count() > 0)
            {
                SetOperateList();
            }
            else
            {
                // A second Loaded (e.g. a tab switch) starts again from an empty block.
                tbText.Inlines.Clear();
                SetTextBlockText(Text);
            }
        }

        /// <summary>
        /// 设置操作文本
        /// </summary>
        private void SetOperateList()
        {
            tbText.Inlines.Clear();
            // With no operations, the whole Text is shown as one run, as on Loaded. Without Text,
            // each item's own text becomes a run in its color. From the second item on, text that
            // passes ValidateEnglishLetter gets a leading space.
            if (TextOperate.Count() == 0)
            {
                SetTextBlockText(Text);
            }
            else if (string.IsNullOrEmpty(Text))
            {
                TextOperate.ForEach((p, i) =>
                {
                    SetTextBlockText((i != 0 && CommonHelper.ValidateEnglishLetter(p.Text)) ? " " + p.Text : p.Text, p.TextColor);
                });
            }
            else
            {
                // Worked example: Text "Hello world" with one item at StartPosition 6 and
                // OperateLength 5. Here textlength = 6 + 5 - 0 = 11, SetBlockText adds "Hello "
                // plain and "world" colored, and start moves to 11.
                int start = 0;
                TextOperate.ForEach(p =>
                {
                    int textlength = p.StartPosition + p.OperateLength - start;
                    SetBlockText(Text.Substring(start, textlength), p.StartPosition - start, p.OperateLength, p.IsBold, p.TextColor);
                    start = p.StartPosition + p.OperateLength;
                });
            }
        }

        private void SetBlockText(string text, int pos, int length, bool isBold, string color)
        {
            // Fallback color for an item with none. Plain runs from SetTextBlockText fall back to
            // Foreground instead.
            string defaultColor = "#FF0099FF";
            Run run = new Run()
            {
                Foreground = new SolidColorBrush(string.IsNullOrEmpty(color) ? defaultColor.StringToHexStringToColor() : color.StringToHexStringToColor())
            };
            // A pos above 0 means there is a gap before the item, added as a plain run. At pos 0
            // the item starts right where the previous one ended.
            if (pos > 0)
            {
                SetTextBlockText(text.Substring(0, pos));
                run.Text = text.Substring(pos, length);
            }
            else
            {
                run.Text = text.Substring(0, length);
            }
            if (isBold)
            {
                run.FontWeight = FontWeights.Bold;
            }
            tbText.Inlines.Add(run);
        }

        /// <summary>
        /// 初始化内容
        /// </summary>
        /// <param name="text"></param>
        /// <param name="color"></param>
        private void SetTextBlockText(string text, string color = "")
        {
            // An empty color takes the control's Foreground as it is now; otherwise the string is
            // converted to a brush.
            InlineCollection inlines = tbText.Inlines;
            Run run = new Run
            {
                Text = text,
                Foreground = string.IsNullOrEmpty(color) ? Foreground : new SolidColorBrush(color.StringToHexStringToColor())
            };
            inlines.Add(run);
        }
    }
}
