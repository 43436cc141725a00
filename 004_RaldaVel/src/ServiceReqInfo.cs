using RalletraControl.Service;

namespace RaldaVel
{
    /// <summary>
    /// Request state shared by all services. RequestKey and RequestToken are overwritten whenever a
    /// reply carries a new Key.
    /// </summary>
    internal sealed class ServiceReqInfo
    {
        public static readonly string PlayAudioHost="https://media.example/";//范本播放地址
        public static readonly string DownAudioHost= "https://media.example/";//范本下载地址
        /// <summary>
        /// UID, key and token are all part of every request's sign.
        /// </summary>
        internal static int RequestUID { get; set; }
        internal static string RequestKey { get; set; }
        internal static string RequestToken { get; set; }


        internal static readonly string PostUrl = "https://api.example/app/mobile/index.php";
        internal static readonly string UpdateUrl = "https://api.example/app/json/other/update_pc_xueba.json";

        internal static readonly string CategoryUrl = "http://api2.example/app/new/channel_app.json";
        internal static readonly string TodayReadUrl = "http://api.example/app/json/other/read_nav.json";
        /// <summary>
        /// The spoken word is appended to the end of these URLs; type 1 and type 2 select the two
        /// accents.
        /// </summary>
        internal static readonly string ENPronunciationUrl = "http://dict.youdao.com/dictvoice?type=1&le=auto&audio=";
        internal static readonly string USPronunciationUrl = "http://dict.youdao.com/dictvoice?type=2&le=auto&audio=";
        internal static readonly string VersionNum = $"http://api.example/app/json/other/update_wp.json";
        internal static readonly string HotSearchKeywordsUrl = $"http://api2.example/app/new/djsearch.json";
    }
}
