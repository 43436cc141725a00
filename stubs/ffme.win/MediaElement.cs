// Stand-in for Unosquare.FFME (ffme.win): MediaElement. Written from NorvoZa's callers; not the
// real library's code. Playback is handed to WPF's own System.Windows.Controls.MediaElement, which
// this control hosts as its content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Unosquare.FFME.Common;
using WpfMediaElement = System.Windows.Controls.MediaElement;
using WpfMediaState = System.Windows.Controls.MediaState;

namespace Unosquare.FFME
{
    /// <summary>
    /// A media player control. Open, then Play/Pause/Stop/Seek, then Close. Its events are raised
    /// on the UI thread; its members are called there too.
    /// </summary>
    public class MediaElement : UserControl, IDisposable
    {
        private static readonly IReadOnlyDictionary<string, string> NoMetadata = new Dictionary<string, string>();

        private readonly WpfMediaElement player;
        private readonly DispatcherTimer positionTimer;
        private TaskCompletionSource<bool> opening;
        private MediaPlaybackState mediaState = MediaPlaybackState.Close;
        private TimeSpan lastPosition;
        private bool ended;
        private string tempFile;
        private Uri closedByUnload;

        public MediaElement()
        {
            player = new WpfMediaElement
            {
                LoadedBehavior = WpfMediaState.Manual,
                UnloadedBehavior = WpfMediaState.Manual,
            };
            player.MediaOpened += PlayerMediaOpened;
            player.MediaFailed += PlayerMediaFailed;
            player.MediaEnded += PlayerMediaEnded;
            player.BufferingStarted += (s, e) => BufferingStarted?.Invoke(this, EventArgs.Empty);
            player.BufferingEnded += (s, e) => BufferingEnded?.Invoke(this, EventArgs.Empty);
            Content = player;

            positionTimer = new DispatcherTimer(DispatcherPriority.Background, Dispatcher)
            {
                Interval = TimeSpan.FromMilliseconds(100),
            };
            positionTimer.Tick += (s, e) => ReportPosition();
            Unloaded += (s, e) => ApplyUnloadedBehavior();
            Loaded += (s, e) => ReopenClosedByUnload();
        }

        public event EventHandler<MediaOpeningEventArgs> MediaOpening;

        public event EventHandler<MediaFailedEventArgs> MediaFailed;

        public event EventHandler MediaEnded;

        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        public event EventHandler<MediaStateChangedEventArgs> MediaStateChanged;

        public event EventHandler BufferingStarted;

        public event EventHandler BufferingEnded;

        /// <summary>Set from XAML; the hosted WPF player is always driven manually.</summary>
        public MediaPlaybackState LoadedBehavior { get; set; } = MediaPlaybackState.Manual;

        /// <summary>What the player does when the control is unloaded; FFME's default closes the media (here opened again, stopped, when the control is loaded again).</summary>
        public MediaPlaybackState UnloadedBehavior { get; set; } = MediaPlaybackState.Close;

        public MediaPlaybackState MediaState
        {
            get { return mediaState; }
            private set
            {
                if (mediaState == value)
                    return;
                mediaState = value;
                MediaStateChanged?.Invoke(this, new MediaStateChangedEventArgs(value));
            }
        }

        /// <summary>The playback position; setting it seeks.</summary>
        public TimeSpan Position
        {
            get { return player.Position; }
            set
            {
                if (mediaState == MediaPlaybackState.Close)
                    return;
                ended = false;
                player.Position = value;
                ReportPosition();
            }
        }

        /// <summary>The length of the open media, or null when nothing is open or it has none.</summary>
        public TimeSpan? NaturalDuration
        {
            get
            {
                if (mediaState == MediaPlaybackState.Close || !player.NaturalDuration.HasTimeSpan)
                    return null;
                return player.NaturalDuration.TimeSpan;
            }
        }

        public double SpeedRatio
        {
            get { return player.SpeedRatio; }
            set { player.SpeedRatio = value; }
        }

        /// <summary>From 0 to 1.</summary>
        public double BufferingProgress => player.BufferingProgress;

        /// <summary>
        /// Closes what is open and opens the media at uri, without playing it. Raises MediaOpening
        /// once the media is open; the result is false when it fails or does not open in time.
        /// </summary>
        public Task<bool> Open(Uri uri)
        {
            CloseMedia();
            return OpenMedia(uri);
        }

        /// <summary>
        /// Closes what is open and opens the media that the stream reads: WPF plays only files and
        /// URLs, so the stream is first copied to a temporary file, removed on Close.
        /// </summary>
        public async Task<bool> Open(IMediaInputStream stream)
        {
            CloseMedia();
            string path;
            try
            {
                path = await Task.Run(() => CopyToTempFile(stream));
            }
            catch (Exception)
            {
                MediaFailed?.Invoke(this, new MediaFailedEventArgs());
                return false;
            }
            tempFile = path;
            return await OpenMedia(new Uri(path));
        }

        public Task<bool> Play()
        {
            if (mediaState == MediaPlaybackState.Close)
                return Task.FromResult(false);
            if (ended)
            {
                // Playing again after the end starts from the beginning.
                ended = false;
                player.Position = TimeSpan.Zero;
            }
            player.Play();
            MediaState = MediaPlaybackState.Play;
            positionTimer.Start();
            return Task.FromResult(true);
        }

