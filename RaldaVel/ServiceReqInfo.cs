/*
 * Holds shared request settings. The endpoint and media URLs are fixed once, when the type
 * initializes. UID, key and token are mutable: ServiceBase reads them to sign every request, and
 * DecryptData overwrites the key and token when the server sends new ones.
 */
using RalletraControl.Service;
using System;

namespace RaldaVel
{
    internal sealed class ServiceReqInfo
    {
        /// <summary>
        /// The environment variable NORVOZA_SERVER, when set (e.g. http://127.0.0.1:5080), replaces the
        /// scheme and host of every URL below; unset, the URLs stay as written.
        /// </summary>
        private static string ServerUrl(string url)
        {
            var server = Environment.GetEnvironmentVariable("NORVOZA_SERVER");
            // Only the path and query of the written URL survive an override, so query strings
            // such as those on the pronunciation URLs are kept. A trailing '/' on the server value
            // is trimmed, so joining it with a path that starts with '/' gives exactly one slash.
            return string.IsNullOrEmpty(server) ? url : server.TrimEnd('/') + new Uri(url).PathAndQuery;
        }

        public static readonly string PlayAudioHost= ServerUrl("https://media.example/");//范本播放地址
        public static readonly string DownAudioHost= ServerUrl("https://media.example/");//范本下载地址
        /// <summary>
        /// RequestUID defaults to 0, and RequestKey and RequestToken to null, until assigned. An
        /// unset key adds nothing to the signed string.
        /// </summary>
        internal static int RequestUID { get; set; }
        internal static string RequestKey { get; set; }
        internal static string RequestToken { get; set; }


        internal static readonly string PostUrl = ServerUrl("https://api.example/app/mobile/index.php");
        /// <summary>
        /// Multipart file uploads of FileService.
        /// </summary>
        internal static readonly string UploadUrl = ServerUrl("https://api.example/app/mobile/upload.php");
        internal static readonly string UpdateUrl = ServerUrl("https://api.example/app/json/other/update_pc_xueba.json");

        internal static readonly string CategoryUrl = ServerUrl("http://api2.example/app/new/channel_app.json");
        internal static readonly string TodayReadUrl = ServerUrl("http://api.example/app/json/other/read_nav.json");
        internal static readonly string ENPronunciationUrl = ServerUrl("http://dict.youdao.com/dictvoice?type=1&le=auto&audio=");
        internal static readonly string USPronunciationUrl = ServerUrl("http://dict.youdao.com/dictvoice?type=2&le=auto&audio=");
        internal static readonly string VersionUrl = ServerUrl("http://api.example/app/json/other/update_wp.json");
        internal static readonly string HotSearchKeywordsUrl = ServerUrl("http://api2.example/app/new/djsearch.json");
    }
}
