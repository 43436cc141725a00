/*
 * Extension helpers for Unix time, MD5, color parsing, rounding, masking and time strings. The
 * Unix conversions measure from a UTC epoch, and ToCalculateTime builds on UnixTimeToDataTime to
 * turn a timestamp into relative-time text.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media;

namespace RalletraControl.Common
{
    public static class CommonExtension
    {
        /// <summary>
        /// The epoch is in UTC, so the conversions do not depend on the local time zone.
        /// </summary>
        private static readonly DateTime UnixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 时间转Unix时间戳(秒, 或毫秒)
        /// </summary>
        public static long DateTimeToUnixTime(this DateTime time, bool isMillisecond = false)
        {
            // ToUniversalTime treats a time of Unspecified kind as local.
            var span = time.ToUniversalTime() - UnixStart;
            // The cast truncates, so 1.9 seconds becomes 1.
            return isMillisecond ? (long)span.TotalMilliseconds : (long)span.TotalSeconds;
        }

        /// <summary>
        /// Unix时间戳(秒, 或毫秒)转本地时间
        /// </summary>
        public static DateTime UnixTimeToDataTime(this long time, bool isMillisecond = false)
        {
            return (isMillisecond ? UnixStart.AddMilliseconds(time) : UnixStart.AddSeconds(time)).ToLocalTime();
        }

        /// <summary>
        /// MD5(十六进制)
        /// </summary>
        public static string MD5EncryptString(this string text)
        {
            using (var md5 = MD5.Create())
            {
                // null is hashed as an empty string, using its UTF-8 bytes.
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                var builder = new StringBuilder();
                foreach (var b in hash)
                {
                    // Two lowercase hex digits per byte give 32 characters for MD5's 16 bytes.
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// 十六进制颜色字符串(#AARRGGBB、#RRGGBB, #可省略, 或颜色名)转颜色, 无法解析为透明
        /// </summary>
        public static Color StringToHexStringToColor(this string hex)
        {
            if (string.IsNullOrWhiteSpace(hex))
            {
                return Colors.Transparent;
            }
            var text = hex.Trim();
            // Bare 6- or 8-digit hex gets a '#', so "FF0000" parses as red. A name such as "Red"
            // fails the hex test and goes to the converter unchanged.
            if ((text.Length == 6 || text.Length == 8) && long.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _))
            {
                text = "#" + text;
            }
            try
            {
                // ColorConverter throws on text it cannot parse, which the catch turns into
                // Transparent.
                return (Color)ColorConverter.ConvertFromString(text);
            }
            catch (Exception)
            {
                return Colors.Transparent;
            }
        }

        /// <summary>
        /// Unix时间戳(秒; 大于 99999999999 的按毫秒)转距今的时间描述: 刚刚、n分钟前、n小时前、n天前, 30天及以上为日期
        /// </summary>
        public static string ToCalculateTime(this long time)
        {
            // Values above 99999999999 are read as milliseconds; smaller values are read as
            // seconds.
            var date = time.UnixTimeToDataTime(time > 99999999999L);
            // A future time gives a negative span, which falls into the first branch.
            var span = DateTime.Now - date;
            if (span.TotalMinutes < 1)
            {
                return "刚刚";
            }
            if (span.TotalHours < 1)
            {
                // The count is truncated, so 59.9 minutes shows as "59分钟前".
                return $"{(int)span.TotalMinutes}分钟前";
            }
            if (span.TotalDays < 1)
            {
                return $"{(int)span.TotalHours}小时前";
            }
            if (span.TotalDays < 30)
            {
                // Example: 29.5 days shows as "29天前", while 30 days or more shows the date.
                return $"{(int)span.TotalDays}天前";
            }
            return date.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// 四舍五入(中国式, 0.5 远离零), 保留 digits 位小数
        /// </summary>
        public static double ChinaRound(this double value, int digits = 0)
        {
            // Math.Round's default rounds 2.5 to 2; AwayFromZero gives 3, and -3 for -2.5.
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 手机号等的打码: 索引 [start, end) 的字符换成 *, 如 ("13800138000", 3, 7) 为 138****8000
        /// </summary>
        public static string PhoneNumberEncipher(this string text, int start, int end)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            var chars = text.ToCharArray();
            // The range is clamped to the string, so an end past the length stops there and a
            // start at or after end masks nothing.
            for (var i = Math.Max(start, 0); i < Math.Min(end, chars.Length); i++)
            {
                chars[i] = '*';
            }
            return new string(chars);
        }

        /// <summary>
        /// "分:秒.毫秒"(也可为 "时:分:秒.毫秒" 或 "秒.毫秒")转时间间隔, 无法解析为 0
        /// </summary>
        public static TimeSpan ConvertMinSecMilTimeString(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return TimeSpan.Zero;
            }
            var seconds = 0.0;
            // Each part multiplies the running total by 60, so "1:02:03.5" gives ((1*60)+2)*60+3.5
            // = 3723.5 seconds.
            foreach (var part in text.Trim().Split(':'))
            {
                // Any part that is not a number makes the whole result zero.
                if (!double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                {
                    return TimeSpan.Zero;
                }
                seconds = seconds * 60 + value;
            }
            // Seconds are rounded to whole milliseconds.
            return TimeSpan.FromMilliseconds(Math.Round(seconds * 1000));
        }
    }
}
