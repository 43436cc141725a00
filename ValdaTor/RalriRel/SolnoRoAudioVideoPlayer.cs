using Caliburn.Micro;
using QuaroDor;
using ValdaTor;
using RenraVex;
using RenraVex.Tables;
using RaldaVel.Background;
using RalletraControl.Common;
using RalletraControl.Controls;
using RalletraControl.DataBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Unosquare.FFME.Common;

namespace RalriRel
{
    public partial class SolnoRoAudioVideoPlayer : UserControl
    {
        /// <summary>
        /// Layout mode. OnOperateTypeChanged gives 0 to 2 the video layout, and the rest of the
        /// code treats 0 to 2 as video (.mp4, the Video folder, full screen and cursor hiding) and
        /// 3 to 5 as audio (.mp3, the Audio folder, the audio storyboard message). The default -1
        /// fires no callback, and any other value only makes gdRoot visible with the XAML layout
        /// untouched.
        /// </summary>
        public static readonly DependencyProperty OperateTypeProperty = DependencyProperty.Register("OperateType", typeof(int), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(-1, OnOperateTypeChanged));

        /// <summary>
        /// Key of the current item: matched against PlayerListContentInfo.MediaId to find the
        /// playlist position, used as the download FileId and used to build file names, for example
        /// 42 gives 42.mp3 in audio modes and the temp name a42.
        /// </summary>
        public static readonly DependencyProperty MediaIdProperty = DependencyProperty.Register("MediaId", typeof(int), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(0));

        public static readonly DependencyProperty MediaNameProperty = DependencyProperty.Register("MediaName", typeof(string), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null));

