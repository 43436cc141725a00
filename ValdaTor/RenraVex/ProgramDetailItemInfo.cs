/*
 * Holds one entry of a radio program's detail list as a bindable object. Every property pairs a
 * private field with a setter that calls Caliburn.Micro's PropertyChangedBase.Set, so a bound view
 * hears of each real change. Set compares the new value with the stored one and does nothing when
 * they are equal, so assigning the same title or flag twice raises only one notification. The
 * class has no logic of its own. Server data (id, title, urls, hits, duration) and view flags
 * (selection, download state, which parts to show) sit side by side, and callers fill and read
 * them.
 */
using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 电台课程详情数据对象
    /// </summary>
    public class ProgramDetailItemInfo : PropertyChangedBase
    {
        /// <summary>
        /// 数据记录Id
        /// </summary>
        private int itemId;
        /// <summary>
        /// Set takes the property name from the calling member, so each setter raises
        /// PropertyChanged for its own property only, here ItemId.
        /// </summary>
        public int ItemId
        {
            get { return itemId; }
            set
            {
                Set(ref itemId, value);
            }
        }
        /// <summary>
        /// 电台节目标题
        /// </summary>
        private string itemTitle;
        public string ItemTitle
        {
            get { return itemTitle; }
            set
            {
                Set(ref itemTitle, value);
            }
        }
        /// <summary>
        /// 展示图片
        /// </summary>
        private string itemImgUrl;
        public string ItemImgUrl
        {
            get { return itemImgUrl; }
            set
            {
                Set(ref itemImgUrl, value);
            }
        }
        /// <summary>
        /// 节目类型 1：视频 2：音频
        /// </summary>
        private int itemType;
        /// <summary>
        /// Stored as a plain int with no range check, so codes other than the two listed are kept
        /// as given and left to whoever reads them.
        /// </summary>
        public int ItemType
        {
            get { return itemType; }
            set
            {
                Set(ref itemType, value);
            }
        }
        /// <summary>
        /// 级别  1:免费  2:vip
        /// </summary>
        private int itemLevel;
        /// <summary>
        /// Like ItemType, any int is accepted here; the class does not reject a level outside the
        /// listed codes.
        /// </summary>
        public int ItemLevel
        {
            get { return itemLevel; }
            set
            {
                Set(ref itemLevel, value);
            }
        }
        /// <summary>
        /// 专辑播放地址
        /// </summary>
        private string itemPlayUrl;
        public string ItemPlayUrl
        {
            get { return itemPlayUrl; }
            set
            {
                Set(ref itemPlayUrl, value);
            }
        }
        /// <summary>
        /// 专辑下载地址
        /// </summary>
        private string itemDownloadUrl;
        public string ItemDownloadUrl
        {
            get { return itemDownloadUrl; }
            set
            {
                Set(ref itemDownloadUrl, value);
            }
        }
        /// <summary>
        /// 专辑访问量
        /// </summary>
        private int itemHits;
        /// <summary>
        /// The count only holds what a caller assigns; nothing in this class increments it.
        /// </summary>
        public int ItemHits
        {
            get { return itemHits; }
            set
            {
                Set(ref itemHits, value);
            }
        }
        /// <summary>
        /// 专辑时长
        /// </summary>
        private string itemDuration;
        /// <summary>
        /// Duration and update time are kept as text, not as TimeSpan or DateTime, so they are
        /// shown as received and are never parsed or compared here.
        /// </summary>
        public string ItemDuration
        {
            get { return itemDuration; }
            set
            {
                Set(ref itemDuration, value);
            }
        }
        /// <summary>
        /// 更新时间
        /// </summary>
        private string updateTime;
        public string UpdateTime
        {
            get { return updateTime; }
            set
            {
                Set(ref updateTime, value);
            }
        }
        /// <summary>
        /// 排序
        /// </summary>
        private int itemSort;
        public int ItemSort
        {
            get { return itemSort; }
            set
            {
                Set(ref itemSort, value);
            }
        }
        /// <summary>
        /// 是否支持试听
        /// </summary>
        private bool isEnableAudition;
        public bool IsEnableAudition
        {
            get { return isEnableAudition; }
            set
            {
                Set(ref isEnableAudition, value);
            }
        }
        /// <summary>
        /// 是否已下载
        /// </summary>
        private bool isDownloaded;
        /// <summary>
        /// Download state and selection are independent flags; setting IsSelected does not change
        /// IsDownloaded or IsShowCheckBox.
        /// </summary>
        public bool IsDownloaded
        {
            get { return isDownloaded; }
            set
            {
                Set(ref isDownloaded, value);
            }
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                Set(ref isSelected, value);
            }
        }
        /// <summary>
        /// 是否展示下载 CheckBox
        /// </summary>
        private bool isShowCheckBox;
        /// <summary>
        /// This and the other IsShow flags default to false, so their parts stay hidden until a
        /// caller turns them on.
        /// </summary>
        public bool IsShowCheckBox
        {
            get { return isShowCheckBox; }
            set
            {
                Set(ref isShowCheckBox, value);
            }
        }
        /// <summary>
        /// 是否展示课程详情
        /// </summary>
        private bool isShowContent;
        public bool IsShowContent
        {
            get { return isShowContent; }
            set
            {
                Set(ref isShowContent, value);
            }
        }
        /// <summary>
        /// 是否展示时长
        /// </summary>
        private bool isShowDuration;
        public bool IsShowDuration
        {
            get { return isShowDuration; }
            set
            {
                Set(ref isShowDuration, value);
            }
        }
        /// <summary>
        /// 是否展示图片
        /// </summary>
        private bool isShowImage;
        public bool IsShowImage
        {
            get { return isShowImage; }
            set
            {
                Set(ref isShowImage, value);
            }
        }
        /// <summary>
        /// Starts as double.NaN rather than 0; when bound to a WPF Height, NaN means automatic
        /// sizing. Set's equality check treats NaN as equal to NaN, so assigning double.NaN again
        /// raises no notification.
        /// </summary>
        private double itemHeight = double.NaN;
        public double ItemHeight
        {
            get { return itemHeight; }
            set
            {
                Set(ref itemHeight, value);
            }
        }
        /// <summary>
        /// 是否需要付费
        /// </summary>
        private bool isPay;
        /// <summary>
        /// Kept apart from ItemLevel: nothing here derives IsPay from the level, so a caller has to
        /// set both.
        /// </summary>
        public bool IsPay
        {
            get { return isPay; }
            set
            {
                Set(ref isPay, value);
            }
        }

    }
}
