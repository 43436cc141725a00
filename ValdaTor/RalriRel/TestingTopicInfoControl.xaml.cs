/*
 * Runs a test as a selectable list (fvList) of TestingTopicInfo topics, with one shared media
 * element, an elapsed-time counter and quit and close dialogs. Setting TopicList opens the first
 * unanswered topic, or finishes at once when none is left. Each selection change can autoplay the
 * topic's clip, and MediaPositionChanged pauses that clip at its end time. Each answer control
 * raises a result event whose handler sets the same topic flags, scores only a first attempt, and
 * enables the next button after a pass, a finished topic or two resets. NextTopicClick advances
 * the selection and, past the last topic, stops timing and raises TestingTopicCompleted.
 */
using Caliburn.Micro;
using QuaroDor;
using QuaroDor.ReviewInfo;
using ValdaTor;
using RenraVex;
using RalletraControl.Common;
using RalletraControl.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Unosquare.FFME;
using Unosquare.FFME.Common;
using Windows.UI.Xaml.Media;
using static Windows.UI.Xaml.Media.VisualTreeHelperExtensions;

namespace RalriRel
{
    public partial class TestingTopicInfoControl : UserControl
    {
        #region 属性、依赖属性

        /// <summary>
        /// 错题回顾状态
        /// </summary>
        public bool IsErrorTopic
        {
            get { return (bool)GetValue(IsErrorTopicProperty); }
            set { SetValue(IsErrorTopicProperty, value); }
        }

        /// <summary>
        /// When true, a list with no unanswered topics shows the switch buttons instead of
        /// finishing, and RecordFinished scores without the loading overlay.
        /// </summary>
        public static readonly DependencyProperty IsErrorTopicProperty =
            DependencyProperty.Register("IsErrorTopic", typeof(bool), typeof(TestingTopicInfoControl), new PropertyMetadata(false));

        /// <summary>
        /// 设置测试做题计时
        /// </summary>
        public int TopicUseTime
        {
            get { return (int)GetValue(TopicUseTimeProperty); }
            set { SetValue(TopicUseTimeProperty, value); }
        }

        /// <summary>
        /// Counted in seconds by the timer callback in KeepTime. WPF calls the change callback only
        /// when the value differs, so assigning the current count again does not restart a closed
        /// timer.
        /// </summary>
        public static readonly DependencyProperty TopicUseTimeProperty =
            DependencyProperty.Register("TopicUseTime", typeof(int), typeof(TestingTopicInfoControl), new PropertyMetadata(0, OnTopicUseTimeChanged));

