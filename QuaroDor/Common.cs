/*
 * Wraps two native libraries and a few Win32 calls: string and file encryption plus MD5 through
 * SolnoRoSecurity.dll, and pronunciation scoring through skegn.dll. A review runs as CreateEngine,
 * then StartReview. StartReview registers ReviewCallBack, streams a WAV file in 4 KB chunks to the
 * engine and stops it. It then waits until the callback sets a shared flag and parses the JSON
 * text the callback stored. The callback delegate, the finished flag and the result text are
 * static, so reviews must not overlap. The managed encryption overloads size a StringBuilder, let
 * the native function fill it and return the trimmed text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ReviewInfo;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace QuaroDor
{
    public class Common
    {
        /// <summary>
        /// Holds the delegate passed to skegn_start. Keeping it in a static field keeps it
        /// reachable, so the garbage collector cannot reclaim it while native code may still call
        /// through its function pointer.
        /// </summary>
        private static SkegnCallback callback;
        /// <summary>
        /// Set by ReviewCallBack on the native callback's thread and polled by StartReview's wait
        /// loop. It is volatile so the polling loop sees the write, and StartReview resets it to
        /// false after each wait.
        /// </summary>
        private static volatile bool isReviewFinished = false;
        /// <summary>
        /// UTF-8 text of the last type-1 callback message; cleared at the start of each review so
        /// an earlier result cannot be returned.
        /// </summary>
        private static string resStr = "";

        /// <summary>
        /// Each native entry point writes its result into the caller's StringBuilder, whose
        /// capacity sets the buffer size. The IntPtr return values are not read by the managed
        /// wrappers below.
        /// </summary>
        [DllImport("SolnoRoSecurity.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "EncryptStr")]
        public static extern IntPtr EncryptString(int type, string text, bool isHex, StringBuilder outText);

        [DllImport("SolnoRoSecurity.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "DecryptStr")]
        public static extern IntPtr DecryptString(int type, string text, bool isHex, StringBuilder outText);

        /// <summary>
        /// Shares its managed name with the type-based pair and is told apart by the key and iv
        /// arguments; this pair binds to the AES entry points.
        /// </summary>
        [DllImport("SolnoRoSecurity.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "AESEncryptStr")]
        public static extern IntPtr EncryptString(string key, string iv, string text, bool isHex, StringBuilder outText);

        [DllImport("SolnoRoSecurity.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "AESDecryptStr")]
        public static extern IntPtr DecryptString(string key, string iv, string text, bool isHex, StringBuilder outText);

        [DllImport("SolnoRoSecurity.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "MD5EncryptStr")]
        public static extern IntPtr MD5EncryptString(string text, StringBuilder outText);

        [DllImport("wininet.dll")]
        public static extern bool InternetGetConnectedState(out int conState, int reserved);

        /// <summary>
        /// The output file name travels in a StringBuilder, which the wrappers prefill with the
        /// requested path.
        /// </summary>
        [DllImport("SolnoRoSecurity.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "EncryptLocalFile")]
        public static extern IntPtr EncryptFile(string fileName, StringBuilder outFileName);

        [DllImport("SolnoRoSecurity.dll", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "DecryptLocalFile")]
        public static extern IntPtr DecryptFile(string fileName, StringBuilder outFileName);

        #region 测评
        /// <summary>
        /// 回调方法
        /// </summary>
        /// <param name="usrdata"></param>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="message"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public delegate int SkegnCallback(IntPtr usrdata, [MarshalAs(UnmanagedType.LPStr)] string id, int type, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 4)] byte[] message, int size);

        /// <summary>
        /// 创建发音评测
        /// </summary>
        /// <param name="cfg"></param>
        /// <returns></returns>
        [DllImport("skegn.dll", EntryPoint = "skegn_new")]
        public static extern IntPtr CreateSkegn(string cfg);

        /// <summary>
        /// 开始发音评测
        /// </summary>
        /// <param name="engine">创建的发音评测对象</param>
        /// <param name="param">发音评测所需参数</param>
        /// <param name="rId">录音ID</param>
        /// <param name="callback">发音评测回调函数</param>
        /// <param name="usrdata">回调数据</param>
        /// <returns></returns>
        [DllImport("skegn.dll", EntryPoint = "skegn_start")]
        public static extern int StartSkegn(IntPtr engine, string param, byte[] rId, [MarshalAs(UnmanagedType.FunctionPtr)] SkegnCallback callback, IntPtr usrdata);

        /// <summary>
        /// 发送音频数据
        /// </summary>
        /// <param name="engine">创建的发音评测对象</param>
        /// <param name="data">发音评测所需参数</param>
        /// <param name="size">音频流长度</param>
        /// <returns></returns>
        [DllImport("skegn.dll", EntryPoint = "skegn_feed")]
        public static extern int FeedSkegn(IntPtr engine, byte[] data, int size);

        /// <summary>
        /// 停止评测
        /// </summary>
        /// <param name="engine"></param>
        /// <returns></returns>
        [DllImport("skegn.dll", EntryPoint = "skegn_stop")]
        public static extern int StopSkegn(IntPtr engine);

        /// <summary>
        /// 获取鼠标位置
        /// </summary>
        /// <param name="mpt"></param>
        /// <returns></returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool GetCursorPos(out MPoint mpt);

        /// <summary>
        /// 获取鼠标位置
        /// </summary>
        /// <returns></returns>
        public static Point GetMousePoint()
        {
            // Fills MPoint, laid out like a Win32 POINT, with the cursor position in screen
            // pixels, then copies it into a WPF Point.
            GetCursorPos(out MPoint mPoint);
            return new Point(mPoint.X, mPoint.Y);
        }
        #endregion

        /// <summary>
        /// 开始测评
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static async Task<ReviewResultDataInfo> StartReview(IntPtr engine, string para, byte[] rId, string path)
        {
            // Cleared so that an empty string after the wait means no type-1 message arrived
            // during this review.
            resStr = "";
            callback = new SkegnCallback(ReviewCallBack);
            // Allocates a normal handle to a string and passes its IntPtr as usrdata. The handle
            // is freed only after the wait, and ReviewCallBack does not read it.
            GCHandle usrdata = GCHandle.Alloc("this-is-usrdata");
            // A nonzero return from skegn_start aborts the review with an exception before any
            // audio is read.
            if (StartSkegn(engine, para, rId, callback, GCHandle.ToIntPtr(usrdata)) != 0)
                throw new Exception($"start skegn failed");
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                int readLen = 0;
                byte[] buffer = new byte[1024 * 4];
                // Reading starts at byte 44, the size of a canonical WAV header, so only sample
                // data reaches the engine.
                fs.Seek(44, SeekOrigin.Begin);
                // Feeds up to 4096 bytes per call and passes readLen, so the last short chunk
                // sends only the bytes read. For example, 10,000 bytes after the header go out as
                // 4096, 4096 and 1808.
                while ((readLen = fs.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // A nonzero feed result ends the loop early, but the engine is still stopped
                    // and awaited below.
                    if (FeedSkegn(engine, buffer, readLen) != 0)
                    {
                        Console.WriteLine("feed failed");
                        break;
                    }
                }
            }
            // skegn_stop follows the last feed, and from here StartReview depends on a callback
            // arriving to end the wait.
            StopSkegn(engine);
            // Spins on a thread-pool thread until the flag is set, so the thread awaiting
            // StartReview is not blocked.
            await Task.Run(() =>
            {
                while (!isReviewFinished)
                {
                }
            });
            // Reset so the next review waits for its own callback.
            isReviewFinished = false;
            usrdata.Free();
            // An empty result yields a default ReviewResultDataInfo with null fields and no parse.
            // Otherwise the JSON fields map onto it by their JsonProperty names.
            return string.IsNullOrEmpty(resStr) ? new ReviewResultDataInfo() : JsonConvert.DeserializeObject<ReviewResultDataInfo>(resStr);
        }

        /// <summary>
        /// 创建引擎
        /// </summary>
        /// <returns></returns>
        public static IntPtr CreateEngine()
        {
            // Builds a single-line JSON config with appKey, secretKey and cloud.enable = 1, each
            // key produced by the type-0 hex decryption, and passes it to skegn_new. The returned
            // handle is the engine that StartReview takes.
            return CreateSkegn(new JObject() { ["appKey"] = DecryptString(0, "", true), ["secretKey"] = DecryptString(0, "", true), ["cloud"] = new JObject() { ["enable"] = 1 } }.ToString(Newtonsoft.Json.Formatting.None));
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="type">加密方式</param>
        /// <param name="text">加密内容</param>
        /// <param name="isHex"></param>
        /// <returns></returns>
        public static string EncryptString(int type, string text, bool isHex)
        {
            // Capacity is twice the input length, so 16 input characters give room for 32. Null
            // text is sent as an empty string with capacity 0, and Trim strips surrounding
            // whitespace from the native output.
            StringBuilder builder = new StringBuilder((text != null ? text.Length : 0) * 2);
            EncryptString(type, text ?? "", isHex, builder);
            return builder.ToString().Trim();
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="type"></param>
        /// <param name="text"></param>
        /// <param name="isHex"></param>
        /// <returns></returns>
        public static string DecryptString(int type, string text, bool isHex)
        {
            // Reserves as many characters as the input, half the ratio the encrypt overload uses.
            StringBuilder builder = new StringBuilder(text != null ? text.Length : 0);
            DecryptString(type, text ?? "", isHex, builder);
            return builder.ToString().Trim();
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="key">密钥</param>
        /// <param name="iv">偏移量</param>
        /// <param name="text">加密内容</param>
        /// <param name="isHex"></param>
        /// <returns></returns>
        public static string EncryptString(string key, string iv, string text, bool isHex)
        {
            // Uses the same sizing as the type-based overload: twice the input length, and null is
            // sent as an empty string.
            StringBuilder builder = new StringBuilder((text != null ? text.Length : 0) * 2);
            EncryptString(key, iv, text ?? "", isHex, builder);
            return builder.ToString().Trim();
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="key"></param>
        /// <param name="iv"></param>
        /// <param name="text"></param>
        /// <param name="isHex"></param>
        /// <param name="isDecPwdIv">解密密钥偏移量</param>
        /// <returns></returns>
        public static string DecryptString(string key, string iv, string text, bool isHex, bool isDecPwdIv = false)
        {
            // When set, key and iv are first decrypted themselves with the type-0 hex decryption
            // before the AES call uses them.
            if (isDecPwdIv)
            {
                key = DecryptString(0, key, true);
                iv = DecryptString(0, iv, true);
            }
            StringBuilder builder = new StringBuilder(text != null ? text.Length : 0);
            DecryptString(key, iv, text ?? "", isHex, builder);
            return builder.ToString().Trim();
        }

        /// <summary>
        /// 本地文件加密
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="outFile"></param>
        /// <returns></returns>
        public static async Task EncryptFile(string fileName, string outFile)
        {
            // The builder starts out holding outFile, which the native call receives as the output
            // name.
            StringBuilder builder = new StringBuilder(outFile);
            EncryptFile(fileName, builder);
            // A fixed one-second pause follows the native call before the task completes. The
            // native return value is not examined.
            await Task.Delay(1000);
        }

        public static async Task DecryptFile(string fileName, string outFile)
        {
            StringBuilder builder = new StringBuilder(outFile);
            // Mirrors EncryptFile: the output name is prefilled, the native call runs, then the
            // one-second delay follows.
            DecryptFile(fileName, builder);
            await Task.Delay(1000);
        }

        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string MD5EncryptString(string text)
        {
            // Room for the 32 hex characters of the digest.
            StringBuilder builder = new StringBuilder(32);
            // Null text is hashed as an empty string.
            MD5EncryptString(text ?? "", builder);
            return builder.ToString().Trim();
        }

        /// <summary>
        /// 检测网络连接
        /// </summary>
        /// <returns></returns>
        public static bool CheckNetWorkConnection()
        {
            // Only the bool result is returned; the connection flags written to conState are
            // discarded.
            return InternetGetConnectedState(out _, 0);
        }

        /// <summary>
        /// 删除目录及文件
        /// </summary>
        /// <param name="path"></param>
        public static void DirectoryDelete(string path)
        {
            // A missing directory is a no-op; an existing one is removed together with all its
            // files and subdirectories.
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// 回调方法
        /// </summary>
        /// <param name="usrdata"></param>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="message"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private static int ReviewCallBack(IntPtr usrdata, [MarshalAs(UnmanagedType.LPStr)] string id, int type, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 4)] byte[] message, int size)
        {
            // Only type-1 messages are kept as result text. The marshaller sizes message from the
            // size argument through SizeParamIndex 4.
            if (type == 1)
            {
                resStr = Encoding.UTF8.GetString(message);
            }
            // Any callback, whatever its type, ends StartReview's wait.
            isReviewFinished = true;
            return 0;
        }
    }
}
