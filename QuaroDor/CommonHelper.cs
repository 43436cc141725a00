/*
 * Static helpers for a WPF app: a dispatcher timer factory, random letter-and-digit strings, a
 * text formatter for English sentences and two regex validators. ReplaceAssignFormatString first
 * runs the text through NormalizeChars. After that step, its main loop only has to recognise ASCII
 * punctuation and plain spaces. The Random instance is shared by all callers and is only used
 * inside a lock.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Threading;

namespace QuaroDor
{
    /// <summary>
    /// 通用帮助方法
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// 62 characters, so each random.Next(RandomChars.Length) call picks an index from 0 to 61.
        /// </summary>
        private const string RandomChars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// One instance shared by all calls. Random is not safe for concurrent use, so
        /// RandomGetCountString locks on it.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// Anchored to the whole string: exactly 11 digits, the first is 1 and the second is 3-9.
        /// "13800138000" matches and "12800138000" does not.
        /// </summary>
        private static readonly Regex MobilePhoneRegex = new Regex(@"^1[3-9]\d{9}$");

        /// <summary>
        /// Runs of letters joined by a single apostrophe or hyphen. "don't" and "well-known" match,
        /// but "-ab", "a--b" and "ab'" do not.
        /// </summary>
        private static readonly Regex EnglishLetterRegex = new Regex(@"^[A-Za-z]+(['-][A-Za-z]+)*$");

        /// <summary>
        /// 创建并启动计时器(当前线程的调度器): 每隔 interval 秒执行一次 action, isOnce 为 true 时只执行一次
        /// </summary>
        /// <param name="action">执行的操作</param>
        /// <param name="interval">间隔(秒)</param>
        /// <param name="isOnce">是否只执行一次</param>
        /// <returns>已启动的计时器, 调用 Stop 停止</returns>
        public static DispatcherTimer CreateTimeKeeping(Action action, double interval = 1, bool isOnce = false)
        {
            // The DispatcherTimer is tied to the dispatcher of the thread that creates it, so Tick
            // and the action run on that thread.
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(interval) };
            timer.Tick += (s, e) =>
            {
                // Stopping before the action runs means a one-shot timer does not tick again, even
                // if the action is slow or throws.
                if (isOnce)
                {
                    timer.Stop();
                }
                // A null action is allowed; the timer keeps ticking and does nothing.
                action?.Invoke();
            };
            timer.Start();
            // The caller must call Stop on a repeating timer, or it keeps ticking.
            return timer;
        }

        /// <summary>
        /// 随机获取指定长度的字符串(数字和英文字母)
        /// </summary>
        public static string RandomGetCountString(int count)
        {
            // Math.Max keeps the capacity from going negative, which StringBuilder rejects. A
            // negative count skips the loop, so the result is "".
            var builder = new StringBuilder(Math.Max(count, 0));
            // Every use of the shared Random happens inside this lock.
            lock (random)
            {
                for (var i = 0; i < count; i++)
                {
                    builder.Append(RandomChars[random.Next(RandomChars.Length)]);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// 替换指定格式字符: 中文标点、弯引号转为英文符号, 标点前后加空格(按空格拆分时单独成项), 连续空白合为一个空格;
        /// 单词中的撇号、数字中的小数点和千位分隔符保留, 单词中的连字符在 suportHyphen 为 true 时保留, 否则换成空格
        /// </summary>
        /// <param name="text">英文句子或单词</param>
        /// <param name="suportHyphen">是否保留单词中的连字符</param>
        public static string ReplaceAssignFormatString(string text, bool suportHyphen = false)
        {
            // null returns "" and "" returns "", so callers never get null back.
            if (string.IsNullOrEmpty(text))
            {
                return text ?? "";
            }
            // Curly quotes and full-width punctuation become ASCII here, so the checks below only
            // test ASCII characters.
            var source = NormalizeChars(text);
            var builder = new StringBuilder(source.Length * 2);
            for (var i = 0; i < source.Length; i++)
            {
                var c = source[i];
                // A character is inside a word when both neighbours are letters or digits, so the
                // first and last characters never count. In "don't" the apostrophe sits between
                // 'n' and 't' and is kept.
                var inWord = i > 0 && i < source.Length - 1 && char.IsLetterOrDigit(source[i - 1]) && char.IsLetterOrDigit(source[i + 1]);
                // This is stricter than inWord, because both neighbours must be digits. "3.14"
                // keeps its '.', while "end." has its '.' split off.
                var inNumber = i > 0 && i < source.Length - 1 && char.IsDigit(source[i - 1]) && char.IsDigit(source[i + 1]);
                if (char.IsLetterOrDigit(c) || (c == '\'' && inWord) || (c == '-' && inWord && suportHyphen) || ((c == '.' || c == ',') && inNumber))
                {
                    builder.Append(c);
                }
                else if (char.IsWhiteSpace(c) || (c == '-' && inWord))
                {
                    builder.Append(' ');
                }
                else
                {
                    // Every other character, including a stray apostrophe, gets a space on each
                    // side. For example, "Hi, Tom!" becomes "Hi ,  Tom ! ", and the next step
                    // turns that into "Hi , Tom !".
                    builder.Append(' ').Append(c).Append(' ');
                }
            }
            // Collapses the double spaces that the padding produces, then drops the space at each
            // end.
            return Regex.Replace(builder.ToString(), @" {2,}", " ").Trim();
        }

        /// <summary>
        /// 是否为英文单词(字母组成, 中间可有撇号或连字符, 如 don't、well-known)
        /// </summary>
        public static bool ValidateEnglishLetter(string text)
        {
            // The text is trimmed before matching, so surrounding spaces are accepted; null or
            // empty text returns false.
            return !string.IsNullOrEmpty(text) && EnglishLetterRegex.IsMatch(text.Trim());
        }

        /// <summary>
        /// 是否为手机号码(中国大陆: 11位数字, 1开头, 第二位为3-9)
        /// </summary>
        public static bool ValidateMobilePhone(this string mobile)
        {
            // Unlike ValidateEnglishLetter, this does not trim, so " 13800138000" fails.
            return !string.IsNullOrEmpty(mobile) && MobilePhoneRegex.IsMatch(mobile);
        }

        /// <summary>
        /// Maps one character to one character, so the output has the same length as the input.
        /// </summary>
        private static string NormalizeChars(string text)
        {
            var builder = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                switch (c)
                {
                    case '‘':
                    case '’':
                    case '′':
                    case '`':
                        builder.Append('\''); break;
                    case '“':
                    case '”':
                        builder.Append('"'); break;
                    case '，': builder.Append(','); break;
                    case '。': builder.Append('.'); break;
                    case '！': builder.Append('!'); break;
                    case '？': builder.Append('?'); break;
                    case '：': builder.Append(':'); break;
                    case '；': builder.Append(';'); break;
                    case '（': builder.Append('('); break;
                    case '）': builder.Append(')'); break;
                    case '‐':
                    case '‑':
                        builder.Append('-'); break;
                    default:
                        // Any other whitespace, such as tabs, newlines or the ideographic space,
                        // becomes a plain space.
                        builder.Append(char.IsWhiteSpace(c) ? ' ' : c); break;
                }
            }
            return builder.ToString();
        }
    }
}
