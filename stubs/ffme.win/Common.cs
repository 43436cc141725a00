// Stand-in for Unosquare.FFME (ffme.win): the state, media-information, input-stream and
// event-argument types of Unosquare.FFME.Common that NorvoZa uses. Written from NorvoZa's callers;
// not the real library's code.
using System;
using System.Collections.Generic;
using System.IO;

namespace Unosquare.FFME.Common
{
    public enum MediaPlaybackState
    {
        Manual,
        Play,
        Close,
        Pause,
        Stop,
    }

    /// <summary>
    /// A media source that the program reads itself (a decrypted file or stream) and hands to
    /// <see cref="MediaElement.Open(IMediaInputStream)"/>.
    /// </summary>
    public interface IMediaInputStream : IDisposable
    {
        /// <summary>Where the media comes from; its extension, if any, names the format.</summary>
        Uri StreamUri { get; }

        bool CanSeek { get; }

        /// <summary>Reads up to count bytes into buffer at offset; returns 0 at the end.</summary>
        int Read(byte[] buffer, int offset, int count);

        long Seek(long offset, SeekOrigin origin);
    }

    /// <summary>What is known of an opened media.</summary>
    public class MediaInfo
    {
        public MediaInfo(TimeSpan duration, IReadOnlyDictionary<string, string> metadata)
        {
            Duration = duration;
            Metadata = metadata;
        }

        public TimeSpan Duration { get; }

        /// <summary>Container metadata. WPF's player exposes none, so this stand-in's is empty.</summary>
        public IReadOnlyDictionary<string, string> Metadata { get; }
    }

    public class MediaOpeningEventArgs : EventArgs
    {
        public MediaOpeningEventArgs(MediaInfo info)
        {
            Info = info;
        }

        public MediaInfo Info { get; }
    }

    public class MediaFailedEventArgs : EventArgs
    {
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(TimeSpan position)
        {
            Position = position;
        }

        public TimeSpan Position { get; }
    }

    public class MediaStateChangedEventArgs : EventArgs
    {
        public MediaStateChangedEventArgs(MediaPlaybackState mediaState)
        {
            MediaState = mediaState;
        }

        public MediaPlaybackState MediaState { get; }
    }
}
