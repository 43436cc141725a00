using System;
using System.Security.Cryptography;
using System.Text;

namespace RalletraControl.Common
{
    public static class CommonExtension
    {
        private static readonly DateTime UnixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 时间转Unix时间戳(秒, 或毫秒)
        /// </summary>
        public static long DateTimeToUnixTime(this DateTime time, bool isMillisecond = false)
        {
            var span = time.ToUniversalTime() - UnixStart;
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
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                var builder = new StringBuilder();
                foreach (var b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }
}
