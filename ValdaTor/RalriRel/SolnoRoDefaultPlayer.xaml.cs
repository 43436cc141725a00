/*
 * A WPF user control that drives the FFME player `media` through bindable dependency properties
 * and reports back through one event. Setting a non-empty MediaPlayUrl opens and plays it: strings
 * starting with "http" open as a Uri, and any other string is wrapped in a MediaInputStream first.
 * The four boolean flags act as one-shot commands: setting one to true runs the matching player
 * call, then clears the other flags (IsClose also clears itself). SetPlayTime seeks in
 * milliseconds. Player events are hooked on Loaded and unhooked on Unloaded, so position, end and
 * failure reach MediaDataChanged or the view model's NotifyInfo only while the control is loaded.
 */
using RenraVex;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RalriRel
{
    /// <summary>
    /// SolnoRoDefaultPlayer.xaml 的交互逻辑
    /// </summary>
    public partial class SolnoRoDefaultPlayer : UserControl
    {

        /// <summary>
        /// Stream behind the current non-http source, kept so that the next non-http URL can
        /// dispose it before replacing it.
        /// </summary>
        MediaInputStream inputStream;

        bool isEnded;

        /// <summary>
        /// Only a change to a non-empty string starts playback. Null or empty is ignored, so
        /// clearing the URL does not stop the player. Because WPF raises the callback only when the
        /// value changes, replaying the same URL needs a different value set in between.
        /// </summary>
        public static readonly DependencyProperty MediaPlayUrlProperty =
            DependencyProperty.Register("MediaPlayUrl", typeof(string), typeof(SolnoRoDefaultPlayer), new PropertyMetadata(null, OnMediaPlayUrlChanged));

        /// <summary>
        /// Position in milliseconds, e.g. 90000 seeks to 1:30. Values of -1 or below are ignored.
        /// Setting the same value twice seeks only once, since the callback fires only on change.
        /// </summary>
        public static readonly DependencyProperty SetPlayTimeProperty =
            DependencyProperty.Register("SetPlayTime", typeof(double), typeof(SolnoRoDefaultPlayer), new PropertyMetadata(0.0, OnSetPlayTimeChanged));

        /// <summary>
        /// The four command flags share OnMediaOperateChanged. Only a change to true acts, and
        /// setting a flag to false does nothing to the player.
        /// </summary>
        public static readonly DependencyProperty IsPlayMediaProperty =
           DependencyProperty.Register("IsPlayMedia", typeof(bool), typeof(SolnoRoDefaultPlayer), new PropertyMetadata(false, OnMediaOperateChanged));
        public static readonly DependencyProperty IsPauseMediaProperty =
           DependencyProperty.Register("IsPauseMedia", typeof(bool), typeof(SolnoRoDefaultPlayer), new PropertyMetadata(false, OnMediaOperateChanged));

        public static readonly DependencyProperty IsStopMediaProperty =
            DependencyProperty.Register("IsStopMedia", typeof(bool), typeof(SolnoRoDefaultPlayer), new PropertyMetadata(false, OnMediaOperateChanged));
        public static readonly DependencyProperty IsCloseProperty =
           DependencyProperty.Register("IsClose", typeof(bool), typeof(SolnoRoDefaultPlayer), new PropertyMetadata(false, OnMediaOperateChanged));

        public SolnoRoDefaultPlayer()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(SolnoRoDefaultPlayerLoaded);
            this.Unloaded += new RoutedEventHandler(SolnoRoDefaultPlayerUnloaded);
        }

        public bool IsClose
        {
            get
            {
                return (bool)GetValue(IsCloseProperty);
            }
            set
            {
                SetValue(IsCloseProperty, value);
            }
        }

        public bool IsStopMedia
        {
            get
            {
                return (bool)GetValue(IsStopMediaProperty);
            }
            set
            {
                SetValue(IsStopMediaProperty, value);
            }
        }
        public bool IsPauseMedia
        {
            get
            {
                return (bool)GetValue(IsPauseMediaProperty);
            }
            set
            {
                SetValue(IsPauseMediaProperty, value);
            }
        }

        public bool IsPlayMedia
        {
            get
            {
                return (bool)GetValue(IsPlayMediaProperty);
            }
            set
            {
                SetValue(IsPlayMediaProperty, value);
            }
        }

        public double SetPlayTime
        {
            get
            {
                return (double)GetValue(SetPlayTimeProperty);
            }
            set
            {
                SetValue(SetPlayTimeProperty, value);
            }
        }

        public string MediaPlayUrl
        {
            get
            {
                return (string)GetValue(MediaPlayUrlProperty);
            }
            set
            {
                SetValue(MediaPlayUrlProperty, value);
            }
        }

        /// <summary>
        /// The player call is awaited before the flags are reset, so the other flags change only
        /// after it completes. Resetting a flag to false re-enters this callback with a false
        /// value, which the first test skips.
        /// </summary>
        async static void OnMediaOperateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SolnoRoDefaultPlayer _this = d as SolnoRoDefaultPlayer;
            if (e.NewValue is bool isTrue && isTrue)
            {
                switch (e.Property.Name)
                {
                    case "IsPlayMedia":
                        await _this.media.Play();
                        // A flag left true would swallow a later true, because no change would be
                        // seen. Clearing the other flags lets each of them be issued again, e.g.
                        // Play, then Pause, then Play.
                        _this.IsPauseMedia = false;
                        _this.IsStopMedia = false;
                        break;
                    case "IsPauseMedia":
                        await _this.media.Pause();
                        _this.IsPlayMedia = false;
                        _this.IsStopMedia = false;
                        break;
                    case "IsStopMedia":
                        await _this.media.Stop();
                        _this.IsPauseMedia = false;
                        _this.IsPlayMedia = false;
                        break;
                    case "IsClose":
                        await _this.media.Close();
                        _this.IsPlayMedia = false;
                        _this.IsPauseMedia = false;
                        _this.IsStopMedia = false;
                        // Unlike the other commands, IsClose resets itself, so a later close can
                        // be requested by setting it to true again.
                        _this.IsClose = false;
                        break;
                }
            }
        }

        async static void OnSetPlayTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SolnoRoDefaultPlayer _this = d as SolnoRoDefaultPlayer;
            if (e.NewValue is double newPlayTime)
            {
                // Any value above -1 seeks, e.g. 2500 becomes TimeSpan.FromMilliseconds(2500),
                // which is 2.5 s.
                if (newPlayTime > -1)
                {
                    _this.media.Position = TimeSpan.FromMilliseconds(newPlayTime);
                }
            }
        }

        static void OnMediaPlayUrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SolnoRoDefaultPlayer _this = d as SolnoRoDefaultPlayer;
            if (e.NewValue is string url && !string.IsNullOrEmpty(url))
            {
                _this.SetMediaPlay();
            }
        }

        /// <summary>
        /// One event carries two kinds of news: BoolValue = true when playback ends, or DoubleValue
        /// with the position in milliseconds. Receivers tell them apart by which property is set.
        /// </summary>
        public event EventHandler<SolnoroBaseEventArgs> MediaDataChanged;

        /// <summary>
        /// 媒体播放结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MediaMediaEnded(object sender, EventArgs e)
        {
            // Clearing the flag lets a later IsPlayMedia = true count as a change and start
            // playback again.
            IsPlayMedia = false;
            MediaDataChanged?.Invoke(this, new SolnoroBaseEventArgs { BoolValue = true });
        }

        /// <summary>
        /// 媒体打开或播放失败
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MediaMediaFailed(object sender, Unosquare.FFME.Common.MediaFailedEventArgs e)
        {
            (DataContext as ValdaTor.ViewModelBase)?.NotifyInfo("播放失败");
        }

        /// <summary>
        /// 播放进度更改事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MediaPositionChanged(object sender, Unosquare.FFME.Common.PositionChangedEventArgs e)
        {
            // Milliseconds, the same unit SetPlayTime takes, so a handler can feed a position
            // straight back as a seek.
            MediaDataChanged?.Invoke(this, new SolnoroBaseEventArgs { DoubleValue = e.Position.TotalMilliseconds });
        }

        /// <summary>
        /// KeKe默认播放器加载时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SolnoRoDefaultPlayerLoaded(object sender, RoutedEventArgs e)
        {
            // Handlers are attached here and removed in the Unloaded handler, so the player does
            // not call into a control that has left the tree.
            media.PositionChanged += new EventHandler<Unosquare.FFME.Common.PositionChangedEventArgs>(MediaPositionChanged);
            media.MediaEnded += new EventHandler(MediaMediaEnded);
            media.MediaFailed += new EventHandler<Unosquare.FFME.Common.MediaFailedEventArgs>(MediaMediaFailed);
        }

        /// <summary>
        /// KeKe默认播放器卸载时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SolnoRoDefaultPlayerUnloaded(object sender, RoutedEventArgs e)
        {
            // Removing with a new delegate works, because C# delegates compare equal when their
            // method and target match.
            media.PositionChanged -= new EventHandler<Unosquare.FFME.Common.PositionChangedEventArgs>(MediaPositionChanged);
            media.MediaEnded -= new EventHandler(MediaMediaEnded);
            media.MediaFailed -= new EventHandler<Unosquare.FFME.Common.MediaFailedEventArgs>(MediaMediaFailed);
        }

        /// <summary>
        /// 设置播放媒体
        /// </summary>
        private async void SetMediaPlay()
        {
            // As an async void method, this catch keeps failures from open or play from escaping
            // to the dispatcher; the user is told of them, as of those the player reports through
            // MediaFailed.
            try
            {
                if (string.IsNullOrEmpty(MediaPlayUrl))
                {
                    (DataContext as ValdaTor.ViewModelBase)?.NotifyInfo("播放地址错误");
                }
                else if (MediaPlayUrl.StartsWith("http") || MediaPlayUrl.StartsWith("https"))
                {
                    await this.media.Open(new Uri(MediaPlayUrl, UriKind.RelativeOrAbsolute));
                    await media.Play();
                }
                else
                {
                    // The old stream is disposed before a new one is built, so at most one stream
                    // is held between calls.
                    inputStream?.Dispose();
                    inputStream = null;
                    inputStream = new MediaInputStream(MediaPlayUrl);
                    // The player is closed before the new stream is opened and played.
                    await media.Close();
                    await this.media.Open(inputStream);
                    await media.Play();
                }
            }
            catch (Exception)
            {
                (DataContext as ValdaTor.ViewModelBase)?.NotifyInfo("播放失败");
            }
        }
    }
}