        /// <summary>
        /// Only a change to a non-empty value starts loading. WPF raises the callback only when the
        /// value differs, so assigning the same URL again does nothing; reopening it goes through
        /// PlayPauseMouseLeftButtonUp when the media is in a Close, Stop or Manual state.
        /// </summary>
        public static readonly DependencyProperty MediaPlayUrlProperty = DependencyProperty.Register("MediaPlayUrl", typeof(string), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null, OnMediaPlayUrlChanged));

        public static readonly DependencyProperty MediaContentProperty = DependencyProperty.Register("MediaContent", typeof(object), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null));

        public static readonly DependencyProperty MediaContentTemplateProperty = DependencyProperty.Register("MediaContentTemplate", typeof(DataTemplate), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null));

        public static readonly DependencyProperty MediaContentTemplateSelectorProperty = DependencyProperty.Register("MediaContentTemplateSelector", typeof(DataTemplateSelector), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null));

        /// <summary>
        /// This flag and the next three only toggle button visibility through OnSetPropertyChanged;
        /// IsSupportSentenceLoop is also read by the next, previous, ended and opening handlers to
        /// decide whether sentence mode applies.
        /// </summary>
        public static readonly DependencyProperty IsSupportSentenceLoopProperty = DependencyProperty.Register("IsSupportSentenceLoop", typeof(bool), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(false, OnSetPropertyChanged));

        public static readonly DependencyProperty IsSupportPlaySwitchProperty = DependencyProperty.Register("IsSupportPlaySwitch", typeof(bool), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(false, OnSetPropertyChanged));

        public static readonly DependencyProperty IsSupportForwardBackProperty = DependencyProperty.Register("IsSupportForwardBack", typeof(bool), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(false, OnSetPropertyChanged));

        public static readonly DependencyProperty IsHasMenuProperty = DependencyProperty.Register("IsHasMenu", typeof(bool), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(false, OnSetPropertyChanged));

        /// <summary>
        /// Sentence start times in milliseconds, read as ascending: MediaPlayerPositionChanged
        /// compares the playback position with the entry after senIndex, and the sentence buttons
        /// seek to the entry at senIndex. It is enumerated again with Count and ElementAt on each
        /// use, so a lazy sequence would be re-evaluated every time.
        /// </summary>
        public static readonly DependencyProperty SentenceTimeCodeListProperty = DependencyProperty.Register("SentenceTimeCodeList", typeof(IEnumerable<double>), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null));

        /// <summary>
        /// A millisecond value the host sets to jump to a sentence; it acts only when it equals an
        /// entry of SentenceTimeCodeList exactly. Because the callback runs only on change, setting
        /// the same start point twice in a row seeks once.
        /// </summary>
        public static readonly DependencyProperty SentenceStartPointProperty = DependencyProperty.Register("SentenceStartPoint", typeof(double), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(0.0, OnSentenceStartPointChanged));

        /// <summary>
        /// Playlist shown in lvContentList; its items carry MediaId, compared with this control's
        /// MediaId, and IsPlaying, which ContentListSelectionChanged sets so that only the selected
        /// item is marked.
        /// </summary>
        public static readonly DependencyProperty ContentPlayListProperty = DependencyProperty.Register("ContentPlayList", typeof(IEnumerable<PlayerListContentInfo>), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null, OnContentPlayListChanged));

        public static readonly DependencyProperty MediaAlbumNameProperty = DependencyProperty.Register("MediaAlbumName", typeof(string), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(null));

        /// <summary>
        /// Setting true closes the player through CloseInfo. It is also checked after the decrypt
        /// probe in SetMediaPlay, before each URL open and when the media reaches Play, so a load
        /// that finishes after closing was asked is closed as well.
        /// </summary>
        public static readonly DependencyProperty IsClosePlayerProperty = DependencyProperty.Register("IsClosePlayer", typeof(bool), typeof(SolnoRoAudioVideoPlayer), new PropertyMetadata(false, OnIsClosePlayerChanged));

        /// <summary>
        /// Created in the Loaded handler and cancelled in CloseInfo; its token goes only to the
        /// Task.Run that decrypts a downloaded file.
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// The DataContext captured at Loaded, used for user notices, EventAggregator messages to
        /// the host and BackPage; a DataContext that is not a ViewModelBase leaves it null.
        /// </summary>
        private ViewModelBase vm;

        private HttpLoadStream httpLoadStream;

        /// <summary>
        /// Stream from httpLoadStream that the media reads through inputStream; closed and cleared
        /// before each new load and in CloseInfo.
        /// </summary>
        private System.IO.Stream playStream;

        /// <summary>
        /// Wraps either the decrypted temp file or playStream for media.Open; cleared at the start
        /// of each load.
        /// </summary>
        private MediaInputStream inputStream;

        /// <summary>
        /// Delays a single click on the video in full screen so that a double click can cancel it;
        /// see TimeKeepingClickOp.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer clickOpTimer;

        /// <summary>
        /// Hides the top and bottom bars once when it fires, then stops and clears itself.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer contentTimer;

        /// <summary>
        /// Samples the mouse on each tick to hide the cursor after ten still ticks in video modes;
        /// null when not running.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer cursorTimer;

        /// <summary>
        /// True while a seek, slider drag or URL load is in progress; MediaPlayerPositionChanged
        /// does nothing while it is set, so neither senIndex nor the slider is moved by positions
        /// reported mid-seek.
        /// </summary>
        private bool isStartMove;

        private bool isReRandom = true;

        /// <summary>
        /// Whether the top and bottom bars are shown. It has to follow every ShowTopBottom or
        /// HideTopBottom storyboard started, since the click timer picks the next storyboard from
        /// it.
        /// </summary>
        private bool isShowTopBottom = true;

        /// <summary>
        /// User toggle for sentence mode. Together with IsSupportSentenceLoop it turns next and
        /// previous into sentence steps; on its own it makes the position handler jump back to the
        /// current sentence start instead of advancing. Selecting another playlist item turns it
        /// off.
        /// </summary>
        private bool isSentenceLoop;

        /// <summary>
        /// Index into SentenceTimeCodeList of the sentence being played; set to 0 for each new load
        /// and, outside sentence mode, again when the media opens.
        /// </summary>
        private int senIndex;

        /// <summary>
        /// Playlist indices in play order for playType 1; NextMouseLeftButtonUp moves to the entry
        /// after the current index and wraps to the first.
        /// </summary>
        private List<int> randomPlayIndexList;

        /// <summary>
        /// Chooses the next-item rule in NextMouseLeftButtonUp: 1 follows randomPlayIndexList, 2
        /// restarts the current item, any other value steps through the playlist in order.
        /// </summary>
        private int playType;

        /// <summary>
        /// Full-screen flag flipped by FullScreenMouseLeftButtonUp; single clicks on the video
        /// start the click timer only while it is true.
        /// </summary>
        private bool isFull;

        /// <summary>
        /// Last mouse point sampled by IsMouseMoved; set again when full screen is entered.
        /// </summary>
        private Point mousePosition;

        /// <summary>
        /// Consecutive cursor-timer ticks without mouse movement; reaching 10 hides the cursor and
        /// restarts the count.
        /// </summary>
        private int checkCount;

        /// <summary>
        /// Result of CheckIsWantDecrypt for the current URL; only the network branch of
        /// SetMediaPlay reads it.
        /// </summary>
        private bool isMediaDecry;

        /// <summary>
        /// True once the hide-cursor message has been sent, so it is sent once per still period and
        /// a later move can bring the bars back.
        /// </summary>
        private bool isHide;

        /// <summary>
        /// Nothing is wired here; the Loaded handler binds, attaches events and replays the saved
        /// menu settings, since it needs the parts built by InitializeComponent and the
        /// DataContext.
        /// </summary>
        public SolnoRoAudioVideoPlayer()
        {
            InitializeComponent();
            // Loaded can run each time the control enters the visual tree; its handler detaches
            // before attaching, so events are not doubled.
            Loaded += SolnoRoAudioVideoPlayerLoaded;
        }

        /// <summary>
        /// Raised with the MediaId of the newly selected playlist item in IntValue. This control
        /// does not set MediaPlayUrl itself, so the new item plays only once the host assigns a
        /// different URL.
        /// </summary>
        public event EventHandler<SolnoroBaseEventArgs> NextPlayChanged;

        /// <summary>
        /// IntValue carries the sentence index now playing, or 0 when a new load starts or the end
        /// of the playlist is reached.
        /// </summary>
        public event EventHandler<SolnoroBaseEventArgs> CurrentPlaySentenceChanged;

        /// <summary>
        /// IntValue carries 16, 18, 22 or 24; the control only highlights the choice and leaves
        /// applying the size to the handler.
        /// </summary>
        public event EventHandler<SolnoroBaseEventArgs> FontSizeChanged;

        /// <summary>
        /// BoolValue tells whether subtitles are shown; IntValue is 0 for both languages, 1 for
        /// bdEn, 2 for bdCn and 3 for none, the same numbering the Loaded handler reads from
        /// AudioContentShowType.
        /// </summary>
        public event EventHandler<SolnoroBaseEventArgs> SubtitlesChanged;

        #region Property

        /// <summary>
        /// The CLR wrappers only call GetValue and SetValue; bindings and styles write the
        /// dependency property directly, so any reaction to a change belongs in the registered
        /// callbacks, not in these setters.
        /// </summary>
        public int OperateType
        {
            get { return (int)GetValue(OperateTypeProperty); }
            set { SetValue(OperateTypeProperty, value); }
        }

        public int MediaId
        {
            get { return (int)GetValue(MediaIdProperty); }
            set { SetValue(MediaIdProperty, value); }
        }

        public string MediaName
        {
            get { return (string)GetValue(MediaNameProperty); }
            set { SetValue(MediaNameProperty, value); }
        }

        public string MediaPlayUrl
        {
            get { return (string)GetValue(MediaPlayUrlProperty); }
            set { SetValue(MediaPlayUrlProperty, value); }
        }

        public object MediaContent
        {
            get { return GetValue(MediaContentProperty); }
            set { SetValue(MediaContentProperty, value); }
        }

        public DataTemplate MediaContentTemplate
        {
            get { return (DataTemplate)GetValue(MediaContentTemplateProperty); }
            set { SetValue(MediaContentTemplateProperty, value); }
        }

        public DataTemplateSelector MediaContentTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(MediaContentTemplateSelectorProperty); }
            set { SetValue(MediaContentTemplateSelectorProperty, value); }
        }

        public bool IsSupportSentenceLoop
        {
            get { return (bool)GetValue(IsSupportSentenceLoopProperty); }
            set { SetValue(IsSupportSentenceLoopProperty, value); }
        }

        public bool IsSupportPlaySwitch
        {
            get { return (bool)GetValue(IsSupportPlaySwitchProperty); }
            set { SetValue(IsSupportPlaySwitchProperty, value); }
        }

        public bool IsSupportForwardBack
        {
            get { return (bool)GetValue(IsSupportForwardBackProperty); }
            set { SetValue(IsSupportForwardBackProperty, value); }
        }

        public bool IsHasMenu
        {
            get { return (bool)GetValue(IsHasMenuProperty); }
            set { SetValue(IsHasMenuProperty, value); }
        }

        public IEnumerable<double> SentenceTimeCodeList
        {
            get { return (IEnumerable<double>)GetValue(SentenceTimeCodeListProperty); }
            set { SetValue(SentenceTimeCodeListProperty, value); }
        }

        public double SentenceStartPoint
        {
            get { return (double)GetValue(SentenceStartPointProperty); }
            set { SetValue(SentenceStartPointProperty, value); }
        }

        public IEnumerable<PlayerListContentInfo> ContentPlayList
        {
            get { return (IEnumerable<PlayerListContentInfo>)GetValue(ContentPlayListProperty); }
            set { SetValue(ContentPlayListProperty, value); }
        }

        public string MediaAlbumName
        {
            get { return (string)GetValue(MediaAlbumNameProperty); }
            set { SetValue(MediaAlbumNameProperty, value); }
        }

        public bool IsClosePlayer
        {
            get { return (bool)GetValue(IsClosePlayerProperty); }
            set { SetValue(IsClosePlayerProperty, value); }
        }

        #endregion

        #region Register Event

        /// <summary>
        /// Only a new value of true acts; setting it back to false reopens nothing, and a second
        /// close needs a false in between because the callback runs only on change.
        /// </summary>
        private static async void OnIsClosePlayerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool b && b)
            {
                await (d as SolnoRoAudioVideoPlayer).CloseInfo();
            }
        }

        /// <summary>
        /// A null or empty list leaves the previous ItemsSource and selection in place.
        /// </summary>
        private static async void OnContentPlayListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is IEnumerable<PlayerListContentInfo> list && list?.Count() > 0)
            {
                var player = d as SolnoRoAudioVideoPlayer;
                // MediaId is read after this 200 ms wait, so the selection follows the MediaId
                // current at that moment rather than when the list was assigned.
                await Task.Delay(200);
                player.lvContentList.ItemsSource = list.ToBindableCollection();
                // Setting the index raises SelectionChanged, so ContentListSelectionChanged runs
                // and raises NextPlayChanged unless the matched item is already IsPlaying; an
                // index of -1 clears the selection.
                player.lvContentList.SelectedIndex = list.FindIndex(p => p.MediaId == player.MediaId);
            }
        }

        /// <summary>
        /// Worked example: with codes 0, 3200 and 7800 and senIndex 0, setting 3200 makes senIndex
        /// 1, raises CurrentPlaySentenceChanged with 1 and seeks to 3.2 s; setting 3300 matches no
        /// entry and only toggles isStartMove. Values of -1 or below, and a missing media element,
        /// are ignored.
        /// </summary>
        private static async void OnSentenceStartPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var player = d as SolnoRoAudioVideoPlayer;
            if (e.NewValue is double sPoint && sPoint > -1 && player.media != null)
            {
                player.isStartMove = true;
                // A null list gives -1, and so does a value that is not an exact double match of
                // any entry.
                var senIndex = player.SentenceTimeCodeList?.FindIndex(p => p == sPoint) ?? -1;
                if (senIndex > -1 && senIndex != player.senIndex)
                {
                    player.senIndex = senIndex;
                    player.CurrentPlaySentenceChanged?.Invoke(player, new SolnoroBaseEventArgs { IntValue = senIndex });
                    player.media.Position = TimeSpan.FromMilliseconds(sPoint);
                    // isStartMove stays set for 200 ms after the seek, which keeps the position
                    // handler idle over that span.
                    await Task.Delay(200);
                }
                player.isStartMove = false;
            }
        }

        private static async void OnMediaPlayUrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var player = d as SolnoRoAudioVideoPlayer;
            var url = e.NewValue as string;
            // A null or empty URL does nothing, so clearing MediaPlayUrl does not stop the media
            // already playing.
            if (url != null && !string.IsNullOrEmpty(url))
            {
                // The operation mask covers the controls while loading. The Play state handler,
                // MediaPlayerFailed or a failed SetMediaPlay hides it again.
                player.gdOpMask.Visibility = Visibility.Visible;
                // isStartMove is held for the whole load, including the decrypt probe, so the
                // position handler stays idle until SetMediaPlay returns.
                player.isStartMove = true;
                await player.SetMediaPlay();
                player.isStartMove = false;
            }
        }

        /// <summary>
        /// Dispatches on the registered property name, so renaming any of the four properties needs
        /// the matching case string changed too.
        /// </summary>
        private static void OnSetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var player = d as SolnoRoAudioVideoPlayer;
            if (!(e.NewValue is string) && e.NewValue is bool b)
            {
                switch (e.Property.Name)
                {
                    case "IsSupportSentenceLoop":
                        player.imgSentenceLoop.Visibility = b ? Visibility.Visible : Visibility.Collapsed;
                        break;

                    case "IsSupportPlaySwitch":
                        player.imgPrev.Visibility = player.imgNext.Visibility = b ? Visibility.Visible : Visibility.Collapsed;
                        break;

                    case "IsSupportForwardBack":
                        player.gdPrevFive.Visibility = player.gdNextFive.Visibility = b ? Visibility.Visible : Visibility.Collapsed;
                        break;

                    case "IsHasMenu":
                        player.imgMenu.Visibility = b ? Visibility.Visible : Visibility.Collapsed;
                        break;
                }
            }
        }

        /// <summary>
        /// Values 0 to 2 move gdContent into a 0.6-star second column spanning three rows beside a
        /// dark player with white text and a full-screen button; 3 to 5 give it a two-row span, a
        /// top margin, a 760-wide back area and theme brushes. Each group only sets values and
        /// resets nothing, so switching from one group to the other keeps the first group's
        /// changes.
        /// </summary>
        private static void OnOperateTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var player = d as SolnoRoAudioVideoPlayer;
            if (e.NewValue is int i)
            {
                switch (i)
                {
                    case 0:
                    case 1:
                    case 2:
                        // Requires gdRoot to define at least two columns.
                        player.gdRoot.ColumnDefinitions[1].Width = new GridLength(0.6, GridUnitType.Star);
                        Grid.SetColumn(player.gdContent, 1);
                        Grid.SetRowSpan(player.gdContent, 3);
                        player.imgFullScreen.Visibility = Visibility.Visible;
                        player.gdMediaPlayer.Background = new SolidColorBrush(CommonExtension.StringToHexStringToColor("#FF0F0F0F"));
                        player.bdOpInfo.Background = new SolidColorBrush(CommonExtension.StringToHexStringToColor("#FF0F0F0F"));
                        player.bdOpInfo.CornerRadius = new CornerRadius(0, 0, 0, 8);
                        player.tbTotal.Foreground = player.tbCurrent.Foreground = new SolidColorBrush(Colors.White);
                        player.gdTopPanel.Visibility = Visibility.Visible;
                        player.pBack.Fill = new SolidColorBrush(Colors.White);
                        player.txtBack.Foreground = new SolidColorBrush(Colors.White);
                        player.btnBack.Margin = new Thickness(0, 12, 0, 0);
                        break;

                    case 3:
                    case 4:
                    case 5:
                        Grid.SetRowSpan(player.gdContent, 2);
                        player.gdContent.Margin = new Thickness(0, 8, 0, 0);
                        player.gdBack.Width = 760;
                        // Brushes come from application resources by key; a key that is missing or
                        // holds something other than a SolidColorBrush yields null through as.
                        player.pBack.Fill = (Application.Current.Resources["BackPathForeground"] as SolidColorBrush);
                        player.txtBack.Foreground = (Application.Current.Resources["PrimaryTextBrush"] as SolidColorBrush);
                        break;
                }
                // Shown for any integer, including values outside 0 to 5, which only reveal the
                // root grid.
                player.gdRoot.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Queues the current item for offline download once. A user article record with a non-zero
        /// DownloadStatus stops with the already-downloaded notice; an item with the same FileId
        /// already queued stops with no notice. Otherwise the URL is queued with DownloadType 1 and
        /// the Audio folder for modes 3 to 5, or 2 and Video for the rest, the record is marked 1
        /// and the manager is started if idle.
        /// </summary>
        private async void DownloadMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The menu and masks close first, before the awaited lookup.
            MaskMouseLeftButtonUp(gdOpMask, e);
            // Copied into a local so the query expression captures an int value instead of a
            // dependency-property read.
            var id = MediaId;
            var userArticle = await RaldaVel.UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(p => p.ArticleId == id);
            if (userArticle != null && userArticle.DownloadStatus != 0)
            {
                vm?.NotifyInfo("该文件已下载");
                return;
            }
            // SingleOrDefault throws if two queued items share a FileId, so the queue must keep
            // FileId unique.
            var queuedFile = DownloadFileManager.Manager.DownloadList?.SingleOrDefault(p => p.FileId == MediaId.ToString());
            if (queuedFile == null)
            {
                DownloadFileManager.Manager.DownloadList.Add(new BackgroundFileItem
                {
                    FileId = id.ToString(),
                    DownloadUrl = MediaPlayUrl,
                    DownloadType = new[] { 3, 4, 5 }.Contains(OperateType) ? 1 : 2,
                    DownloadDirectory = System.IO.Path.Combine(AppConfigDataInfo.DownloadDirectory, new[] { 3, 4, 5 }.Contains(OperateType) ? "Audio" : "Video")
                });
                // Without a record only the queue entry is added; no record is created here.
                if (userArticle != null)
                {
                    userArticle.DownloadStatus = 1;
                    await RaldaVel.UserDBContext.Instance.UpdateEntity<UserAritcleTable>(userArticle);
                }
                if (!DownloadFileManager.Manager.IsStarted)
                {
                    DownloadFileManager.Manager.PlayDownload("");
                }
                vm?.NotifyInfo("已加入离线下载列表");
            }
        }

        #endregion

        #region MouseLeftButtonUp

        /// <summary>
        /// MaskMouseLeftButtonUp collapses gdDirInfo too, so it has to run before the panel is
        /// shown again here.
        /// </summary>
        private void MenuPlayListMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MaskMouseLeftButtonUp(gdOpMask, e);
            tbAlbum.Text = MediaAlbumName;
            gdDirInfo.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Highlights the chosen speed border, applies the matching SpeedRatio and stores it in
        /// AudioContentSpeed. The sender must be a Border whose Name is one of the four; the Loaded
        /// handler calls it with a null event to restore the saved speed. With no media element
        /// nothing is highlighted or stored, but the menu still closes.
        /// </summary>
        private void MenuSpeedMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (media != null)
            {
                var bg = "#FF0099FF";
                var name = ((sender as Border).Name);
                bdSpeed06.Background = (new SolidColorBrush(name == "bdSpeed06" ? CommonExtension.StringToHexStringToColor(bg) : Colors.White));
                bdSpeed08.Background = (new SolidColorBrush(name == "bdSpeed08" ? CommonExtension.StringToHexStringToColor(bg) : Colors.White));
                bdSpeed10.Background = (new SolidColorBrush(name == "bdSpeed10" ? CommonExtension.StringToHexStringToColor(bg) : Colors.White));
                bdSpeed14.Background = (new SolidColorBrush(name == "bdSpeed14" ? CommonExtension.StringToHexStringToColor(bg) : Colors.White));

                tbSpeed06.Foreground = (new SolidColorBrush(name == "bdSpeed06" ? Colors.White : CommonExtension.StringToHexStringToColor("#FF26292C")));
                tbSpeed08.Foreground = (new SolidColorBrush(name == "bdSpeed08" ? Colors.White : CommonExtension.StringToHexStringToColor("#FF26292C")));
                tbSpeed10.Foreground = (new SolidColorBrush(name == "bdSpeed10" ? Colors.White : CommonExtension.StringToHexStringToColor("#FF26292C")));
                tbSpeed14.Foreground = (new SolidColorBrush(name == "bdSpeed14" ? Colors.White : CommonExtension.StringToHexStringToColor("#FF26292C")));
                switch (name)
                {
                    case "bdSpeed06":
                        if (media.SpeedRatio != 0.6) media.SpeedRatio = 0.6;
                        break;

                    case "bdSpeed08":
                        if (media.SpeedRatio != 0.8) media.SpeedRatio = 0.8;
                        break;

                    case "bdSpeed10":
                        if (media.SpeedRatio != 1.0) media.SpeedRatio = 1.0;
                        break;

                    case "bdSpeed14":
                        if (media.SpeedRatio != 1.4) media.SpeedRatio = 1.4;
                        break;
                }
                // A border name outside the four leaves the ratio as it was and stores that value.
                AppConfigDataInfo.AudioContentSpeed = media.SpeedRatio;
            }
            MaskMouseLeftButtonUp(gdOpMask, e);
        }

        /// <summary>
        /// Same highlight scheme as the speed menu; the highlight colour also acts as the selected
        /// marker, since ContentMaskMouseLeftButtonUp reads bdNo's background to know that no
        /// subtitles are chosen.
        /// </summary>
        private void MenuSubtitlesMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var bg = "#FF0099FF";
            var name = ((sender as Border).Name);
            bdCn.Background = (new SolidColorBrush(name == "bdCn" ? CommonExtension.StringToHexStringToColor(bg) : Colors.White));
            bdEn.Background = (new SolidColorBrush(name == "bdEn" ? CommonExtension.StringToHexStringToColor(bg) : Colors.White));
            bdCnEn.Background = (new SolidColorBrush(name == "bdCnEn" ? CommonExtension.StringToHexStringToColor(bg) : Colors.White));
            bdNo.Background = (new SolidColorBrush(name == "bdNo" ? CommonExtension.StringToHexStringToColor(bg) : Colors.White));

            tbCn.Foreground = (new SolidColorBrush(name == "bdCn" ? Colors.White : CommonExtension.StringToHexStringToColor("#FF26292C")));
            tbEn.Foreground = (new SolidColorBrush(name == "bdEn" ? Colors.White : CommonExtension.StringToHexStringToColor("#FF26292C")));
            tbCnEn.Foreground = (new SolidColorBrush(name == "bdCnEn" ? Colors.White : CommonExtension.StringToHexStringToColor("#FF26292C")));
            tbNo.Foreground = (new SolidColorBrush(name == "bdNo" ? Colors.White : CommonExtension.StringToHexStringToColor("#FF26292C")));
            switch (name)
            {
                case "bdCn":
                    SubtitlesChanged?.Invoke(this, new SolnoroBaseEventArgs { BoolValue = true, IntValue = 2 });
                    break;

                case "bdCnEn":
                    SubtitlesChanged?.Invoke(this, new SolnoroBaseEventArgs { BoolValue = true, IntValue = 0 });
                    break;

                case "bdEn":
                    SubtitlesChanged?.Invoke(this, new SolnoroBaseEventArgs { BoolValue = true, IntValue = 1 });
                    break;

                case "bdNo":
                    SubtitlesChanged?.Invoke(this, new SolnoroBaseEventArgs { BoolValue = false, IntValue = 3 });
                    // Choosing no subtitles covers the content area with gdContentMask; a click on
                    // it brings subtitles back.
                    gdContentMask.Visibility = Visibility.Visible;
                    break;
            }
            MaskMouseLeftButtonUp(gdOpMask, e);
        }

        /// <summary>
        /// Raises FontSizeChanged for the chosen border; the Loaded handler replays a saved size of
        /// 24, 22 or 16 through its border and any other stored value through bdFont18.
        /// </summary>
        private void MenuFontMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var bg = "#FF0099FF";
            var name = ((sender as Border).Name);
            bdFont16.Background = (new SolidColorBrush(name == "bdFont16" ? CommonExtension.StringToHexStringToColor(bg) : Colors.White));
            bdFont18.Background = (new SolidColorBrush(name == "bdFont18" ? CommonExtension.StringToHexStringToColor(bg) : Colors.White));
            bdFont22.Background = (new SolidColorBrush(name == "bdFont22" ? CommonExtension.StringToHexStringToColor(bg) : Colors.White));
            bdFont24.Background = (new SolidColorBrush(name == "bdFont24" ? CommonExtension.StringToHexStringToColor(bg) : Colors.White));

            tbFont16.Foreground = (new SolidColorBrush(name == "bdFont16" ? Colors.White : CommonExtension.StringToHexStringToColor("#FF26292C")));
            tbFont18.Foreground = (new SolidColorBrush(name == "bdFont18" ? Colors.White : CommonExtension.StringToHexStringToColor("#FF26292C")));
            tbFont22.Foreground = (new SolidColorBrush(name == "bdFont22" ? Colors.White : CommonExtension.StringToHexStringToColor("#FF26292C")));
            tbFont24.Foreground = (new SolidColorBrush(name == "bdFont24" ? Colors.White : CommonExtension.StringToHexStringToColor("#FF26292C")));
            switch (name)
            {
                case "bdFont16":
                    FontSizeChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = 16 });
                    break;

                case "bdFont18":
                    FontSizeChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = 18 });
                    break;

                case "bdFont22":
                    FontSizeChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = 22 });
                    break;

                case "bdFont24":
                    FontSizeChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = 24 });
                    break;
            }
            MaskMouseLeftButtonUp(gdOpMask, e);
        }

        /// <summary>
        /// The sender passed is ignored by MaskMouseLeftButtonUp, so this closes the menu, the
        /// directory panel and the op mask together.
        /// </summary>
        private void MenuCloseMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MaskMouseLeftButtonUp(gdMenuOp, e);
        }

        /// <summary>
        /// Marks the bubbling MouseLeftButtonUp handled so a click inside bdMenu or bdDirInfo does
        /// not reach gdMenuOp or gdDirInfo, whose handler closes the panels.
        /// </summary>
        private void BorderMenuMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Reads neither argument, which is why callers pass other elements or a null event.
        /// </summary>
        private void MaskMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gdMenuOp.Visibility = Visibility.Collapsed;
            gdDirInfo.Visibility = Visibility.Collapsed;
            gdOpMask.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Clicks on the content mask are always swallowed. Only when bdNo carries the highlight
        /// colour, meaning no subtitles is selected, does it lift the mask and switch to both
        /// languages by replaying a bdCnEn choice.
        /// </summary>
        private void ContentMaskMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            // Compares the brush colour's string form with the same #FF0099FF highlight the menus
            // set, so the two must stay the same value.
            if ((bdNo.Background as SolidColorBrush).Color.ToString() == "#FF0099FF")
            {
                gdContentMask.Visibility = Visibility.Collapsed;
                MenuSubtitlesMouseLeftButtonUp(bdCnEn, e);
            }
        }

        /// <summary>
        /// Toggles full screen. The content column is collapsed to Auto and the host window is
        /// told. Entering full screen starts the timers that hide the top and bottom bars and the
        /// cursor; leaving it stops them and shows the cursor again.
        /// </summary>
        private async void FullScreenMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isFull = !isFull;
            gdRoot.ColumnDefinitions[1].Width = isFull ? new GridLength(1, GridUnitType.Auto) : new GridLength(0.6, GridUnitType.Star);
            gdContent.Visibility = isFull ? Visibility.Collapsed : Visibility.Visible;
            bdOpInfo.CornerRadius = isFull ? new CornerRadius(0) : new CornerRadius(0, 0, 0, 8);
            SetStateInfo(isFull ? "FullScreen" : "UnFullScreen");
            if (isFull)
            {
                // Stored so the first cursor tick compares against where the mouse was on entry
                // rather than an older point.
                mousePosition = Common.GetMousePoint();
                TimeKeepingTopBottom();
                TimeKeepingCursor();
            }
            else
            {
                TimeKeepingClickOp(true);
            }
            await vm?.EventAggregator.PublishOnUIThreadAsync(new MainMessageTran { MessageType = MainMessageType.ScreenState, IsFullScreen = isFull });
        }

        private void MenuMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gdMenuOp.Visibility = Visibility.Visible;
            gdOpMask.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Skips 5 s forward, at most to the end. At or past the end it wraps to zero. Without a
        /// duration (nothing open yet, or a live stream) it does nothing.
        /// </summary>
        private void NextFiveMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                if (media.NaturalDuration == null) return;
                var currentPoint = media.Position.TotalSeconds;
                var totalPoint = media.NaturalDuration.Value.TotalSeconds;
                // For example at 118 s of 120 s it goes to 120 s; at 120 s it goes back to 0.
                media.Position = currentPoint >= totalPoint ? TimeSpan.Zero : TimeSpan.FromSeconds(Math.Min(currentPoint + 5, totalPoint));
            });
        }

        /// <summary>
        /// Rewinds 5 s while paused and resumes after 500 ms. Within the first 5 s it goes back to
        /// the start.
        /// </summary>
        private void PreviousFiveMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Invoke returns once the async lambda reaches its first await, so the handler
            // finishes before the seek and the resumed play.
            Dispatcher.Invoke(async () =>
            {
                await media.Pause();
                var currentPoint = media.Position.TotalSeconds;
                // For example 3.2 s goes to 0 and 12 s goes to 7 s.
                media.Position = currentPoint <= 5 ? TimeSpan.Zero : TimeSpan.FromSeconds(currentPoint - 5);
                await Task.Delay(500);
                // Play is called after the 500 ms wait whether or not the media was playing before
                // the click.
                await media.Play();
            });
        }

        /// <summary>
        /// Steps to the next sentence when sentence mode is on for a supporting player, otherwise
        /// to the next playlist item by selecting it in lvContentList, which raises
        /// NextPlayChanged. e is null when MediaPlayerEnded calls it; in playlist mode that caller
        /// has already checked that a next item exists.
        /// </summary>
        private async void NextMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsSupportSentenceLoop && isSentenceLoop)
            {
                // With codes 0, 3200 and 7800, senIndex 2 is the last sentence and stops here with
                // the no-next-sentence notice.
                if (senIndex >= SentenceTimeCodeList.Count() - 1)
                {
                    vm?.NotifyInfo("没有下一句了");
                    return;
                }
                senIndex += 1;
                if (senIndex > -1)
                {
                    // The long cast drops any fraction of a millisecond before seeking; for
                    // example moving from senIndex 1 to 2 seeks to 7.8 s.
                    var pos = (long)SentenceTimeCodeList.ElementAt(senIndex);
                    media.Position = TimeSpan.FromMilliseconds(pos);
                    await Task.Delay(200);
                    await media.Play();
                }
                CurrentPlaySentenceChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = senIndex > -1 ? senIndex : SentenceTimeCodeList.Count() - 1 });
            }
            else
            {
                isReRandom = false;
                var index = ContentPlayList?.FindIndex(p => p.MediaId == MediaId) ?? -1;
                if (playType == 1)
                {
                    // Example: with randomPlayIndexList 2, 0, 3, 1 and the current item at index
                    // 0, the position is 1 and the next index is 3; from index 1, the last entry,
                    // it wraps to 2. A current item missing from the list keeps index unchanged,
                    // so the selection does not change and nothing new plays.
                    var randomPosition = randomPlayIndexList?.FindIndex(p => p == index) ?? -1;
                    if (randomPosition > -1)
                    {
                        index = randomPosition >= randomPlayIndexList.Count - 1 ? randomPlayIndexList[0] : randomPlayIndexList[++randomPosition];
                    }
                }
                else if (playType == 2)
                {
                    // Repeat rule: stops and rewinds, then PlayPauseMouseLeftButtonUp reopens
                    // MediaPlayUrl if it finds the media in a Close, Stop or Manual state; index
                    // is left unchanged, so the selection below changes nothing.
                    await media.Stop();
                    await Task.Delay(200);
                    media.Position = TimeSpan.Zero;
                    PlayPauseMouseLeftButtonUp(imgPlayPause, null);
                }
                else
                {
                    // On a click, a current item missing from the list or already last shows the
                    // no-next-item notice; without an event, as from MediaPlayerEnded, the check
                    // is skipped.
                    if (e != null && (index <= -1 || index >= ContentPlayList?.Count() - 1))
                    {
                        vm?.NotifyInfo("没有下一篇了");
                        return;
                    }
                    ++index;
                }
                // Setting the selection hands over to ContentListSelectionChanged, which raises
                // NextPlayChanged; assigning the index already selected raises no change.
                lvContentList.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Mirror of NextMouseLeftButtonUp for the previous sentence or item; in playlist mode it
        /// always steps back in list order, with no random or repeat rule.
        /// </summary>
        private async void PreviousMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsSupportSentenceLoop && isSentenceLoop)
            {
                // senIndex 0 is the first sentence, so there is no earlier one to seek to.
                if (senIndex < 1)
                {
                    vm?.NotifyInfo("没有上一句了");
                    return;
                }
                senIndex -= 1;
                var pos = (long)SentenceTimeCodeList.ElementAt(senIndex);
                media.Position = TimeSpan.FromMilliseconds(pos);
                await Task.Delay(200);
                await media.Play();
                CurrentPlaySentenceChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = senIndex });
            }
            else
            {
                var index = ContentPlayList?.FindIndex(p => p.MediaId == MediaId) ?? -1;
                // A click at the first item, or with the current item not in the list, shows the
                // no-previous-item notice.
                if (e != null && index <= 0)
                {
                    vm?.NotifyInfo("没有上一篇了");
                    return;
                }
                lvContentList.SelectedIndex = --index;
            }
        }

        /// <summary>
        /// Acts on the media's current state: Play pauses, Pause resumes, and Close, Stop or Manual
        /// reopen MediaPlayUrl; other states are ignored. Each path publishes the audio storyboard
        /// message, with IsPlayAudio set to true only when resuming or reopening in modes 3 to 5
        /// and left unset when pausing.
        /// </summary>
        private async void PlayPauseMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (media.MediaState == MediaPlaybackState.Play)
            {
                await media.Pause();
                await vm?.EventAggregator.PublishOnUIThreadAsync(new HomeMessageTran { MessageType = HomeMessageType.IsPlayAudioStoryboard });
            }
            else if (media.MediaState == MediaPlaybackState.Pause)
            {
                await media.Play();
                await vm?.EventAggregator.PublishOnUIThreadAsync(new HomeMessageTran { MessageType = HomeMessageType.IsPlayAudioStoryboard, IsPlayAudio = new[] { 3, 4, 5 }.Contains(OperateType) });
            }
            else if (new[] { MediaPlaybackState.Close, MediaPlaybackState.Stop, MediaPlaybackState.Manual }.Contains(media.MediaState))
            {
                if (!string.IsNullOrEmpty(MediaPlayUrl))
                {
                    SetStateInfo("Init");
                    gdOpMask.Visibility = Visibility.Visible;
                    // Not awaited, so the storyboard message below goes out before the load
                    // finishes; SetMediaPlay catches its own errors and lifts the mask on failure.
                    SetMediaPlay(true);
                    await vm?.EventAggregator.PublishOnUIThreadAsync(new HomeMessageTran { MessageType = HomeMessageType.IsPlayAudioStoryboard, IsPlayAudio = new[] { 3, 4, 5 }.Contains(OperateType) });
                }
            }
        }

        /// <summary>
        /// Only flips the flag, the visual state and the notice; turning it on does not seek, so
        /// the current sentence loops from the next time playback passes its end.
        /// </summary>
        private void SentenceLoopMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isSentenceLoop = !isSentenceLoop;
            SetStateInfo(isSentenceLoop ? "SentenceLoop" : "UnSentenceLoop");
            vm?.NotifyInfo("单句循环已" + (isSentenceLoop ? "开启" : "关闭"));
        }

        /// <summary>
        /// Video modes only. WPF raises this for both presses of a double click, the second with
        /// ClickCount 2: in full screen the first press starts the click timer and the second
        /// cancels it before it fires, then toggles full screen. A lone press in full screen
        /// therefore toggles the bars once the timer runs out.
        /// </summary>
        private void MediaPlayerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (new[] { 0, 1, 2 }.Contains(OperateType))
            {
                e.Handled = true;
                if (e.ClickCount == 2)
                {
                    // Double clicks before anything has opened, or after the media stopped, are
                    // ignored.
                    if (new[] { MediaPlaybackState.Play, MediaPlaybackState.Pause }.Contains(media.MediaState))
                    {
                        TimeKeepingClickOp(true);
                        FullScreenMouseLeftButtonUp(imgFullScreen, e);
                        if (!isFull)
                        {
                            // Back in windowed mode the bar timer is stopped and hidden bars are
                            // shown again, so they stay visible outside full screen.
                            TimeKeepingTopBottom(true);
                            if (!isShowTopBottom)
                            {
                                BeginStoryBoard("ShowTopBottom");
                                isShowTopBottom = true;
                            }
                        }
                    }
                }
                else if (isFull)
                {
                    TimeKeepingClickOp();
                }
            }
        }

        #endregion

        #region MediaElement Event

        /// <summary>
        /// Moves to the UI thread before touching controls. Play removes the loading and content
        /// masks and, if closing was asked meanwhile, closes the player; Pause only switches the
        /// visual state; other states leave the view as it is.
        /// </summary>
        private void MediaPlayerStateChanged(object sender, MediaStateChangedEventArgs e)
        {
            Dispatcher.Invoke(async () =>
            {
                switch (e.MediaState)
                {
                    case MediaPlaybackState.Play:
                        gdOpMask.Visibility = Visibility.Collapsed;
                        gdContentMask.Visibility = Visibility.Collapsed;
                        SetStateInfo("Play");
                        if (IsClosePlayer)
                        {
                            await CloseInfo();
                        }
                        break;

                    case MediaPlaybackState.Pause:
                        SetStateInfo("Pause");
                        break;
                }
            });
        }

        /// <summary>
        /// Only a .swf extension, in that exact lower case, gets the wrong-format notice; every
        /// failure stops the audio storyboard, lifts the masks and shows the Pause state.
        /// </summary>
        private async void MediaPlayerFailed(object sender, MediaFailedEventArgs e)
        {
            if (new[] { ".swf" }.Contains(System.IO.Path.GetExtension(MediaPlayUrl)))
            {
                vm?.NotifyInfo("播放格式错误");
            }
            await vm?.EventAggregator.PublishOnUIThreadAsync(new HomeMessageTran { MessageType = HomeMessageType.IsPlayAudioStoryboard });
            Dispatcher.Invoke(() =>
            {
                gdOpMask.Visibility = Visibility.Collapsed;
                gdContentMask.Visibility = Visibility.Collapsed;
                SetStateInfo("Pause");
            });
        }

        /// <summary>
        /// In sentence mode it replays the current sentence: senIndex is stepped back one and
        /// NextMouseLeftButtonUp steps it forward again and seeks there. For example senIndex 3
        /// becomes 2, then Next moves to 3 and seeks to its code; senIndex 0 becomes -1, is set to
        /// Count minus 2, and Next moves to the last sentence.
        /// </summary>
        private void MediaPlayerEnded(object sender, EventArgs e)
        {
            Dispatcher.Invoke(async () =>
            {
                SetStateInfo("Pause");
                SetProgressText(TimeSpan.Zero);
                if (IsSupportSentenceLoop && isSentenceLoop)
                {
                    senIndex -= 1;
                    if (senIndex < 0) senIndex = SentenceTimeCodeList.Count() - 2;
                    NextMouseLeftButtonUp(sender, null);
                    return;
                }
                // The end-of-list check uses list position, not the random order, so in playType 1
                // playback stops when the item at the last list position ends. The stop path
                // rewinds, resets the sentence to 0 and covers the content with gdContentMask.
                var index = ContentPlayList?.FindIndex(p => p.MediaId == MediaId) ?? -1;
                if (index == -1 || index >= ContentPlayList?.Count() - 1)
                {
                    await media.Stop();
                    media.Position = TimeSpan.Zero;
                    vm?.EventAggregator.PublishOnUIThreadAsync(new HomeMessageTran { MessageType = HomeMessageType.IsPlayAudioStoryboard });
                    CurrentPlaySentenceChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = 0 });
                    SetProgressText(TimeSpan.Zero);
                    gdContentMask.Visibility = Visibility.Visible;
                }
                else
                {
                    // The null event lets NextMouseLeftButtonUp skip its click-only boundary
                    // notice.
                    NextMouseLeftButtonUp(imgNext, null);
                }
            });
        }

        /// <summary>
        /// Ignored while isStartMove is set or the media is not playing. When the position passes
        /// the next sentence's start, sentence mode seeks back to the current start, otherwise
        /// senIndex moves one step and the event is raised. Example with codes 0, 3200 and 7800: at
        /// 3250 ms with senIndex 0, normal play moves to 1 and loop mode jumps back to 0 ms. The
        /// last sentence has no next start, so MediaPlayerEnded loops it instead.
        /// </summary>
        private void MediaPlayerPositionChanged(object sender, PositionChangedEventArgs e)
        {
            if (!isStartMove && media.MediaState == MediaPlaybackState.Play)
            {
                SetProgressText(e.Position);
                // At most one sentence step is taken per position report, so after a jump that
                // skips several sentences senIndex catches up over several reports.
                if (SentenceTimeCodeList?.Count() > 0 && senIndex < SentenceTimeCodeList.Count() - 1)
                {
                    if (e.Position.TotalMilliseconds > SentenceTimeCodeList.ElementAtOrDefault(senIndex + 1))
                    {
                        if (isSentenceLoop)
                        {
                            if (senIndex > -1)
                            {
                                media.Position = TimeSpan.FromMilliseconds(SentenceTimeCodeList.ElementAt(senIndex));
                            }
                        }
                        else
                        {
                            senIndex += 1;
                            CurrentPlaySentenceChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = senIndex < -1 ? SentenceTimeCodeList.Count() - 1 : senIndex < 0 ? 0 : senIndex });
                        }
                    }
                }
            }
        }

        private void MediaPlayerBufferingEnded(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                // Buffering is over, so the loader text is reset for the next start and the slider
                // mask lifted, which lets the slider handlers seek again.
                gdLoading.Visibility = Visibility.Collapsed;
                tbLoading.Text = "0%";
                sliderMask.Visibility = Visibility.Collapsed;
            });
        }

        private void MediaPlayerBufferingStarted(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
           {
               // Only video modes show the loader. The percentage is taken once when buffering
               // starts and not refreshed here; a progress of 0.456 shows 45%.
               if (new[] { 0, 1, 2 }.Contains(OperateType))
               {
                   gdLoading.Visibility = Visibility.Visible;
                   tbLoading.Text = $"{(int)(media.BufferingProgress * 100)}%";
               }
           });
        }

        private void MediaPlayerOpening(object sender, MediaOpeningEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                // The slider works in seconds, matching SetProgressText and the slider seek
                // handlers.
                sliderValue.Maximum = e.Info.Duration.TotalSeconds;
                // Minutes and Seconds are time components, so hours are dropped: a length of
                // 1:05:30 shows as 05:30.
                tbTotal.Text = $"{e.Info.Duration.Minutes:D2}:{e.Info.Duration.Seconds:D2}";
                // Outside sentence mode the index restarts at 0 on each open; in sentence mode it
                // keeps the value SetMediaPlay or the sentence handlers set.
                if (!IsSupportSentenceLoop || !isSentenceLoop) senIndex = 0;
            });
        }

        private void DownloadProgressChanged(object sender, int e)
        {
            Dispatcher.Invoke(() =>
            {
            });
        }

        /// <summary>
        /// Acts only while sliderMask is collapsed. Clears isStartMove, seeks to the thumb's
        /// seconds and resumes play after 100 ms, even if the media was paused before the drag,
        /// since the press handler paused it.
        /// </summary>
        private async void SliderValuePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sliderMask.Visibility == Visibility.Collapsed)
            {
                isStartMove = false;
                var value = (sender as SCSlider).Value;
                await media.Seek(TimeSpan.FromSeconds(value));
                await Task.Delay(100);
                await media.Play();
            }
        }

        /// <summary>
        /// While dragging, the time text follows the thumb instead of playback.
        /// </summary>
        private void SliderValuePreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (isStartMove)
            {
                var ts = TimeSpan.FromSeconds(sliderValue.Value);
                tbCurrent.Text = $"{ts.Minutes:D2}:{ts.Seconds:D2}";
            }
        }

        /// <summary>
        /// Pausing and setting isStartMove keep position reports from moving the thumb while it is
        /// held.
        /// </summary>
        private async void SliderValuePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sliderMask.Visibility == Visibility.Collapsed)
            {
                isStartMove = true;
                await media.Pause();
            }
        }

        #endregion

        /// <summary>
        /// Page navigation is left to the view model.
        /// </summary>
        private async void ViewBackClick(object sender, RoutedEventArgs e)
        {
            await vm?.BackPage();
        }

        /// <summary>
        /// Skips the item already marked IsPlaying, so reselecting it raises nothing. A new choice
        /// turns sentence mode off, raises NextPlayChanged with its MediaId and moves the IsPlaying
        /// mark to it. The menu and masks close on every selection change.
        /// </summary>
        private async void ContentListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listView = sender as ListView;
            if (listView != null && listView.SelectedIndex > -1)
            {
                if (ContentPlayList?.Count() > 0 && !ContentPlayList.ElementAtOrDefault(listView.SelectedIndex).IsPlaying)
                {
                    if (isSentenceLoop)
                    {
                        isSentenceLoop = false;
                        SetStateInfo("UnSentenceLoop");
                    }
                    ContentPlayList?.ForEach(p => p.IsPlaying = false);
                    NextPlayChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = ContentPlayList.ElementAtOrDefault(listView.SelectedIndex).MediaId });
                    ContentPlayList.ElementAtOrDefault(listView.SelectedIndex).IsPlaying = true;
                }
            }
            MaskMouseLeftButtonUp(gdOpMask, null);
        }

        #region BaseMethod

        /// <summary>
        /// Runs on each Loaded: a new cancellation source, the DataContext as view model, and
        /// bindings from the content presenter and title to this control's own properties with
        /// Source set to this. Events are then detached and attached, and the saved font, subtitle
        /// and speed choices are replayed through the menu handlers with a null event, which also
        /// raises FontSizeChanged and SubtitlesChanged to the host.
        /// </summary>
        private void SolnoRoAudioVideoPlayerLoaded(object sender, RoutedEventArgs e)
        {
            cts = new CancellationTokenSource();
            vm = DataContext as ViewModelBase;
            cpContent.SetBinding(ContentPresenter.ContentProperty, new Binding { Source = this, Path = new PropertyPath(nameof(MediaContent)) });
            cpContent.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding { Source = this, Path = new PropertyPath(nameof(MediaContentTemplate)) });
            cpContent.SetBinding(ContentPresenter.ContentTemplateSelectorProperty, new Binding { Source = this, Path = new PropertyPath(nameof(MediaContentTemplateSelector)) });
            tbTopTitle.SetBinding(TextBlock.TextProperty, new Binding { Source = this, Path = new PropertyPath(nameof(MediaName)) });
            // Detaching first keeps a second Loaded from adding each handler twice.
            RemoveControlEvent();
            AddControlEvent();
            MenuFontMouseLeftButtonUp(AppConfigDataInfo.AudioContentFontSize == 24 ? bdFont24 : AppConfigDataInfo.AudioContentFontSize == 22 ? bdFont22 : AppConfigDataInfo.AudioContentFontSize == 16 ? bdFont16 : bdFont18, null);
            // AudioContentShowType 1, 2 and 3 select bdEn, bdCn and bdNo; any other value selects
            // both languages.
            MenuSubtitlesMouseLeftButtonUp(AppConfigDataInfo.AudioContentShowType == 1 ? bdEn : AppConfigDataInfo.AudioContentShowType == 2 ? bdCn : AppConfigDataInfo.AudioContentShowType == 3 ? bdNo : bdCnEn, null);
            // 0.6, 0.8 and 1.4 select their borders; any other stored speed, such as 1.2, selects
            // bdSpeed10, so 1.0 is applied and saved in its place.
            MenuSpeedMouseLeftButtonUp(AppConfigDataInfo.AudioContentSpeed == 0.6 ? bdSpeed06 : AppConfigDataInfo.AudioContentSpeed == 0.8 ? bdSpeed08 : AppConfigDataInfo.AudioContentSpeed == 1.4 ? bdSpeed14 : bdSpeed10, null);
            // A closed media element shows the Init state; one already open keeps its state.
            if (media.MediaState == MediaPlaybackState.Close)
            {
                SetStateInfo("Init");
            }
        }

        /// <summary>
        /// 是否鼠标位置改变
        /// </summary>
        /// <returns></returns>
        private bool IsMouseMoved()
        {
            var p = Common.GetMousePoint();
            if (p == mousePosition)
            {
                return false;
            }
            // Storing the new point makes each call report movement since the previous call, not
            // since full screen was entered.
            mousePosition = p;
            return true;
        }

        /// <summary>
        /// Close stops the timer, clears isHide and, in video modes, tells the host to show the
        /// cursor. Open starts one timer in video modes if none runs. Each tick either resets the
        /// still count on movement or counts a still tick, until ten in a row hide the cursor once.
        /// </summary>
        private async void TimeKeepingCursor(bool isClose = false)
        {
            if (isClose)
            {
                cursorTimer?.Stop();
                cursorTimer = null;
                isHide = false;
                if (new[] { 0, 1, 2 }.Contains(OperateType))
                {
                    await vm.EventAggregator.PublishOnUIThreadAsync(new MainMessageTran { MessageType = MainMessageType.CursorHide, IsHideCursor = false });
                }
            }
            else
            {
                if (new[] { 0, 1, 2 }.Contains(OperateType) && cursorTimer == null)
                {
                    cursorTimer = CommonHelper.CreateTimeKeeping(async () =>
                    {
                        if (IsMouseMoved())
                        {
                            checkCount = 0;
                            // Movement after both bars and cursor were hidden in full screen
                            // starts the click timer, whose run shows the bars and, through
                            // TimeKeepingClickOp(true), the cursor.
                            if (isFull && !isShowTopBottom && isHide)
                            {
                                TimeKeepingClickOp();
                            }
                        }
                        else
                        {
                            if (!isHide)
                            {
                                checkCount++;
                                if (checkCount == 10)
                                {
                                    checkCount = 0;
                                    // isHide stops further counting until the cursor timer is
                                    // closed, which resets it.
                                    isHide = true;
                                    await vm.EventAggregator.PublishOnUIThreadAsync(new MainMessageTran { MessageType = MainMessageType.CursorHide, IsHideCursor = true });
                                }
                            }
                        }
                    }, 1, false);
                }
            }
        }

        /// <summary>
        /// Only one bar timer exists at a time; another open call while it runs does not restart
        /// it. On firing it hides the bars even if they are already hidden, then stops and clears
        /// itself so the next open can start a new one.
        /// </summary>
        private void TimeKeepingTopBottom(bool isClose = false)
        {
            if (isClose)
            {
                contentTimer?.Stop();
                contentTimer = null;
            }
            else
            {
                if (contentTimer == null)
                {
                    contentTimer = CommonHelper.CreateTimeKeeping(() =>
                    {
                        isShowTopBottom = false;
                        BeginStoryBoard("HideTopBottom");
                        contentTimer?.Stop();
                        contentTimer = null;
                    }, 8, true);
                }
            }
        }

        /// <summary>
        /// Single-click handling in full screen. Close stops the click, bar and cursor timers. Open
        /// starts the click timer once; when it fires it stops all three, flips the bars with the
        /// matching storyboard and restarts the bar and cursor timers, so bars a click brought back
        /// hide again when the bar timer fires.
        /// </summary>
        private void TimeKeepingClickOp(bool isClose = false)
        {
            if (isClose)
            {
                clickOpTimer?.Stop();
                clickOpTimer = null;
                TimeKeepingTopBottom(true);
                TimeKeepingCursor(true);
            }
            else
            {
                if (clickOpTimer == null)
                {
                    clickOpTimer = CommonHelper.CreateTimeKeeping(() =>
                    {
                        TimeKeepingClickOp(true);
                        BeginStoryBoard(isShowTopBottom ? "HideTopBottom" : "ShowTopBottom");
                        isShowTopBottom = !isShowTopBottom;
                        TimeKeepingTopBottom(false);
                        TimeKeepingCursor(false);
                    }, 0.2, true);
                }
            }
        }

        private void StopStoryBoard(string key)
        {
            ((Storyboard)Resources[key]).Stop();
        }

        /// <summary>
        /// The key must name a Storyboard in this control's resources; ShowTopBottom and
        /// HideTopBottom are the keys used.
        /// </summary>
        private void BeginStoryBoard(string key)
        {
            ((Storyboard)Resources[key]).Begin();
        }

        /// <summary>
        /// Removes the decrypted temp copy, for example Temp/a42 under the application folder for
        /// MediaId 42 in modes 3 to 5. It builds the same path as oPath in SetMediaPlay, so both
        /// must change together. Delete errors, such as a missing Temp folder, are ignored.
        /// </summary>
        private void DeleteTempArticle()
        {
            var tempPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", $"{(new[] { 3, 4, 5 }.Contains(OperateType) ? "a" : "v")}{MediaId}");
            try
            {
                System.IO.File.Delete(tempPath);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Tears playback down in a fixed order: the media is closed and disposed before its
        /// streams, the token is cancelled, handlers are detached, the host gets the audio
        /// storyboard stop message, and GetTotalMemory(true) forces a full collection. Any
        /// exception ends the sequence silently and leaves the later steps undone.
        /// </summary>
        private async Task CloseInfo()
        {
            try
            {
                await media.Close();
                media.Dispose();
                cts.Cancel();
                RemoveControlEvent();
                playStream?.Close();
                playStream = null;
                if (httpLoadStream != null)
                {
                    httpLoadStream.CloseStream();
                    httpLoadStream.DownloadProgressChanged -= DownloadProgressChanged;
                }
                await vm?.EventAggregator.PublishOnUIThreadAsync(new HomeMessageTran { MessageType = HomeMessageType.IsPlayAudioStoryboard });
                GC.GetTotalMemory(true);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Drives both the slider, in seconds, and the mm:ss text; hours are dropped as in
        /// MediaPlayerOpening.
        /// </summary>
        private void SetProgressText(TimeSpan ts)
        {
            sliderValue.Value = ts.TotalSeconds;
            tbCurrent.Text = $"{ts.Minutes:D2}:{ts.Seconds:D2}";
        }

        private void RePlayStream()
        {
            if (playStream != null)
            {
                playStream.Seek(0, System.IO.SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Probes MediaPlayUrl with a throwaway FFME element and reports whether its metadata has a
        /// key named kei or a value containing it. The flag is read after Open is awaited, so it
        /// reflects only what MediaOpening set by then; an open that throws, or a media without
        /// metadata, gives false.
        /// </summary>
        private async Task<bool> CheckIsWantDecrypt()
        {
            var isDecrypt = false;
            try
            {
                // A separate element keeps the probe from changing the state or events of the
                // visible media.
                var me = new Unosquare.FFME.MediaElement();
                me.MediaOpening += async (se, args) =>
                {
                    if (args?.Info?.Metadata?.Count > 0)
                    {
                        // Any number of metadata values may contain "kei"; one is enough.
                        isDecrypt = args.Info.Metadata.ContainsKey("kei") || args.Info.Metadata.Values.Any(p => p.Contains("kei"));
                    }
                    // The probe element closes and disposes itself inside the handler once the
                    // metadata is read.
                    await me.Close();
                    me.Dispose();
                    me = null;
                };
                await me.Open(new Uri(MediaPlayUrl, UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {

            }
            return isDecrypt;
        }

        /// <summary>
        /// Opens the current MediaPlayUrl. It prefers a downloaded local file, which is decrypted
        /// to a temp copy and played from that copy. Otherwise it streams the URL, either through
        /// HttpLoadStream when the probe found the "kei" metadata marker or straight from the URL.
        /// A failed decrypt or open takes the loading mask away and tells the user.
        /// </summary>
        private async Task SetMediaPlay(bool isRePlay = false)
        {
            try
            {
                // The current media is closed before its streams are released and before the probe
                // runs.
                await media.Close();
                inputStream = null;
                // The previous lesson's network stream goes with its media, and its progress
                // handler is detached.
                playStream?.Close();
                playStream = null;
                if (httpLoadStream != null)
                {
                    httpLoadStream.CloseStream();
                    httpLoadStream.DownloadProgressChanged -= DownloadProgressChanged;
                }
                // A new load starts at sentence 0, tells the host, then shows the Init state.
                senIndex = 0;
                CurrentPlaySentenceChanged?.Invoke(this, new SolnoroBaseEventArgs { IntValue = 0 });
                SetStateInfo("Init");
                // The probe runs for every load, including downloaded files and .m3u8 addresses,
                // though only the network stream branch uses its result.
                isMediaDecry = await CheckIsWantDecrypt();
                // Closing requested while probing stops the load before anything is opened.
                if (IsClosePlayer) return;
                sliderValue.Value = 0;
                tbCurrent.Text = "00:00";
                // An empty URL ends here with the address-error notice, after the probe has
                // already run.
                if (string.IsNullOrEmpty(MediaPlayUrl))
                {
                    vm?.NotifyInfo("播放地址错误");
                    return;
                }
                // Modes 3 to 5 start the host's audio storyboard before the open.
                if (new[] { 3, 4, 5 }.Contains(OperateType))
                {
                    await vm?.EventAggregator.PublishOnUIThreadAsync(new HomeMessageTran { MessageType = HomeMessageType.IsPlayAudioStoryboard, IsPlayAudio = true });
                }
                // Downloaded copy path, for example DownloadDirectory/Audio/42.mp3 for MediaId 42
                // in mode 3, or Video/42.mp4 in video modes.
                var path = System.IO.Path.Combine(AppConfigDataInfo.DownloadDirectory, new[] { 3, 4, 5 }.Contains(OperateType) ? "Audio" : "Video", $"{MediaId}{(new[] { 3, 4, 5 }.Contains(OperateType) ? ".mp3" : ".mp4")}");
                if (System.IO.File.Exists(path))
                {
                    // The old temp copy is removed first, so the decrypt writes a fresh one at the
                    // same path.
                    DeleteTempArticle();
                    var oPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", $"{(new[] { 3, 4, 5 }.Contains(OperateType) ? "a" : "v")}{MediaId}");
                    // Decrypts on a pool thread with cts.Token; a token cancelled before the task
                    // starts makes this await throw into the catch below.
                    await Task.Run(() => Common.DecryptFile(path, oPath), cts.Token);
                    inputStream = new MediaInputStream(oPath);
                    await media.Open(inputStream);
                    await media.Play();
                }
                else
                {
                    // Any address containing .m3u8 anywhere, not only as its extension, goes
                    // straight to a direct open and ignores the probe result.
                    if (MediaPlayUrl.Contains(".m3u8") == false)
                    {
                        // The stream path is taken only when the probe found the marker and the
                        // media reports Close or Stop at this point.
                        if (new[] { MediaPlaybackState.Close, MediaPlaybackState.Stop }.Contains(media.MediaState) && isMediaDecry)
                        {
                            if (IsClosePlayer) return;
                            // httpLoadStream is kept in a field so CloseInfo, or the next
                            // SetMediaPlay, can close its stream and detach DownloadProgressChanged.
                            httpLoadStream = await HttpLoadStream.CreateHttpVideo(MediaPlayUrl);
                            httpLoadStream.DownloadProgressChanged += DownloadProgressChanged;
                            playStream = await httpLoadStream.GetMediaStream();
                            // A null stream from httpLoadStream falls back to opening the URL
                            // directly, using the same extension rule as the other branches.
                            if (playStream != null)
                            {
                                // Rewound before wrapping, so the media reads the stream from its
                                // start.
                                playStream.Seek(0, System.IO.SeekOrigin.Begin);
                                inputStream = new MediaInputStream(playStream, MediaPlayUrl);
                                await media.Open(inputStream);
                                await media.Play();
                            }
                            else
                            {
                                var mUrl = new Uri(MediaPlayUrl, UriKind.RelativeOrAbsolute);
                                // Extensions outside mp3, mp4, m3u8 and m3u are replaced with
                                // ".mp3"; an address without one is opened as it is. For example,
                                // "…/x.aac" becomes "…/x.mp3". The check
                                // lowercases the extension, but Replace uses the original casing,
                                // so only the first matching substring is swapped.
                                if (new[] { ".mp3", ".mp4", ".m3u8", ".m3u", "" }.Contains(System.IO.Path.GetExtension(MediaPlayUrl.ToLower())) == false)
                                {
                                    mUrl = new Uri(MediaPlayUrl.Replace(System.IO.Path.GetExtension(MediaPlayUrl), ".mp3"), UriKind.RelativeOrAbsolute);
                                }
                                await media.Open(mUrl);
                                // Each URL branch waits 200 ms between a completed Open and Play.
                                await Task.Delay(200);
                                await media.Play();
                            }
                        }
                        else
                        {
                            // Without the marker, or in any other state, the URL is opened
                            // directly with the same extension rule.
                            if (IsClosePlayer) return;
                            var mUrl = new Uri(MediaPlayUrl, UriKind.RelativeOrAbsolute);
                            if (new[] { ".mp3", ".mp4", ".m3u8", ".m3u", "" }.Contains(System.IO.Path.GetExtension(MediaPlayUrl.ToLower())) == false)
                            {
                                mUrl = new Uri(MediaPlayUrl.Replace(System.IO.Path.GetExtension(MediaPlayUrl), ".mp3"), UriKind.RelativeOrAbsolute);
                            }
                            await media.Open(mUrl);
                            await Task.Delay(200);
                            await media.Play();
                        }
                    }
                    else
                    {
                        var mUrl = new Uri(MediaPlayUrl, UriKind.RelativeOrAbsolute);
                        // The extension rule still runs here; an address whose extension is
                        // exactly .m3u8 is kept as it is.
                        if (new[] { ".mp3", ".mp4", ".m3u8", ".m3u", "" }.Contains(System.IO.Path.GetExtension(MediaPlayUrl.ToLower())) == false)
                        {
                            mUrl = new Uri(MediaPlayUrl.Replace(System.IO.Path.GetExtension(MediaPlayUrl), ".mp3"), UriKind.RelativeOrAbsolute);
                        }
                        await media.Open(mUrl);
                        await Task.Delay(200);
                        await media.Play();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including a cancelled decrypt, takes the loading mask away.
                gdOpMask.Visibility = Visibility.Collapsed;
                // A player being closed cancels the decrypt; that is not a failure to report.
                if (!IsClosePlayer)
                {
                    vm?.NotifyInfo("播放失败");
                }
            }
        }

        /// <summary>
        /// Detaches every handler AddControlEvent attaches; removing a handler that is not attached
        /// has no effect, so this can run before the first AddControlEvent. The two lists must
        /// match handler for handler, or a handler would stay attached after CloseInfo or be
        /// doubled on a second Loaded.
        /// </summary>
        public void RemoveControlEvent()
        {
            #region MediaElement Event

            media.MediaOpening -= MediaPlayerOpening;
            media.BufferingStarted -= MediaPlayerBufferingStarted;
            media.BufferingEnded -= MediaPlayerBufferingEnded;
            media.PositionChanged -= MediaPlayerPositionChanged;
            media.MediaEnded -= MediaPlayerEnded;
            media.MediaFailed -= MediaPlayerFailed;
            media.MediaStateChanged -= MediaPlayerStateChanged;

            #endregion MediaElement Event

            gdMediaMask.MouseLeftButtonDown -= MediaPlayerMouseLeftButtonDown;
            lvContentList.SelectionChanged -= ContentListSelectionChanged;
            btnBack.Click -= ViewBackClick;
            #region Slider control

            sliderValue.SCPreviewMouseLeftButtonDown -= SliderValuePreviewMouseLeftButtonDown;
            sliderValue.PreviewMouseLeftButtonUp -= SliderValuePreviewMouseLeftButtonUp;
            sliderValue.PreviewMouseMove -= SliderValuePreviewMouseMove;

            #endregion Slider control

            #region Control Click

            imgSentenceLoop.MouseLeftButtonUp -= SentenceLoopMouseLeftButtonUp;
            imgPlayPause.MouseLeftButtonUp -= PlayPauseMouseLeftButtonUp;
            imgPrev.MouseLeftButtonUp -= PreviousMouseLeftButtonUp;
            imgNext.MouseLeftButtonUp -= NextMouseLeftButtonUp;
            // The sentence buttons share the item handlers; which step they take depends on
            // isSentenceLoop and IsSupportSentenceLoop, not on the button pressed.
            imgPrevSen.MouseLeftButtonUp -= PreviousMouseLeftButtonUp;
            imgNextSen.MouseLeftButtonUp -= NextMouseLeftButtonUp;
            gdPrevFive.MouseLeftButtonUp -= PreviousFiveMouseLeftButtonUp;
            gdNextFive.MouseLeftButtonUp -= NextFiveMouseLeftButtonUp;
            imgMenu.MouseLeftButtonUp -= MenuMouseLeftButtonUp;
            imgFullScreen.MouseLeftButtonUp -= FullScreenMouseLeftButtonUp;

            #endregion Control Click

            #region Content Mask Click

            gdContentMask.MouseLeftButtonUp -= ContentMaskMouseLeftButtonUp;

            #endregion Content Mask Click

            #region Menu

            gdMenuOp.MouseLeftButtonUp -= MaskMouseLeftButtonUp;
            bdMenu.MouseLeftButtonUp -= BorderMenuMouseLeftButtonUp;
            imgMenuClose.MouseLeftButtonUp -= MenuCloseMouseLeftButtonUp;
            bdFont16.MouseLeftButtonUp -= MenuFontMouseLeftButtonUp;
            bdFont18.MouseLeftButtonUp -= MenuFontMouseLeftButtonUp;
            bdFont22.MouseLeftButtonUp -= MenuFontMouseLeftButtonUp;
            bdFont24.MouseLeftButtonUp -= MenuFontMouseLeftButtonUp;
            bdCn.MouseLeftButtonUp -= MenuSubtitlesMouseLeftButtonUp;
            bdEn.MouseLeftButtonUp -= MenuSubtitlesMouseLeftButtonUp;
            bdCnEn.MouseLeftButtonUp -= MenuSubtitlesMouseLeftButtonUp;
            bdNo.MouseLeftButtonUp -= MenuSubtitlesMouseLeftButtonUp;
            bdSpeed06.MouseLeftButtonUp -= MenuSpeedMouseLeftButtonUp;
            bdSpeed08.MouseLeftButtonUp -= MenuSpeedMouseLeftButtonUp;
            bdSpeed10.MouseLeftButtonUp -= MenuSpeedMouseLeftButtonUp;
            bdSpeed14.MouseLeftButtonUp -= MenuSpeedMouseLeftButtonUp;
            bdDir.MouseLeftButtonUp -= MenuPlayListMouseLeftButtonUp;
            gdDirInfo.MouseLeftButtonUp -= MaskMouseLeftButtonUp;
            bdDirInfo.MouseLeftButtonUp -= BorderMenuMouseLeftButtonUp;
            imgDirClose.MouseLeftButtonUp -= MenuCloseMouseLeftButtonUp;
            bdDown.MouseLeftButtonUp -= DownloadMouseLeftButtonUp;

            #endregion Menu
        }

        /// <summary>
        /// Adds without checking, so it must follow RemoveControlEvent as in the Loaded handler;
        /// two calls in a row make each handler run twice.
        /// </summary>
        public void AddControlEvent()
        {
            #region MediaElement Event

            media.MediaOpening += MediaPlayerOpening;
            media.BufferingStarted += MediaPlayerBufferingStarted;
            media.BufferingEnded += MediaPlayerBufferingEnded;
            media.PositionChanged += MediaPlayerPositionChanged;
            media.MediaEnded += MediaPlayerEnded;
            media.MediaFailed += MediaPlayerFailed;
            media.MediaStateChanged += MediaPlayerStateChanged;

            #endregion MediaElement Event

            gdMediaMask.MouseLeftButtonDown += MediaPlayerMouseLeftButtonDown;
            lvContentList.SelectionChanged += ContentListSelectionChanged;
            btnBack.Click += ViewBackClick;
            #region Slider control

            sliderValue.SCPreviewMouseLeftButtonDown += SliderValuePreviewMouseLeftButtonDown;
            sliderValue.PreviewMouseLeftButtonUp += SliderValuePreviewMouseLeftButtonUp;
            sliderValue.PreviewMouseMove += SliderValuePreviewMouseMove;

            #endregion Slider control

            #region Control Click
            imgSentenceLoop.MouseLeftButtonUp += SentenceLoopMouseLeftButtonUp;
            imgPlayPause.MouseLeftButtonUp += PlayPauseMouseLeftButtonUp;
            imgPrev.MouseLeftButtonUp += PreviousMouseLeftButtonUp;
            imgNext.MouseLeftButtonUp += NextMouseLeftButtonUp;
            imgPrevSen.MouseLeftButtonUp += PreviousMouseLeftButtonUp;
            imgNextSen.MouseLeftButtonUp += NextMouseLeftButtonUp;
            gdPrevFive.MouseLeftButtonUp += PreviousFiveMouseLeftButtonUp;
            gdNextFive.MouseLeftButtonUp += NextFiveMouseLeftButtonUp;
            imgMenu.MouseLeftButtonUp += MenuMouseLeftButtonUp;
            imgFullScreen.MouseLeftButtonUp += FullScreenMouseLeftButtonUp;

            #endregion Control Click

            #region Content Mask Click

            gdContentMask.MouseLeftButtonUp += ContentMaskMouseLeftButtonUp;

            #endregion Content Mask Click

            #region Menu

            // Clicks on the menu and directory overlays close them; the inner borders stop their
            // own clicks from bubbling up to these.
            gdMenuOp.MouseLeftButtonUp += MaskMouseLeftButtonUp;
            bdMenu.MouseLeftButtonUp += BorderMenuMouseLeftButtonUp;
            imgMenuClose.MouseLeftButtonUp += MenuCloseMouseLeftButtonUp;
            bdFont16.MouseLeftButtonUp += MenuFontMouseLeftButtonUp;
            bdFont18.MouseLeftButtonUp += MenuFontMouseLeftButtonUp;
            bdFont22.MouseLeftButtonUp += MenuFontMouseLeftButtonUp;
            bdFont24.MouseLeftButtonUp += MenuFontMouseLeftButtonUp;
            bdCn.MouseLeftButtonUp += MenuSubtitlesMouseLeftButtonUp;
            bdEn.MouseLeftButtonUp += MenuSubtitlesMouseLeftButtonUp;
            bdCnEn.MouseLeftButtonUp += MenuSubtitlesMouseLeftButtonUp;
            bdNo.MouseLeftButtonUp += MenuSubtitlesMouseLeftButtonUp;
            bdSpeed06.MouseLeftButtonUp += MenuSpeedMouseLeftButtonUp;
            bdSpeed08.MouseLeftButtonUp += MenuSpeedMouseLeftButtonUp;
            bdSpeed10.MouseLeftButtonUp += MenuSpeedMouseLeftButtonUp;
            bdSpeed14.MouseLeftButtonUp += MenuSpeedMouseLeftButtonUp;
            bdDir.MouseLeftButtonUp += MenuPlayListMouseLeftButtonUp;
            gdDirInfo.MouseLeftButtonUp += MaskMouseLeftButtonUp;
            bdDirInfo.MouseLeftButtonUp += BorderMenuMouseLeftButtonUp;
            imgDirClose.MouseLeftButtonUp += MenuCloseMouseLeftButtonUp;
            bdDown.MouseLeftButtonUp += DownloadMouseLeftButtonUp;

            #endregion Menu
        }
        #endregion

        /// <summary>
        /// 切换播放器的视觉状态(Init, Play, Pause, FullScreen, SentenceLoop ...)
        /// </summary>
        private void SetStateInfo(string stateName)
        {
            // State names used in this control are Init, Play, Pause, FullScreen, UnFullScreen,
            // SentenceLoop and UnSentenceLoop; GoToState returns false for a name with no matching
            // state, and the result is ignored.
            VisualStateManager.GoToState(this, stateName, true);
        }
    }
}
