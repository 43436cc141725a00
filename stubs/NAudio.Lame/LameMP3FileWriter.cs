// Stand-in for NAudio.Lame's LameMP3FileWriter (the package is not served here): the two
// constructors QuaroDor calls, encoding 16-bit PCM to MP3 through the system's LAME library,
// looked up at first use: libmp3lame.dll beside the program on Windows, elsewhere Debian's
// libmp3lame.so.0 (package libmp3lame0).
using System;
using System.IO;
using System.Runtime.InteropServices;
using NAudio.Wave;

namespace NAudio.Lame
{
    public class LameMP3FileWriter : Stream
    {
        private static readonly bool OnWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        private static readonly IntPtr Lib = OnWindows ? LoadLibrary("libmp3lame.dll") : dlopen("libmp3lame.so.0", 2);

        [DllImport("kernel32", CharSet = CharSet.Unicode)] private static extern IntPtr LoadLibrary(string name);
        [DllImport("kernel32")] private static extern IntPtr GetProcAddress(IntPtr module, string name);
        [DllImport("libdl.so.2")] private static extern IntPtr dlopen(string name, int flags);
        [DllImport("libdl.so.2")] private static extern IntPtr dlsym(IntPtr handle, string name);

        private static T Function<T>(string name) where T : Delegate =>
            Marshal.GetDelegateForFunctionPointer<T>(OnWindows ? GetProcAddress(Lib, name) : dlsym(Lib, name));

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate IntPtr Init();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int Call(IntPtr gfp);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int SetInt(IntPtr gfp, int value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int Encode(IntPtr gfp, short[] left, short[] right, int samples, byte[] mp3buf, int size);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int EncodeInterleaved(IntPtr gfp, short[] pcm, int samples, byte[] mp3buf, int size);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int EncodeFlush(IntPtr gfp, byte[] mp3buf, int size);

        private static readonly Init lame_init = Function<Init>("lame_init");
        private static readonly SetInt lame_set_in_samplerate = Function<SetInt>("lame_set_in_samplerate");
        private static readonly SetInt lame_set_num_channels = Function<SetInt>("lame_set_num_channels");
        private static readonly SetInt lame_set_brate = Function<SetInt>("lame_set_brate");
        private static readonly SetInt lame_set_mode = Function<SetInt>("lame_set_mode");
        private static readonly Call lame_init_params = Function<Call>("lame_init_params");
        private static readonly Encode lame_encode_buffer = Function<Encode>("lame_encode_buffer");
        private static readonly EncodeInterleaved lame_encode_buffer_interleaved = Function<EncodeInterleaved>("lame_encode_buffer_interleaved");
        private static readonly EncodeFlush lame_encode_flush = Function<EncodeFlush>("lame_encode_flush");
        private static readonly Call lame_close = Function<Call>("lame_close");

        private readonly Stream output;
        private readonly bool ownsOutput;
        private readonly WaveFormat format;
        private IntPtr lame;
        private byte[] pending = new byte[0];

        public LameMP3FileWriter(string outFileName, WaveFormat format, int bitRate, object id3)
            : this(File.Create(outFileName), format, bitRate, id3, true) { }

        public LameMP3FileWriter(Stream outStream, WaveFormat format, int bitRate, object id3)
            : this(outStream, format, bitRate, id3, false) { }

        /// <summary>
        /// The id3 argument is ignored in this stub, so no ID3 tag is written, unlike NAudio.Lame,
        /// which writes the tag data it is given.
        /// </summary>
        private LameMP3FileWriter(Stream outStream, WaveFormat format, int bitRate, object id3, bool ownsOutput)
        {
            // Only 16-bit PCM input is accepted in this stub; NAudio.Lame also encodes 32-bit IEEE
            // float input.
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
