/*
 * Bindable entry in a media play list: id, name, type, play URL, play count, a pay-required flag
 * and a playing flag. Setters go through Caliburn.Micro's Set, so toggling IsPlaying on one entry
 * raises PropertyChanged for that entry only. Clearing the flag on the previously playing entry is
 * up to the caller.
 */
using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 播放列表内容相关信息
    /// </summary>
    public class PlayerListContentInfo : PropertyChangedBase
    {
        /// <summary>
        /// 媒体Id
        /// </summary>
        public int MediaId
        {
            get => mediaId;
            set => Set(ref mediaId, value);
        }

        /// <summary>
        /// 媒体名称
        /// </summary>
        public string MediaName
        {
            get => mediaName;
            set => Set(ref mediaName, value);
        }

        /// <summary>
        /// 媒体类型
        /// </summary>
        public int MediaType
        {
            get => mediaType;
            set => Set(ref mediaType, value);
        }

        /// <summary>
        /// 媒体播放地址
        /// </summary>
        public string MediaPlayUrl
        {
            get => mediaPlayUrl;
            set => Set(ref mediaPlayUrl, value);
        }

        /// <summary>
        /// 播放次数
        /// </summary>
        public int PlayNum
        {
            // Each assignment replaces the count and nothing here increments it. A counter must
            // read, add and write back: for example, PlayNum = PlayNum + 1 turns 3 into 4.
            get => playNum;
            set => Set(ref playNum, value);
        }

        /// <summary>
        /// 是否需要购买
        /// </summary>
        public bool IsWantPay
        {
            get => isWantPay;
            set => Set(ref isWantPay, value);
        }

        public bool IsPlaying
        {
            get => isPlaying;
            set => Set(ref isPlaying, value);
        }

        #region Private
        private int mediaId;
        private string mediaName;
        private int mediaType;
        private string mediaPlayUrl;
        private int playNum;
        private bool isWantPay;
        private bool isPlaying;


        #endregion
    }
}
