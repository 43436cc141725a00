/*
 * Process-wide static settings for the signed-in user, the chosen course, directories, data keys
 * and the review engine handle, readable and writable from anywhere with no change notification.
 */
using System;
using System.IO;

namespace RenraVex
{
    public class AppConfigDataInfo
    {
        public static string BaseDirectory { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AllUser");

        public static int UserId { get; set; }

        public static string UserName { get; set; }

        public static string UserHeadImage { get; set; }

        public static bool UserIsVIP { get; set; }

        /// <summary>
        /// Starts at -1 until assigned, as CourseId does, while ReviewEngine starts at IntPtr.Zero.
        /// </summary>
        public static int UserGradeId { get; set; } = -1;

        public static string CourseName { get; set; }

        public static int CourseId { get; set; } = -1;

        public static string CourseImage { get; set; }

        public static string DownloadDirectory { get; set; }

        public static string DataToken { get; set; }

        public static string DataDecryptKey { get; set; }

        public static string DataDecryptPassword => "YOUR_DATA_DECRYPT_PASSWORD";

        public static string DataDecryptIvSign => "YOUR_DATA_DECRYPT_IV_SIGN";

        /// <summary>
        /// Built on each call from the current values, so any change to BaseDirectory or UserId is
        /// picked up. For UserId 42 it yields the AllUser folder under the application base
        /// directory, then 42, then Record.
        /// </summary>
        public static string GetSpokenTestRecordPath() => Path.Combine(BaseDirectory, UserId.ToString(), "Record");

        public static IntPtr ReviewEngine { get; set; } = IntPtr.Zero;

        public static int AudioContentFontSize { get; set; }

        public static int AudioContentShowType { get; set; }

        public static double AudioContentSpeed { get; set; }
    }
}
