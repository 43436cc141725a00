/*
 * Plays a feedback animation with a sound whenever one of two bool dependency properties turns
 * true, and hides the control again afterwards. Setting a property true shows the control, opens
 * an embedded mp3 in media, waits 200 ms, plays it, then begins a storyboard from Resources whose
 * Completed handler detaches itself and collapses the control. Setting it false closes the sound,
 * stops that storyboard, detaches the stored handler and collapses the control. Both properties
 * share media and Visibility, and each keeps its own handler field.
 */
using RenraVex;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RalriRel
{
    /// <summary>
    /// TopicAnswerStoryboard.xaml 的交互逻辑
    /// </summary>
    public partial class TopicAnswerStoryboard : UserControl
    {
        /// <summary>
        /// WPF calls the change callback only when the value actually changes, so a second true
        /// does not replay the effect until the property has been set back to false.
        /// </summary>
        public static readonly DependencyProperty IsStartCorrectStoryboardProperty =
            DependencyProperty.Register("IsStartCorrectStoryboard", typeof(bool), typeof(TopicAnswerStoryboard),
        new PropertyMetadata(false, OnIsStartCorrectStoryboardChanged));

        public static readonly DependencyProperty IsStartErrorStoryboardProperty =
            DependencyProperty.Register("IsStartErrorStoryboard", typeof(bool), typeof(TopicAnswerStoryboard),
        new PropertyMetadata(false, OnIsStartErrorStoryboardChanged));

        /// <summary>
        /// Holds the Completed handler attached by the latest true change of
        /// IsStartErrorStoryboard, and is null until the first start.
        /// </summary>
        private EventHandler errorCompleted;

        private EventHandler correctCompleted;

        public bool IsStartErrorStoryboard
        {
            get { return (bool)GetValue(IsStartErrorStoryboardProperty); }
            set { SetValue(IsStartErrorStoryboardProperty, value); }
        }

        public bool IsStartCorrectStoryboard
        {
            get { return (bool)GetValue(IsStartCorrectStoryboardProperty); }
            set { SetValue(IsStartCorrectStoryboardProperty, value); }
        }

        /// <summary>
        /// As async void, each await hands control back to the dispatcher, so a false change can
        /// run between Open and Play.
        /// </summary>
        private static async void OnIsStartErrorStoryboardChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool isStartStoryBoard)
            {
                var control = d as TopicAnswerStoryboard;
                // The key must match a Storyboard declared in this control's XAML resources.
                var sb = control.Resources["AnswerErrorStoryboard"] as Storyboard;

                // Detaches itself, so a storyboard that finishes on its own leaves no handler
                // behind and still hides the control.
                void OnStoryboardCompleted(object s, EventArgs args)
                {
                    sb.Completed -= OnStoryboardCompleted;
                    control.Visibility = Visibility.Collapsed;
                }

                if (isStartStoryBoard)
                {
                    control.Visibility = Visibility.Visible;
                    var ms = new MediaInputStream(System.Windows.Application.GetResourceStream(new Uri(@"pack://application:,,,/Audio/tryagain.mp3", UriKind.RelativeOrAbsolute)).Stream, "local:///SolnoroBaby;component/");
                    await control.media.Open(ms);
                    await Task.Delay(200);
                    // A false set while the sound was opening has already closed and hidden it.
                    if (!control.IsStartErrorStoryboard) return;
                    await control.media.Play();
                    // The handler is a new local function on every change, so it is kept for the
                    // else branch of a later change to detach.
                    control.errorCompleted = OnStoryboardCompleted;
                    sb.Completed += control.errorCompleted;
                    sb.Begin();
                }
                else
                {
                    await control.media.Close();
                    sb.Stop();
                    // Removing a handler that already detached itself, or a null one, has no
                    // effect on the event.
                    sb.Completed -= control.errorCompleted;
                    control.Visibility = Visibility.Collapsed;
                }
            }
        }

        private static async void OnIsStartCorrectStoryboardChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool isStartStoryBoard)
            {
                var control = d as TopicAnswerStoryboard;
                var sb = control.Resources["AnswerCorrectStoryboard"] as Storyboard;

                void OnStoryboardCompleted(object s, EventArgs args)
                {
                    sb.Completed -= OnStoryboardCompleted;
                    control.Visibility = Visibility.Collapsed;
                }

                if (isStartStoryBoard)
                {
                    control.Visibility = Visibility.Visible;
                    // Margin is recomputed from the current width on each start, for example an
                    // ActualWidth of 400 gives 100 on every side.
                    control.imgCorrect.Margin = new Thickness(control.ActualWidth / 4);
                    var ms = new MediaInputStream(System.Windows.Application.GetResourceStream(new Uri(@"pack://application:,,,/Audio/excellent.mp3", UriKind.RelativeOrAbsolute)).Stream, "local:///SolnoroBaby;component/");
                    await control.media.Open(ms);
                    await Task.Delay(200);
                    // Same bail-out as the error path, for a false set during Open or the delay.
                    if (!control.IsStartCorrectStoryboard) return;
                    await control.media.Play();
                    control.correctCompleted = OnStoryboardCompleted;
                    sb.Completed += control.correctCompleted;
                    sb.Begin();
                }
                else
                {
                    await control.media.Close();
                    sb.Stop();
                    sb.Completed -= control.correctCompleted;
                    control.Visibility = Visibility.Collapsed;
                }
            }
        }

        public TopicAnswerStoryboard()
        {
            InitializeComponent();
            // Sizing and hiding wait for Loaded, when ActualWidth has a layout value rather than
            // 0.
            this.Loaded += TopicAnswerStoryboardLoaded;
        }

        private void TopicAnswerStoryboardLoaded(object sender, RoutedEventArgs e)
        {
            this.imgCorrect.Margin = new Thickness(this.ActualWidth / 4);
            // The control stays hidden until one of the two properties turns true.
            this.Visibility = Visibility.Collapsed;
        }
    }
}