        public Task<bool> Pause()
        {
            if (mediaState == MediaPlaybackState.Close)
                return Task.FromResult(false);
            player.Pause();
            positionTimer.Stop();
            MediaState = MediaPlaybackState.Pause;
            ReportPosition();
            return Task.FromResult(true);
        }

        /// <summary>Stops and goes back to the start; the media stays open.</summary>
        public Task<bool> Stop()
        {
            if (mediaState == MediaPlaybackState.Close)
                return Task.FromResult(false);
            ended = false;
            player.Stop();
            positionTimer.Stop();
            MediaState = MediaPlaybackState.Stop;
            ReportPosition();
            return Task.FromResult(true);
        }

        public Task<bool> Seek(TimeSpan position)
        {
            if (mediaState == MediaPlaybackState.Close)
                return Task.FromResult(false);
            Position = position;
            return Task.FromResult(true);
        }

        public Task<bool> Close()
        {
            CloseMedia();
            return Task.FromResult(true);
        }

        public void Dispose()
        {
            CloseMedia();
        }

        private void ApplyUnloadedBehavior()
        {
            // The players here set Manual or keep the default Close.
            if (UnloadedBehavior != MediaPlaybackState.Close)
                return;
            // The media is closed, and opened again when the control is shown again (a page that is
            // navigated back to keeps its source), so its file stays.
            var source = player.Source;
            var file = tempFile;
            tempFile = null;
            CloseMedia();
            tempFile = file;
            closedByUnload = source;
        }

        private void ReopenClosedByUnload()
        {
            var source = closedByUnload;
            closedByUnload = null;
            if (source != null && mediaState == MediaPlaybackState.Close)
                OpenMedia(source);
        }

        private Task<bool> OpenMedia(Uri uri)
        {
            var pending = new TaskCompletionSource<bool>();
            opening = pending;
            try
            {
                player.Source = uri;
                // A manual WPF player opens its source at the first Play or Pause; Pause opens it
                // without starting playback.
                player.Pause();
            }
            catch (Exception)
            {
                FailOpen();
            }
            return pending.Task;
        }

        private void PlayerMediaOpened(object sender, RoutedEventArgs e)
        {
            var pending = opening;
            if (pending == null)
                return;
            MediaState = MediaPlaybackState.Stop;
            var duration = player.NaturalDuration.HasTimeSpan ? player.NaturalDuration.TimeSpan : TimeSpan.Zero;
            MediaOpening?.Invoke(this, new MediaOpeningEventArgs(new MediaInfo(duration, NoMetadata)));
            // A MediaOpening handler may have closed the media already; then Close answered false.
            if (opening == pending)
                opening = null;
            pending.TrySetResult(true);
        }

        private void PlayerMediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            FailOpen();
        }

        private void FailOpen()
        {
            var pending = opening;
            CloseMedia();
            MediaFailed?.Invoke(this, new MediaFailedEventArgs());
            pending?.TrySetResult(false);
        }

        private void PlayerMediaEnded(object sender, RoutedEventArgs e)
        {
            positionTimer.Stop();
            ReportPosition();
            ended = true;
            player.Pause();
            MediaState = MediaPlaybackState.Pause;
            MediaEnded?.Invoke(this, EventArgs.Empty);
        }

        private void CloseMedia()
        {
            var pending = opening;
            opening = null;
            closedByUnload = null;
            positionTimer.Stop();
            ended = false;
            lastPosition = TimeSpan.Zero;
            if (player.Source != null)
            {
                player.Close();
                player.Source = null;
            }
            MediaState = MediaPlaybackState.Close;
            pending?.TrySetResult(false);
            DeleteTempFile();
        }

        private void ReportPosition()
        {
            var position = player.Position;
            if (position == lastPosition)
                return;
            lastPosition = position;
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(position));
        }

        private void DeleteTempFile()
        {
            var path = tempFile;
            tempFile = null;
            if (path == null)
                return;
            try
            {
                File.Delete(path);
            }
            catch (Exception)
            {
                // Still held by the player; left to the temp folder.
            }
        }

        private static string CopyToTempFile(IMediaInputStream stream)
        {
            if (stream.CanSeek)
                stream.Seek(0, SeekOrigin.Begin);

            var folder = Path.Combine(Path.GetTempPath(), "ffme-stand-in");
            Directory.CreateDirectory(folder);
            var buffer = new byte[81920];
            var path = Path.Combine(folder, Guid.NewGuid().ToString("N"));
            using (var file = File.Create(path))
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    file.Write(buffer, 0, read);
            }

            var extension = ExtensionOf(stream.StreamUri) ?? SniffExtension(path);
            File.Move(path, path + extension);
            return path + extension;
        }

        private static string ExtensionOf(Uri uri)
        {
            if (uri == null)
                return null;
            try
            {
                var extension = Path.GetExtension(uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString);
                return extension.Length > 1 && extension.Length <= 5 ? extension : null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>Names the format from the first bytes: MP4, WAV, else MP3.</summary>
        private static string SniffExtension(string path)
        {
            var head = new byte[12];
            using (var file = File.OpenRead(path))
                file.Read(head, 0, head.Length);
            if (head[4] == 'f' && head[5] == 't' && head[6] == 'y' && head[7] == 'p')
                return ".mp4";
            if (head[0] == 'R' && head[1] == 'I' && head[2] == 'F' && head[3] == 'F')
                return ".wav";
            return ".mp3";
        }
    }
}
