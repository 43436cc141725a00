/*
 * Records microphone audio into a temporary WAV file and, when recording stops, converts it to
 * either a mono MP3 or a 16 kHz mono WAV. It also renders QR codes as WPF bitmaps and sends
 * speech-evaluation requests. MediaOperate is a single shared instance whose calls must come in
 * order: InitializeRecordAudio, then StartRecordAudio, then StopRecordAudio. Captured buffers
 * stream into Temp/temp.wav until WaveRecordingStopped closes the writer, disposes the capture,
 * writes the final file and sets IsFinishRecord. All recordings share the same temp path, so only
 * one recording can run at a time. ReviewManager maps a ReviewType to a core type string,
 * serializes the request as JSON and awaits Common.StartReview.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using NAudio;
using NAudio.CoreAudioApi;
using NAudio.Lame;
using NAudio.Wave;
using ReviewInfo;
using Caliburn.Micro;
using System.Windows.Media.Imaging;
using ZXing;
using ZXing.QrCode;
using ZXing.Common;
namespace QuaroDor
{
    /// <summary>
    /// List of Product Types
    /// </summary>
    public enum ProductType
    {
        SolnoRoEnglish,
        SolnoRoBaby,
        NorvoZa,
    }
}

namespace QuaroDor
{
    public class MediaOperate
    {

        /// <summary>
        /// Replaced on each InitializeRecordAudio, then disposed and set to null when recording
        /// stops, so a new recording needs InitializeRecordAudio to run again first.
        /// </summary>
        private NAudio.CoreAudioApi.WasapiCapture capture;
        /// <summary>
        /// Holds the raw captured buffers in Temp/temp.wav. It must be closed before SaveWave or
        /// WavToMp3 reads that file.
        /// </summary>
        private WaveFileWriter waveWriter;
        /// <summary>
        /// Full output path, with its extension chosen at initialisation; SaveWave and WavToMp3
        /// write to it.
        /// </summary>
        private string recordFileName;
        /// <summary>
        /// Picks which conversion WaveRecordingStopped runs: MP3 when true, otherwise the 16 kHz
        /// WAV.
        /// </summary>
        private bool isConMp3 = false;

        public static MediaOperate OperateInstance { get; } = new MediaOperate();

        /// <summary>
        /// Guards StartRecordAudio and StopRecordAudio, so a repeated start or stop is ignored.
        /// </summary>
        public bool IsStartRecord { get; private set; }

        /// <summary>
        /// False from InitializeRecordAudio until the final file has been written, so callers can
        /// poll it to know when the output exists.
        /// </summary>
        public bool IsFinishRecord { get; private set; }

       

        private MediaOperate() { }  

        /// <summary>
        /// 转化WAV为MP3流
        /// </summary>
        /// <param name="file">wav路径</param>
        /// <param name="outStream">流</param>
        public void WavToMp3Stream(string file, Stream outStream)
        {
            // Decodes the WAV to PCM, reduces it to one channel at the same sample rate and bit
            // depth, and encodes it at 32 kbps into outStream. For example, 44100 Hz 16-bit stereo
            // becomes 44100 Hz 16-bit mono.
            using (WaveFileReader wav = new WaveFileReader(file))
            {
                using (var pcm = WaveFormatConversionStream.CreatePcmStream(wav))
                using (var resmp = new WaveFormatConversionStream(new WaveFormat(wav.WaveFormat.SampleRate, wav.WaveFormat.BitsPerSample, 1), pcm))
                {
                    using (LameMP3FileWriter mp3 = new LameMP3FileWriter(outStream, resmp.WaveFormat, 32, null))
                    {
                        resmp.CopyTo(mp3);
                    }
                }
            }

        }
        /// <summary>
        /// 查看当前是否存在可用的麦克风
        /// </summary>
        /// <returns></returns>
        public bool CheckIsExistsMicrophone()
        {
            using (var enumerator = new MMDeviceEnumerator())
            {
                var devices = enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
                // A null collection gives a null comparison result, which counts as false, as does
                // an empty one.
                return devices?.Count > 0;
            }
        }
        /// <summary>
        /// 初始化录音设备
        /// </summary>
        /// <param name="fileName">输出的MP3路径</param>
        public void InitializeRecordAudio(string fileName, bool isRecMp3 = false)
        {
            IsFinishRecord = false;
            // The extension is appended here, so fileName must be given without one; "rec/a" with
            // isRecMp3 true becomes the full path of "rec/a.mp3".
            this.recordFileName = Path.GetFullPath(fileName + "."+ (isRecMp3 ?"mp3" : "wav"));
            if (!Directory.Exists(Path.GetDirectoryName(recordFileName)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(recordFileName));
            }
            this.isConMp3 = isRecMp3;
            // A single temp folder under the application base directory, shared by all recordings.
            string tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            // A capture initialised before and never started is let go with its temp file.
            waveWriter?.Dispose();
            this.capture?.Dispose();
            using (var enumerator = new MMDeviceEnumerator())
            {
                // Uses the default capture endpoint; CheckIsExistsMicrophone can be called
                // beforehand to see whether any active capture device exists.
                var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Console);
                this.capture = new WasapiCapture(device);
                // The writer below is created with this same format, so the temp.wav header
                // matches the buffers that WaveDataAvailable writes.
                this.capture.WaveFormat = new WaveFormat(this.capture.WaveFormat.SampleRate, 16, this.capture.WaveFormat.Channels); //强制改成16bit
                // These handlers are attached to each new capture and detached again in
                // WaveRecordingStopped.
                this.capture.DataAvailable += WaveDataAvailable;
                this.capture.RecordingStopped += WaveRecordingStopped;
                // Each initialisation overwrites the temp.wav left by the previous recording.
                waveWriter = new WaveFileWriter(Path.Combine(tempPath, "temp.wav"), this.capture.WaveFormat);//实例化一个用于录制音频的wav对象
            }
        }
        /// <summary>
        /// 开始录音
        /// </summary>
        public void StartRecordAudio()
        {
            if (!IsStartRecord)
            {
                IsStartRecord = true;
                capture?.StartRecording();
            }
        }
        /// <summary>
        /// 结束录音
        /// </summary>
        public void StopRecordAudio()
        {
            if (IsStartRecord)
            {
                // Completion is signalled through the RecordingStopped event, so the output file
                // is only ready once IsFinishRecord turns true.
                capture?.StopRecording();
                IsStartRecord = false;
            }
        }
        /// <summary>
        /// 转Wave文件
        /// </summary>
        private void SaveWave()
        {
            string tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", "temp.wav");
            using (var wav = new WaveFileReader(tempPath))
            {
                using (var pcm = WaveFormatConversionStream.CreatePcmStream(wav))
                using (var resmp = new WaveFormatConversionStream(new WaveFormat(16000, 16, 1), pcm))
                {
                    WaveFileWriter.CreateWaveFile(this.recordFileName, resmp);
                }

            }

        }
        /// <summary>
        /// 转Mp3文件
        /// </summary>
        private void WavToMp3()
        {
            string tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", "temp.wav");
            using (WaveFileReader wav = new WaveFileReader(tempPath))
            {
                using (var pcm = WaveFormatConversionStream.CreatePcmStream(wav))
                using (var resmp = new WaveFormatConversionStream(new WaveFormat(wav.WaveFormat.SampleRate, wav.WaveFormat.BitsPerSample, 1), pcm))
                {
                    // Same pipeline as WavToMp3Stream, but it reads the temp file and writes to
                    // recordFileName.
                    using (LameMP3FileWriter mp3 = new LameMP3FileWriter(this.recordFileName, resmp.WaveFormat, 32, null))
                    {
                        resmp.CopyTo(mp3);
                    }
                }
            }
        }

        private void WaveRecordingStopped(object sender, StoppedEventArgs e)
        {
            // Detaching first means no further buffers reach the writer that is closed just below.
            capture.DataAvailable -= WaveDataAvailable;
            capture.RecordingStopped -= WaveRecordingStopped;
            //释放wav文件
            waveWriter?.Close();
            waveWriter = null;
            capture?.Dispose();
            capture = null;
            // Conversion runs only after the writer is closed and the capture disposed, so
            // temp.wav is complete when it is read.
            if (isConMp3)
            {
                WavToMp3();
            }
            else
            {
                SaveWave();
            }
            // Set only after the conversion returns; if the conversion throws, it stays false.
            IsFinishRecord = true;
        }

        /// <summary>
        /// 有效的麦克风输入信号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WaveDataAvailable(object sender, WaveInEventArgs e)
        {
            //将音频流写为wav格式
            waveWriter.Write(e.Buffer, 0, e.BytesRecorded);
        }
    }
}
namespace QuaroDor
{
    public class QrOrBarcodeHelper
    {
        /// <summary>
        /// 生成二维码
        /// </summary>
        /// <param name="text"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static WriteableBitmap GenerateQrCode(string text, int width, int height)
        {
            // The Presentation writer renders straight to a WPF WriteableBitmap of the given width
            // and height.
            var writer = new ZXing.Presentation.BarcodeWriter { Format = BarcodeFormat.QR_CODE };
            // UTF-8 lets non-ASCII text be encoded, DisableECI leaves the ECI marker out of the
            // symbol, and Margin 0 removes the quiet zone around the code.
            writer.Options = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = Encoding.UTF8.BodyName,
                Width = width,
                Height = height,
                Margin = 0
            };
            return writer.Write(text);
        }
    }
}

namespace QuaroDor.ReviewInfo
{
    /// <summary>
    ///评测类型
    /// </summary>
    public enum ReviewType
    {
        /// <summary>
        /// 单词
        /// </summary>
        Word,
        /// <summary>
        /// 句子
        /// </summary>
        Sentence,
        /// <summary>
        /// 段落
        /// </summary>
        Paragraph,
        Open
    }
    /// <summary>
    /// 评测管理类
    /// </summary>
    public class ReviewManager
    {

        public static async Task<ReviewResultDataInfo> ReviewDataResult(ReviewType rType, IntPtr engine, string userId, string text, string path)
        {
            try
            {

                // A 64-byte buffer handed to StartReview; this method never reads its contents.
                byte[] recordId = new byte[64];
                // Stays empty if rType is not one of the four named values, and an empty core type
                // is still sent.
                string coreType = "";

                // Maps Word to "word.eval", Sentence to "sent.eval", Paragraph to "para.eval" and
                // Open to "open.eval".
                switch (rType)
                {
                    case ReviewType.Word:
                        {
                            coreType = "word.eval";
                        }
                        break;
                    case ReviewType.Sentence:
                        {
                            coreType = "sent.eval";
                        }
                        break;
                    case ReviewType.Paragraph:
                        {
                            coreType = "para.eval";
                        }
                        break;
                    case ReviewType.Open:
                        {
                            coreType = "open.eval";
                        }
                        break;
                }
                //开始评测
                return await Common.StartReview(engine, Newtonsoft.Json.JsonConvert.SerializeObject(new ReviewParameter()
                {
                    AppInfo = new ReviewAPPInfo() { UserId = userId },
                    AudioInfo = new ReviewAudioInfo(),
                    RequestInfo = new ReviewRequestInfo()
                    {
                        CoreType = coreType,
                        RefText = text
                    }
                }), recordId, path);
            }
            catch (Exception)
            {
                // Any exception, whether from serialization or from StartReview, yields null, so
                // callers must check for null rather than catch.
                return null;
            }
        }
    }
}