        /// <summary>
        /// The timer's own ++TopicUseTime also lands here on each tick, but the timer already
        /// exists then, so KeepTime(false) does nothing. Negative values leave timing untouched.
        /// </summary>
        private static void OnTopicUseTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is int num)
            {
                if (num > -1)
                {
                    (d as TestingTopicInfoControl).KeepTime(false);
                }
            }
        }

        /// <summary>
        /// 标注需要做题计时
        /// </summary>
        public bool IsUseKeepTime
        {
            get { return (bool)GetValue(IsUseKeepTimeProperty); }
            set { SetValue(IsUseKeepTimeProperty, value); }
        }

        /// <summary>
        /// Read only when TopicList is set. It decides whether tbTime is shown for a list that
        /// still has unanswered topics.
        /// </summary>
        public static readonly DependencyProperty IsUseKeepTimeProperty =
            DependencyProperty.Register("IsUseKeepTime", typeof(bool), typeof(TestingTopicInfoControl), new PropertyMetadata(false));

        /// <summary>
        /// 退出确认框的显示
        /// </summary>
        public Visibility QuitPromptVisibility
        {
            get { return (Visibility)GetValue(QuitPromptVisibilityProperty); }
            set { SetValue(QuitPromptVisibilityProperty, value); }
        }

        /// <summary>
        /// Loaded binds scQuitDia's Visibility to this property, with the control itself as the
        /// source, so setting it shows or hides the quit dialog.
        /// </summary>
        public static readonly DependencyProperty QuitPromptVisibilityProperty =
            DependencyProperty.Register("QuitPromptVisibility", typeof(Visibility), typeof(TestingTopicInfoControl), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// 默认显示test的下标
        /// </summary>
        public int ViewTopicIndex
        {
            get { return (int)GetValue(ViewTopicIndexProperty); }
            set { SetValue(ViewTopicIndexProperty, value); }
        }

        /// <summary>
        /// Starts at -1 so that no selection is forced. The change callback pushes values of 0 or
        /// more into fvList.SelectedIndex. NextTopicClick writes the current index back here, which
        /// moves nothing because the selection already equals it.
        /// </summary>
        public static readonly DependencyProperty ViewTopicIndexProperty =
            DependencyProperty.Register("ViewTopicIndex", typeof(int), typeof(TestingTopicInfoControl), new PropertyMetadata(-1, OnViewTopicIndexChanged));

        private static void OnViewTopicIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is int num)
            {
                if (num > -1)
                {
                    (d as TestingTopicInfoControl).fvList.SelectedIndex = num;
                }
            }
        }

        /// <summary>
        /// List
        /// </summary>
        public BindableCollection<TestingTopicInfo> TopicList
        {
            get { return (BindableCollection<TestingTopicInfo>)GetValue(TopicListProperty); }
            set { SetValue(TopicListProperty, value); }
        }

        /// <summary>
        /// A test run starts when a new collection instance is assigned. Changing the items of the
        /// same instance does not run OnTopicListChanged again.
        /// </summary>
        public static readonly DependencyProperty TopicListProperty =
            DependencyProperty.Register("TopicList", typeof(BindableCollection<TestingTopicInfo>), typeof(TestingTopicInfoControl), new PropertyMetadata(null, OnTopicListChanged));

        private static void OnTopicListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is BindableCollection<TestingTopicInfo> list)
            {
                var control = (d as TestingTopicInfoControl);

                control.gdTime.Visibility = Visibility.Visible;
                control.fvList.ItemsSource = list;

                // FindIndex gives -1 when every topic has IsAnswerTopic set. For example, a test
                // of 5 topics with indexes 0 to 2 answered opens at index 3.
                var index = list?.FindIndex(p => !p.IsAnswerTopic) ?? -1;

                if (index > -1)
                {
                    control.fvList.SelectedIndex = index;
                    control.tbTime.Visibility = control.IsUseKeepTime ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    // Nothing is left to answer. In error review the switch buttons let the
                    // learner page through the topics. Otherwise the last topic is selected and
                    // NextTopicClick finishes the test, because index Count - 1 passes its
                    // last-topic check. An empty list finishes the same way: SelectedIndex -1
                    // meets Items.Count - 1, which is also -1.
                    if (control.IsErrorTopic)
                    {
                        control.fvList.SwitchButtonVisibility = Visibility.Visible;
                        control.UpdateLayout();

                    }
                    else
                    {
                        control.fvList.SelectedIndex = list.Count - 1;
                        // Passing the control rather than an SCButton skips the IsPlayAudio reset
                        // in NextTopicClick.
                        control.NextTopicClick(control, null);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Media handlers and the timer resume are wired in Loaded, which can run more than once;
        /// Unloaded undoes them.
        /// </summary>
        public TestingTopicInfoControl()
        {
            InitializeComponent();
            Loaded += TestingTopicInfoControlLoaded;
            Unloaded += TestingTopicInfoControlUnloaded;
        }

        /// <summary>
        /// 做题结果
        /// </summary>
        public event EventHandler TestingTopicCompleted;

        /// <summary>
        /// 退出保留时间按钮事件
        /// </summary>
        public event EventHandler QuitClicked;

        /// <summary>
        /// 关闭事件
        /// </summary>
        public event EventHandler CloseClicked;

        /// <summary>
        /// Taken from DataContext on each Loaded; null when the context is not a ViewModelBase.
        /// </summary>
        ViewModelBase vm;
        /// <summary>
        /// Created by KeepTime(false), then stopped and dropped by KeepTime(true). Loaded and
        /// Unloaded only start and stop an existing timer.
        /// </summary>
        DispatcherTimer timer;

        #region common
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.CloseClicked?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Stopping first freezes TopicUseTime, so the count no longer moves once QuitClicked is
        /// raised.
        /// </summary>
        private void QuitSaveClick(object sender, RoutedEventArgs e)
        {
            this.KeepTime(true);
            this.QuitClicked?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Guards NextTopicClick against reentry while it awaits media.Close. A second click in
        /// that window is dropped, not queued.
        /// </summary>
        bool isNext;

        private async void NextTopicClick(object sender, RoutedEventArgs e)
        {
            if (!isNext)
            {
                isNext = true;
                // Any playing clip is closed before the selection moves, so the next topic's
                // autoplay in TopicInfoSelectionChanged starts from a closed player.
                await media.Close();

                if ((sender as SCButton)?.DataContext is TestingTopicInfo info)
                {
                    info.IsPlayAudio = false;
                }

                this.ViewTopicIndex = this.fvList.SelectedIndex;

                // At or past the last index the test ends: the timer is dropped, the clock is
                // hidden and TestingTopicCompleted is raised. Otherwise the selection advances by
                // one, which runs TopicInfoSelectionChanged. With 10 topics, index 9 ends the test
                // and index 4 moves to 5.
                if (this.fvList.SelectedIndex >= this.fvList.Items.Count - 1)
                {
                    this.KeepTime(true);
                    this.gdTime.Visibility = Visibility.Collapsed;
                    this.TestingTopicCompleted?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    this.fvList.SelectedIndex++;
                }

                isNext = false;
            }
        }

        /// <summary>
        /// Lets the learner try a topic again. RePraciteCount counts these resets. A count of 1 or
        /// more stops the result handlers from overwriting TopicScore and the stored answer. A
        /// count above 1 enables the next button even after a wrong answer.
        /// </summary>
        private async void ResetTopicClick(object sender, RoutedEventArgs e)
        {
            if ((sender as SCButton).DataContext is TestingTopicInfo info)
            {
                info.RePraciteCount++;
                info.IsAnswerTopic = false;
                info.IsCorrect = false;
                info.IsShowCorrectAnswer = false;

                // The cases only choose which bound value is rewritten to reset the view. Types
                // not listed, such as 3 or 4, get no rewrite.
                switch (info.TopicType)
                {
                    case 1:
                    case 6:
                    case 7:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 21:
                    case 22:
                        // Writes true and then false, so the flag ends at false. Only what the
                        // setter does on each write has any effect.
                        info.IsResetTopic = true;
                        info.IsResetTopic = false;
                        break;
                    case 2:
                    case 8:
                    case 9:
                    case 20:
                        info.IsShowAudioIcon = true;
                        // The answer is restored unchanged. The empty string in between gives the
                        // setter a different value before the original returns.
                        var myAnswer = info.MyTopicAnswer;
                        info.MyTopicAnswer = "";
                        info.MyTopicAnswer = myAnswer;
                        break;
                    case 5:
                        // The same round trip, here through null, leaving TopicAnswer as it was.
                        var answer = info.TopicAnswer;
                        info.TopicAnswer = null;
                        info.TopicAnswer = answer;
                        break;
                    default:
                        break;
                }

                // Uses the same autoplay test as TopicInfoSelectionChanged. Because IsAnswerTopic
                // was cleared above, an unfinished topic with an audio icon and a URL replays its
                // clip; types 2, 8, 9 and 20 turn the icon on.
                if (!info.IsFinishTopic && !info.IsAnswerTopic && info.IsShowAudioIcon && !string.IsNullOrEmpty(info.TopicAudioUrl))
                {
                    await SetAudioPlay(info);
                }

                // Finds the enclosing gdTopic grid and its scvRoot scroller by name and scrolls to
                // the top. If either is not found, the reset still stands.
                var topicGrid = (sender as SCButton).GetParentByType<Grid>("gdTopic");
                if (topicGrid != null)
                {
                    var scv = topicGrid.GetFirstLogicalChildByType<SCScrollViewer>(true, "scvRoot");

                    if (scv != null)
                    {
                        scv.ScrollToTop();
                    }
                }
            }
        }

        private void CloseAnalyMaskClick(object sender, RoutedEventArgs e)
        {
            this.scAnalyze.Visibility = Visibility.Collapsed;
        }

        private void LookAnalyzeClick(object sender, RoutedEventArgs e)
        {
            _ = (sender as SCButton).DataContext as TestingTopicInfo;
        }

        private void TopicBackClick(object sender, RoutedEventArgs e)
        {
            this.vm?.BackPage();
        }

        private void FillDescCloseClick(object sender, EventArgs e)
        {
            this.scDia.Visibility = Visibility.Collapsed;
        }

        private void FillDescClick(object sender, EventArgs e)
        {
            this.scDia.Visibility = Visibility.Visible;
        }

        private void FillPromptClick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Closing first stops any recording or clip before the topic clip is reopened; CloseAudio
        /// also marks the selected topic as stopped.
        /// </summary>
        private async void PlayVoiceClick(object sender, RoutedEventArgs e)
        {
            var info = (sender as SCButton).DataContext as TestingTopicInfo;

            if (info != null)
            {
                await CloseAudio();
                await SetAudioPlay(info);
            }
        }

        /// <summary>
        /// True while a learner recording plays through the shared media element.
        /// </summary>
        bool isRecord;

        private async void PlayRecordVoice(object sender, SolnoroBaseEventArgs e)
        {
            var info = (sender as RecordReviewControl).DataContext as TestingTopicInfo;

            if (info != null)
            {
                // The same file that RecordFinished sends for scoring: RecordPath with .wav
                // appended.
                var path = $"{info.RecordPath}.wav";

                if (System.IO.File.Exists(path))
                {
                    try
                    {
                        // isRecord stops MediaPositionChanged from pausing the learner's recording
                        // at the question clip's end time. MediaMediaEnded, a failure here, or the
                        // next question clip (SetAudioPlay) clears it again.
                        isRecord = true;
                        info.IsCloseAudio = false;
                        await this.media.Open(new Uri(path, UriKind.RelativeOrAbsolute));
                        await this.media.Play();
                        await Task.Delay(200);
                    }
                    catch (Exception)
                    {
                        isRecord = false;
                        this.vm?.NotifyInfo("播放失败");
                    }
                }
                else
                {
                    this.vm.NotifyInfo("暂无音频数据");
                }
            }
        }

        /// <summary>
        /// Scores a finished recording. Outside error review, a loading overlay covers the wait for
        /// ReviewManager. A topic already marked finished is not sent and keeps a score of 0.
        /// </summary>
        private async void RecordFinished(object sender, EventArgs e)
        {
            if (!IsErrorTopic)
            {
                await vm?.LoadingOperate(true, "计算分值中...", true);
            }
            double score = 0;

            if ((sender as RecordReviewControl).DataContext is TestingTopicInfo info)
            {
                if (!info.IsFinishTopic)
                {
                    var reviewResult = await ReviewManager.ReviewDataResult(ReviewType.Sentence, AppConfigDataInfo.ReviewEngine, AppConfigDataInfo.UserId.ToString(), info.TopicAnswer, $"{info.RecordPath}.wav");
                    score = reviewResult?.ResultInfo?.TotalScore ?? 0;
                }

                if (!IsErrorTopic)
                {
                    await vm?.LoadingOperate(false, "", true);
                }

                info.IsAnswerTopic = true;
                // Only a score strictly above 60 passes: 60 is wrong and 60.5 is right. A null
                // result or a missing ResultInfo gives 0, which counts as wrong.
                info.IsCorrect = score > 60.0;
                info.IsShowCorrectAnswer = !info.IsCorrect;
                // Next is enabled for a finished topic, a pass, or after the second reset. A wrong
                // attempt with a count of 1 keeps it disabled.
                info.IsEnableNextTopic = info.IsFinishTopic || info.IsCorrect || info.RePraciteCount > 1;

                // Only a first attempt on an unfinished topic (no resets) sets the score, to 100
                // or 0.
                if (!info.IsFinishTopic && info.RePraciteCount < 1)
                {
                    info.TopicScore = info.IsCorrect ? 100 : 0;
                }

                this.SetToBottom(sender as FrameworkElement);
            }
        }

        #endregion

        private async void PictureResult(object sender, EventArgs e)
        {
            await CloseAudio();

            var info = (sender as ListenPictureSortControl).DataContext as TestingTopicInfo;

            if (info != null)
            {
                info.IsAnswerTopic = true;
                // Correct only when every picture is correct. An empty PictureList counts as
                // correct, since 0 equals 0.
                info.IsCorrect = info.PictureList.Count(p => p.IsCorrect) == info.PictureList.Count;
                info.IsShowCorrectAnswer = false;
                info.IsShowSortAnswer = !info.IsCorrect;
                info.IsShowMyAnswer = false;
                info.IsEnableNextTopic = info.IsFinishTopic || info.IsCorrect || info.RePraciteCount > 1;
                // The model answer is split on |, and empty pieces are dropped: a||b| gives two
                // entries, a and b.
                info.SortAnswer = info.TopicAnswer.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries)?.ToBindableCollection();

                if (!info.IsFinishTopic && info.RePraciteCount < 1)
                {
                    // Partial credit by the share of correct pictures. With 3 pictures and 2
                    // correct, 100.0 / 3 * 2 is 66.67 before ChinaRound and the int cast.
                    info.TopicScore = (int)(100.0 / info.PictureList.Count * info.PictureList.Count(p => p.IsCorrect)).ChinaRound();
                    // The learner's answer is stored as the chosen SelectedNo values joined by
                    // spaces, such as 2 1 3.
                    info.MyTopicAnswer = info.IsFinishTopic ? info.MyTopicAnswer : string.Join(" ", info.PictureList.Select(p => p.SelectedNo));
                }

                this.SetToBottom(sender as FrameworkElement);
            }
        }

        private async void MatchResult(object sender, MatchSentenceResultEventArgs e)
        {
            var result = e.ResultList;

            // A null or empty result list is ignored entirely: audio keeps playing and the topic
            // stays unanswered.
            if (result?.Count > 0)
            {
                await CloseAudio();

                var info = (sender as MatchSentenceControl).DataContext as TestingTopicInfo;

                if (info != null)
                {
                    info.IsAnswerTopic = true;
                    // In each tuple, Item3 marks a correct pair and Item2 holds the learner's
                    // value. The topic is correct only when every Item3 is true.
                    info.IsCorrect = result.Count(p => p.Item3) == result.Count;
                    info.IsShowCorrectAnswer = false;
                    // Types 11 and 15 show the sorted model answer, and type 7 shows the numbered
                    // match answer, each only after a wrong attempt.
                    info.IsShowSortAnswer = new int[] { 11, 15 }.Contains(info.TopicType) && !info.IsCorrect;
                    info.IsShowMatchAnswer = info.TopicType == 7 && !info.IsCorrect;
                    info.IsShowMyAnswer = false;
                    info.IsEnableNextTopic = info.IsFinishTopic || info.IsCorrect || info.RePraciteCount > 1;
                    if (info.TopicType == 7)
                    {
                        // Pieces are numbered from 1: x|y becomes (1, x) and (2, y).
                        info.MatchAnswer = info.TopicAnswer.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries)?.Select((p, i) => new Tuple<int, string>(i + 1, p)).ToBindableCollection();
                    }
                    else if (new int[] { 11, 15 }.Contains(info.TopicType))
                    {
                        info.SortAnswer = info.TopicAnswer.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries)?.ToBindableCollection();
                    }

                    if (!info.IsFinishTopic && info.RePraciteCount < 1)
                    {
                        // With 4 pairs and 3 correct, 100.0 / 4 * 3 gives 75 before rounding.
                        info.TopicScore = (int)(100.0 / result.Count * result.Count(p => p.Item3)).ChinaRound();
                        info.MyTopicAnswer = info.IsFinishTopic ? info.MyTopicAnswer : string.Join(" ", result.Select(p => p.Item2));
                    }

                    this.SetToBottom(sender as FrameworkElement);
                }
            }
        }

        /// <summary>
        /// Unlike the other result handlers, this one leaves audio playing and always shows the
        /// correct answer, right or wrong.
        /// </summary>
        private void ContinueWordSentenceResult(object sender, ContinueWordSentenceResultEventArgs e)
        {
            var info = (sender as ContinueWordSentenceControl).DataContext as TestingTopicInfo;
            if (info != null)
            {
                info.IsAnswerTopic = true;
                info.IsCorrect = e.IsCorrect;
                info.IsShowCorrectAnswer = true;
                info.IsShowMyAnswer = false;
                info.IsEnableNextTopic = info.IsFinishTopic || info.IsCorrect || info.RePraciteCount > 1;

                if (!info.IsFinishTopic && info.RePraciteCount < 1)
                {
                    info.TopicScore = e.IsCorrect ? 100 : 0;
                    // AnswerWordList is joined with spaces as the stored answer.
                    info.MyTopicAnswer = info.IsFinishTopic ? info.MyTopicAnswer : string.Join(" ", e.AnswerWordList);
                }

                this.SetToBottom(sender as FrameworkElement);
            }
        }

        private async void AttachmentResult(object sender, AttachmentProblemResultEventArgs e)
        {
            var result = e.ResultList;

            if (result?.Count > 0)
            {
                await CloseAudio();

                var info = (sender as AttachmentProblemControl).DataContext as TestingTopicInfo;

                if (info != null)
                {
                    info.IsAnswerTopic = true;
                    info.IsCorrect = result.Count(p => p.Item3) == result.Count;
                    info.IsShowCorrectAnswer = false;
                    info.IsShowMyAnswer = false;
                    info.IsEnableNextTopic = info.IsFinishTopic || info.IsCorrect || info.RePraciteCount > 1;

                    if (!info.IsFinishTopic && info.RePraciteCount < 1)
                    {
                        info.TopicScore = (int)(100.0 / result.Count * result.Count(p => p.Item3)).ChinaRound();
                        // Stores the learner's values as a list in AttachmentAnswer, not as a
                        // joined string in MyTopicAnswer.
                        info.AttachmentAnswer = result.Select(p => p.Item2).ToList();
                    }
                }

                this.SetToBottom(sender as FrameworkElement);
            }
        }
        private async void FillResultCompleted(object sender, FillResultEventArgs e)
        {
            var result = e.ResultList;

            if (result?.Count > 0)
            {
                await CloseAudio();

                var info = (sender as WordFillControl).DataContext as TestingTopicInfo;

                if (info != null)
                {
                    info.IsAnswerTopic = true;
                    info.IsCorrect = result.Count(p => p.Item3) == result.Count;
                    // The correct answer is shown only after a wrong fill.
                    info.IsShowCorrectAnswer = !info.IsCorrect;
                    info.IsShowMyAnswer = false;
                    info.IsEnableNextTopic = info.IsFinishTopic || info.IsCorrect || info.RePraciteCount > 1;

                    if (!info.IsFinishTopic && info.RePraciteCount < 1)
                    {
                        // Each blank counts equally: 5 blanks with 4 right give 80.
                        info.TopicScore = (int)(100.0 / result.Count * result.Count(p => p.Item3)).ChinaRound();
                        info.MyTopicAnswer = info.IsFinishTopic ? info.MyTopicAnswer : string.Join(" ", result.Select(p => p.Item2));
                    }
                }

                this.SetToBottom(sender as FrameworkElement);
            }
        }

        private async void ChoiceResultCompleted(object sender, ChoiceResultEventArgs e)
        {
            if ((sender as ChoiceTopicControl).DataContext is TestingTopicInfo info)
            {
                // Type 22 keeps its clip playing after the choice; every other type closes it.
                if (info.TopicType != 22)
                {
                    await CloseAudio();
                }

                info.IsAnswerTopic = true;
                // Once answered, the options are locked and the choice is marked as made.
                info.IsEnableSelected = false;
                info.IsSelectedAnswer = true;
                info.IsCorrect = e.IsCorrect;
                info.IsShowCorrectAnswer = !e.IsCorrect;
                info.IsShowMyAnswer = !e.IsCorrect;
                info.IsEnableNextTopic = info.IsFinishTopic || info.IsCorrect || info.RePraciteCount > 1;

                if (!info.IsFinishTopic && info.RePraciteCount < 1)
                {
                    info.TopicScore = e.IsCorrect ? 100 : 0;
                    // The chosen letter is stored as the learner's answer.
                    info.MyTopicAnswer = info.IsFinishTopic ? info.MyTopicAnswer : e.Letter;
                }

                this.SetToBottom(sender as FrameworkElement);
            }
        }

        /// <summary>
        /// Runs whenever fvList's selection moves, including moves from NextTopicClick and from the
        /// TopicList and ViewTopicIndex callbacks. TopicList is the collection that
        /// OnTopicListChanged hands to fvList.ItemsSource, so the selected index addresses it
        /// directly.
        /// </summary>
        private async void TopicInfoSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.fvList.SelectedIndex > -1)
            {
                var info = TopicList[this.fvList.SelectedIndex];

                this.tbTitle.Text = info.TopicCategoryDesc;
                // Shown one-based: SelectedIndex 2 of 10 topics reads 3 / 10.
                this.tbIndex.Text = $"{this.fvList.SelectedIndex + 1} / {TopicList.Count}";

                (TopicList as IEnumerable<TestingTopicInfo>).ForEach(p => p.IsFillCurrent = false);
                info.IsFillCurrent = true;

                // Autoplays only for a topic that is neither finished nor answered, shows an audio
                // icon and has a clip URL.
                if (!info.IsFinishTopic && !info.IsAnswerTopic && info.IsShowAudioIcon && !string.IsNullOrEmpty(info.TopicAudioUrl))
                {
                    await SetAudioPlay(info);
                }
            }
        }

        /// <summary>
        /// Handles the natural end of either a clip or a recording. It clears isRecord and, through
        /// CloseAudio, marks the selected topic as stopped.
        /// </summary>
        private async void MediaMediaEnded(object sender, EventArgs e)
        {
            isRecord = false;
            if (this.fvList.SelectedIndex > -1)
            {
                await CloseAudio();
            }
        }

        private async void MediaPositionChanged(object sender, PositionChangedEventArgs e)
        {
            // With a TopicAudioStartTime of -1 there is no seek and no cutoff, so the file plays
            // to its end. Otherwise playback stops at TopicAudioEndTime. For example, with a start
            // of 2000 and an end of 5000, play seeks to 2 s and pauses once Position reaches 5000
            // ms.
            if (!isRecord && this.fvList.SelectedIndex > -1 && TopicList[this.fvList.SelectedIndex].TopicAudioStartTime > -1)
            {
                if (this.media.Position.TotalMilliseconds >= TopicList[this.fvList.SelectedIndex].TopicAudioEndTime)
                {
                    try
                    {
                        // A failed pause is ignored, and the topic is still marked as not playing.
                        await this.media.Pause();
                    }
                    catch (Exception)
                    {
                    }
                    TopicList[this.fvList.SelectedIndex].IsPlayAudio = false;
                }
            }
        }

        #region 方式
        private async void TestingTopicInfoControlUnloaded(object sender, RoutedEventArgs e)
        {
            // The topic timer pauses and the media handlers go while the control is out of the
            // tree; Loaded starts and adds them again.
            this.timer?.Stop();
            this.media.PositionChanged -= MediaPositionChanged;
            this.media.MediaEnded -= MediaMediaEnded;
            // Also marks the selected topic as stopped, so a later load does not show it as
            // playing.
            await CloseAudio();
        }

        private void TestingTopicInfoControlLoaded(object sender, RoutedEventArgs e)
        {
            this.scQuitDia.SetBinding(Border.VisibilityProperty, new System.Windows.Data.Binding() { Source = this, Path = new PropertyPath("QuitPromptVisibility") });

            // Rereads the view model each time, since DataContext can change between loads.
            this.vm = this.DataContext as ViewModelBase;
            this.media.PositionChanged += MediaPositionChanged;
            this.media.MediaEnded += MediaMediaEnded;
            // Only resumes an existing timer. One closed by KeepTime(true) is not recreated here.
            this.timer?.Start();
        }

        private void SetToBottom(FrameworkElement ele)
        {
            _ = ele?.GetParentByType<SCScrollViewer>("scvRoot");
        }

        /// <summary>
        /// 计时
        /// </summary>
        /// <param name="isClose"></param>
        private void KeepTime(bool isClose)
        {
            // When isClose is true, the timer is stopped and discarded while TopicUseTime keeps
            // its count. When false, a timer is created only if none exists, so repeated calls
            // never stack timers.
            if (isClose)
            {
                this.timer?.Stop();
                this.timer = null;
            }
            else
            {
                if (this.timer is null)
                {
                    this.timer = CommonHelper.CreateTimeKeeping(() =>
                    {
                        // Each tick adds one to TopicUseTime and reads it as seconds. For example,
                        // 125 shows 02:05 and 3725 shows 01:02:05; the hour part appears only from
                        // 3600.
                        var ts = TimeSpan.FromSeconds(++this.TopicUseTime);

                        this.tbTime.Text = $"{(ts.Hours > 0 ? $"{ts.Hours:D2}:" : "")}{ts.Minutes:D2}:{ts.Seconds:D2}";
                    });
                }
            }
        }

        /// <summary>
        /// 关闭音频
        /// </summary>
        /// <returns></returns>
        private async Task CloseAudio()
        {
            // Closes the player, then marks the selected topic as stopped and closed. Any
            // exception is swallowed so callers carry on, including the failed TopicList lookup
            // when nothing is selected.
            try
            {
                await this.media.Close();
                TopicList[this.fvList.SelectedIndex].IsPlayAudio = false;
                TopicList[this.fvList.SelectedIndex].IsCloseAudio = true;
            }
            catch (Exception)
            {

            }
        }

        private async Task SetAudioPlay(TestingTopicInfo info)
        {
            if (info != null)
            {
                try
                {
                    // The question clip replaces any recording, so its end time applies again.
                    isRecord = false;
                    info.IsPlayAudio = true;
                    await this.media.Open(new Uri(info.TopicAudioUrl, UriKind.RelativeOrAbsolute));
                    await this.media.Play();
                    // The seek comes after Play and a 200 ms wait; with a start time of 1500, the
                    // clip jumps to 1.5 s. Open, play and seek failures are swallowed.
                    await Task.Delay(200);

                    if (info.TopicAudioStartTime > -1)
                    {
                        await this.media.Seek(TimeSpan.FromMilliseconds(info.TopicAudioStartTime));
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion
    }
}
