using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// Message telling the main view what to show. One instance carries many optional settings, and
    /// any left unset stay at their defaults (false, 0 or null). It is a plain class, so later
    /// edits raise no notification.
    /// </summary>
    public class MainMessageTran
    {
        public MainMessageType MessageType { get; set; }

        public bool IsLoading { get; set; }

        public string LoadingText { get; set; }

        public bool IsPrimaryBrush { get; set; }

        public bool IsShowTextPrompt { get; set; }

        public string PromptText { get; set; }

        public bool IsBottomShow { get; set; }

        public bool IsOnBackView { get; set; }

        public bool IsFullScreen { get; set; }

        public bool IsHideCursor { get; set; }



        /// <summary>
        /// 通用主Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 通用次Id
        /// </summary>
        public int SubId { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 资源类型
        /// </summary>
        public int ResourceType { get; set; }

        public bool IsDesc { get; set; }

        public bool IsDouble { get; set; }
        /// <summary>
        /// 课本Id
        /// </summary>
        public int BookId { get; set; }
        /// <summary>
        /// 单元Id
        /// </summary>
        public int UnitId { get; set; }

        /// <summary>
        /// 是否是VIP信息
        /// </summary>
        public bool IsVIPInfoList { get; set; }

        /// <summary>
        /// Reassigning PayInfo raises nothing. Edits to the PayContentInfo it points to still
        /// notify, since that type does.
        /// </summary>
        public PayContentInfo PayInfo { get; set; }
        /// <summary>
        /// 节目播放表
        /// </summary>
        public List<PlayerListContentInfo> PlayList { get; set; }

        /// <summary>
        /// 节目评测分
        /// </summary>
        public double ProgramScore { get; set; }

        /// <summary>
        /// 节目名称
        /// </summary>
        public string ProgramName { get; set; }
        /// <summary>
        /// 是否后台播放音频
        /// </summary>
        public bool IsBackgroundPlayAudio { get; set; }



        /// <summary>
        /// 是否显示评分
        /// </summary>
        public bool CommnetIsShowScore { get; set; }

        /// <summary>
        /// 是否显示点评图标
        /// </summary>
        public bool CommentIsShowUpImage { get; set; }

        /// <summary>
        /// 默认文字
        /// </summary>
        public string CommentDefaultText { get; set; }
        /// <summary>
        /// 是否完成
        /// </summary>
        public bool IsFinished { get; set; }
        /// <summary>
        /// 是否是是单一文章
        /// </summary>
        public bool IsSingleArt { get; set; }
        /// <summary>
        /// 工作时间进度
        /// </summary>
        public int WorkPercent { get; set; }
        /// <summary>
        /// 句子列表
        /// </summary>
        public List<SentenceInfo> SentenceList { get; set; }
    }
}
