/*
 * A sentence-building question control with two rows of buttons: empty slots above, and the
 * sentence's words in shuffled order below. Setting Sentence rebuilds both rows with one slot and
 * one word button per word. Clicking a word fills the first empty slot and hides the word, and the
 * slot's Tag links back to that word button so clicking the slot can restore it. Once every slot
 * is filled, the slot texts are compared in order with the sentence's words and the result is
 * raised as an event.
 */
using RenraVex;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 连词成句题控件: Sentence 的单词打乱放在空位下方, 点击单词放入下一个空位, 点击空位中的单词放回;
    /// 空位放满即判定, 此后不再接受点击, 直到 Sentence 重新设置
    /// </summary>
    public class ContinueWordSentenceControl : ContentControl
    {
        /// <summary>
        /// Shared by all instances, and used only to give each word a random sort key.
        /// </summary>
        private static readonly Random random = new Random();

        private readonly WrapPanel slots = new WrapPanel();
        private readonly WrapPanel words = new WrapPanel();

        public ContinueWordSentenceControl()
        {
            // The slot row sits above the word row.
            Content = new StackPanel { Children = { slots, words } };
        }

        /// <summary>
        /// 正确的句子, 单词以空格分隔
        /// </summary>
        public string Sentence
        {
            get { return (string)GetValue(SentenceProperty); }
            set { SetValue(SentenceProperty, value); }
        }

        /// <summary>
        /// The default is null, which builds no buttons.
        /// </summary>
        public static readonly DependencyProperty SentenceProperty =
            DependencyProperty.Register("Sentence", typeof(string), typeof(ContinueWordSentenceControl), new PropertyMetadata(null, OnSentenceChanged));

        /// <summary>
        /// 空位放满: 是否正确及放入的单词
        /// </summary>
        public event EventHandler<ContinueWordSentenceResultEventArgs> ContinueWordSentenceCompleted;

        private static void OnSentenceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ContinueWordSentenceControl)d;
            control.slots.Children.Clear();
            control.words.Children.Clear();
            // Turns clicks back on after a finished answer disabled the control.
            control.IsEnabled = true;
            // Sorting on random keys shuffles the words. The slots are not tied to particular
            // words, and repeated words each get their own button.
            foreach (var word in control.SentenceWords().OrderBy(p => random.Next()))
            {
                var slot = new Button { MinWidth = 40 };
                slot.Click += control.SlotClick;
                control.slots.Children.Add(slot);
                var button = new Button { Content = word };
                button.Click += control.WordClick;
                control.words.Children.Add(button);
            }
        }

        private string[] SentenceWords()
        {
            // RemoveEmptyEntries ignores runs of spaces, and a null Sentence gives no words.
            return (Sentence ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private void WordClick(object sender, RoutedEventArgs e)
        {
            // 空位的 Tag 记着放入的单词按钮
            var slot = slots.Children.OfType<Button>().First(p => p.Tag == null);
            var word = (Button)sender;
            slot.Content = word.Content;
            slot.Tag = word;
            // Hidden keeps the button's layout space, so the remaining words do not shift.
            word.Visibility = Visibility.Hidden;

            // The answer is complete when every slot holds a word button in its Tag.
            if (slots.Children.OfType<Button>().All(p => p.Tag != null))
            {
                var answer = slots.Children.OfType<Button>().Select(p => (string)p.Content).ToList();
                // Disabling the control stops further word and slot clicks until Sentence is set
                // again.
                IsEnabled = false;
                ContinueWordSentenceCompleted?.Invoke(this, new ContinueWordSentenceResultEventArgs
                {
                    IsCorrect = answer.SequenceEqual(SentenceWords()),
                    AnswerWordList = answer
                });
            }
        }

        private void SlotClick(object sender, RoutedEventArgs e)
        {
            var slot = (Button)sender;
            // Clicking an empty slot does nothing.
            if (slot.Tag is Button word)
            {
                // The word reappears and the slot empties, so the next WordClick fills the first
                // empty slot, which may be this one.
                word.Visibility = Visibility.Visible;
                slot.Content = null;
                slot.Tag = null;
            }
        }
    }
}
