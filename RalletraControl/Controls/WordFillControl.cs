/*
 * Turns Sentence into a row of text pieces and text boxes, one box per word, prefilled from the
 * space-separated words of MyAnswer. Enter in a box moves focus to the next one. In the last box
 * it grades every box against the words of Answer, disables the row, keeps the joined answers in
 * submitted and raises FillResultCompleted. Any later change to Sentence or MyAnswer rebuilds the
 * row, unless MyAnswer is set to exactly the submitted text.
 */
using RenraVex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 填空题控件: Sentence 的每个单词是一个空(标点照原样显示), MyAnswer 的单词填入各空;
    /// 在最后一个空按回车提交, 与 Answer 的单词逐个比较(不分大小写)
    /// </summary>
    public class WordFillControl : ContentControl
    {
        /// <summary>
        /// A word is a run of letters, digits or underscores, and parts joined by apostrophes stay
        /// one word, so "don't" is a single blank.
        /// </summary>
        private static readonly Regex WordPattern = new Regex(@"(\w+(?:'\w+)*)");

        private readonly WrapPanel panel = new WrapPanel();
        private readonly List<TextBox> blanks = new List<TextBox>();

        /// <summary>
        /// 提交的答案: 题目随后把它写回 MyAnswer, 这一次不重建填空
        /// </summary>
        private string submitted;

        public WordFillControl()
        {
            Content = panel;
        }

        /// <summary>
        /// 填空的句子
        /// </summary>
        public string Sentence
        {
            get { return (string)GetValue(SentenceProperty); }
            set { SetValue(SentenceProperty, value); }
        }

        public static readonly DependencyProperty SentenceProperty =
            DependencyProperty.Register("Sentence", typeof(string), typeof(WordFillControl), new PropertyMetadata(null, OnBlanksChanged));

        /// <summary>
        /// 正确答案
        /// </summary>
        public string Answer
        {
            get { return (string)GetValue(AnswerProperty); }
            set { SetValue(AnswerProperty, value); }
        }

        public static readonly DependencyProperty AnswerProperty =
            DependencyProperty.Register("Answer", typeof(string), typeof(WordFillControl), new PropertyMetadata(null));

        /// <summary>
        /// 我的答案, 单词以空格分隔
        /// </summary>
        public string MyAnswer
        {
            get { return (string)GetValue(MyAnswerProperty); }
            set { SetValue(MyAnswerProperty, value); }
        }

        public static readonly DependencyProperty MyAnswerProperty =
            DependencyProperty.Register("MyAnswer", typeof(string), typeof(WordFillControl), new PropertyMetadata(null, OnBlanksChanged));

        /// <summary>
        /// 提交: 每个空为(序号, 作答, 是否正确)
        /// </summary>
        public event EventHandler<FillResultEventArgs> FillResultCompleted;

        private static void OnBlanksChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (WordFillControl)d;
            // Skipping here keeps the submitted row disabled, with its typed text, when the owner
            // writes the answer back.
            if (e.Property == MyAnswerProperty && control.submitted != null && (string)e.NewValue == control.submitted)
            {
                return;
            }
            control.submitted = null;
            control.panel.IsEnabled = true;
            control.panel.Children.Clear();
            control.blanks.Clear();
            // Split on single spaces: "a b" fills two blanks, and any blanks beyond the typed
            // words start empty.
            var typed = (control.MyAnswer ?? "").Split(' ');
            // Split 保留捕获的单词, 奇数位是单词, 偶数位是单词间的空格和标点
            var parts = WordPattern.Split(control.Sentence ?? "");
            for (int i = 0; i < parts.Length; i++)
            {
                if (i % 2 == 0)
                {
                    control.panel.Children.Add(new TextBlock { Text = parts[i] });
                    continue;
                }
                // control.blanks.Count is the number of blanks made so far, so the nth word box
                // takes the nth typed word.
                var blank = new TextBox { MinWidth = 40, Text = control.blanks.Count < typed.Length ? typed[control.blanks.Count] : "" };
                blank.KeyDown += control.BlankKeyDown;
                control.blanks.Add(blank);
                control.panel.Children.Add(blank);
            }
        }

        private void BlankKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }
            var index = blanks.IndexOf((TextBox)sender);
            if (index < blanks.Count - 1)
            {
                blanks[index + 1].Focus();
                return;
            }
            var answer = WordPattern.Matches(Answer ?? "").Cast<Match>().Select(p => p.Value).ToList();
            // Each blank is numbered from 1. It is correct when its trimmed text equals the answer
            // word at the same position, ignoring case. With Answer "Don't go", a blank holding "
            // don't " is correct, and any blank past the answer's two words is wrong.
            var result = blanks.Select((p, i) => new Tuple<int, string, bool>(i + 1, p.Text.Trim(),
                i < answer.Count && string.Equals(p.Text.Trim(), answer[i], StringComparison.OrdinalIgnoreCase))).ToList();
            // Empty blanks leave adjacent spaces in this join, so splitting the text again keeps
            // every word in its position.
            submitted = string.Join(" ", result.Select(p => p.Item2));
            panel.IsEnabled = false;
            FillResultCompleted?.Invoke(this, new FillResultEventArgs { ResultList = result });
        }
    }
}
