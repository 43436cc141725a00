// Stand-in for NAudio.Lame's LameMP3FileWriter (the package is not served here): the two
// constructors QuaroDor calls, encoding 16-bit PCM to MP3 through the system's libmp3lame
// (Debian package libmp3lame0) by P/Invoke.
using System;
using System.IO;
using System.Runtime.InteropServices;
using NAudio.Wave;

namespace NAudio.Lame
{
    public class LameMP3FileWriter : Stream
    {
        private const string Lib = "libmp3lame.so.0";
        [DllImport(Lib)] private static extern IntPtr lame_init();
        [DllImport(Lib)] private static extern int lame_set_in_samplerate(IntPtr gfp, int rate);
        [DllImport(Lib)] private static extern int lame_set_num_channels(IntPtr gfp, int channels);
        [DllImport(Lib)] private static extern int lame_set_brate(IntPtr gfp, int kbps);
        [DllImport(Lib)] private static extern int lame_set_mode(IntPtr gfp, int mode);
        [DllImport(Lib)] private static extern int lame_init_params(IntPtr gfp);
        [DllImport(Lib)] private static extern int lame_encode_buffer(IntPtr gfp, short[] left, short[] right, int samples, byte[] mp3buf, int size);
        [DllImport(Lib)] private static extern int lame_encode_buffer_interleaved(IntPtr gfp, short[] pcm, int samples, byte[] mp3buf, int size);
        [DllImport(Lib)] private static extern int lame_encode_flush(IntPtr gfp, byte[] mp3buf, int size);
        [DllImport(Lib)] private static extern int lame_close(IntPtr gfp);

        private readonly Stream output;
        private readonly bool ownsOutput;
        private readonly WaveFormat format;
        private IntPtr lame;
        private byte[] pending = new byte[0];

        public LameMP3FileWriter(string outFileName, WaveFormat format, int bitRate, object id3)
            : this(File.Create(outFileName), format, bitRate, id3, true) { }

        public LameMP3FileWriter(Stream outStream, WaveFormat format, int bitRate, object id3)
            : this(outStream, format, bitRate, id3, false) { }

        private LameMP3FileWriter(Stream outStream, WaveFormat format, int bitRate, object id3, bool ownsOutput)
        {
            if (format.Encoding != WaveFormatEncoding.Pcm || format.BitsPerSample != 16)
                throw new ArgumentException("Only 16-bit PCM input is supported", nameof(format));
            output = outStream;
            this.ownsOutput = ownsOutput;
            this.format = format;
            lame = lame_init();
            lame_set_in_samplerate(lame, format.SampleRate);
            lame_set_num_channels(lame, format.Channels);
            lame_set_mode(lame, format.Channels == 1 ? 3 : 1);
            lame_set_brate(lame, bitRate);
            if (lame_init_params(lame) < 0)
                throw new InvalidOperationException("lame_init_params failed");
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            var data = new byte[pending.Length + count];
            Buffer.BlockCopy(pending, 0, data, 0, pending.Length);
            Buffer.BlockCopy(buffer, offset, data, pending.Length, count);
            int frameBytes = 2 * format.Channels;
            int whole = data.Length / frameBytes * frameBytes;
            pending = new byte[data.Length - whole];
            Buffer.BlockCopy(data, whole, pending, 0, pending.Length);
            if (whole == 0) return;
            var pcm = new short[whole / 2];
            Buffer.BlockCopy(data, 0, pcm, 0, whole);
            int samples = pcm.Length / format.Channels;
            var mp3 = new byte[samples * 5 / 4 + 7200];
            int len = format.Channels == 1
                ? lame_encode_buffer(lame, pcm, pcm, samples, mp3, mp3.Length)
                : lame_encode_buffer_interleaved(lame, pcm, samples, mp3, mp3.Length);
            if (len > 0) output.Write(mp3, 0, len);
        }

        protected override void Dispose(bool disposing)
        {
            if (lame != IntPtr.Zero)
            {
                var mp3 = new byte[7200];
                int len = lame_encode_flush(lame, mp3, mp3.Length);
                if (len > 0) output.Write(mp3, 0, len);
                lame_close(lame);
                lame = IntPtr.Zero;
                output.Flush();
                if (ownsOutput) output.Dispose();
            }
            base.Dispose(disposing);
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() => output.Flush();
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
