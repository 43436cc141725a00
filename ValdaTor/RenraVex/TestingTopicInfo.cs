/*
 * Holds one test question together with its answer state and display flags, and every property
 * notifies the view through Caliburn.Micro's Set. The properties fall into three groups: what is
 * shown (texts, an audio range in milliseconds, pictures), what the user gave (answer text, sort
 * and match answers, attachment answers, recording path), and flags for visibility and enabling.
 * Under OptOut serialization Json.NET writes every public property, the answer state included, so
 * a question can be cached and restored mid-test. TestingTopicResultInfo is a plain record of one
 * scored question, with no change notification.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 测试题目(作答状态随题目一起缓存)
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptOut)]
    public class TestingTopicInfo : PropertyChangedBase
    {
        /// <summary>
        /// Private backing fields; Json.NET reaches the state only through the public properties,
        /// not through these.
        /// </summary>
        private int topicId;
        private int topicType;
        private string topicCategoryDesc;
        private string topicTitleDesc;
        private string topicQuestion;
        private string fillTopicQuestion;
        private string topicAnswer;
        private string myTopicAnswer;
        private string topicAudioUrl;
        private int topicAudioStartTime;
        private int topicAudioEndTime;
        private string recordPath;
        private double topicWidth;
        private int topicScore;
        private int rePraciteCount;
        /// <summary>
        /// Assigning a new collection raises a change notice for the property; the bindable
        /// collections also notify when their items change, but the List used for attachment
        /// answers does not.
        /// </summary>
        private BindableCollection<ListenPictureSortInfo> pictureList;
        private BindableCollection<string> sortAnswer;
        private BindableCollection<Tuple<int, string>> matchAnswer;
        private List<string> attachmentAnswer;
        private bool isAnswerTopic;
        private bool isCorrect;
        private bool isFinishTopic;
        private bool isEnableNextTopic;
        private bool isEnableSelected;
        private bool isSelectedAnswer;
        private bool isResetTopic;
        private bool isPlayAudio;
        private bool isCloseAudio;
        private bool isFillCurrent;
        private bool isSentenceFill;
        private bool isShowAudioIcon;
        private bool isShowTitleDesc;
        private bool isShowQuestion;
        private bool isShowCorrectAnswer;
        private bool isShowMyAnswer;
        private bool isShowSortAnswer;
        private bool isShowMatchAnswer;
        private bool isShowFillDesc;
        private bool isShowFillPrompt;
        private bool isOnlyButton;

        /// <summary>题目编号</summary>
        public int TopicId { get => topicId; set => Set(ref topicId, value); }
        /// <summary>题型 (2:默写 5:连词成句 7:连线 11/15:排序 22:选择)</summary>
        public int TopicType { get => topicType; set => Set(ref topicType, value); }
        /// <summary>题目类别</summary>
        public string TopicCategoryDesc { get => topicCategoryDesc; set => Set(ref topicCategoryDesc, value); }
        /// <summary>题目说明</summary>
        public string TopicTitleDesc { get => topicTitleDesc; set => Set(ref topicTitleDesc, value); }
        /// <summary>题目</summary>
        public string TopicQuestion { get => topicQuestion; set => Set(ref topicQuestion, value); }
        /// <summary>填空题原句</summary>
        public string FillTopicQuestion { get => fillTopicQuestion; set => Set(ref fillTopicQuestion, value); }
        /// <summary>正确答案</summary>
        public string TopicAnswer { get => topicAnswer; set => Set(ref topicAnswer, value); }
        /// <summary>我的答案</summary>
        public string MyTopicAnswer { get => myTopicAnswer; set => Set(ref myTopicAnswer, value); }
        /// <summary>题目音频</summary>
        public string TopicAudioUrl { get => topicAudioUrl; set => Set(ref topicAudioUrl, value); }
        /// <summary>音频开始(毫秒)</summary>
        public int TopicAudioStartTime { get => topicAudioStartTime; set => Set(ref topicAudioStartTime, value); }
        /// <summary>音频结束(毫秒)</summary>
        public int TopicAudioEndTime { get => topicAudioEndTime; set => Set(ref topicAudioEndTime, value); }
        /// <summary>录音路径(不含扩展名)</summary>
        public string RecordPath { get => recordPath; set => Set(ref recordPath, value); }
        /// <summary>题目宽度</summary>
        public double TopicWidth { get => topicWidth; set => Set(ref topicWidth, value); }
        /// <summary>得分</summary>
        public int TopicScore { get => topicScore; set => Set(ref topicScore, value); }
        /// <summary>重做次数</summary>
        public int RePraciteCount { get => rePraciteCount; set => Set(ref rePraciteCount, value); }
        /// <summary>听音排图的图片</summary>
        public BindableCollection<ListenPictureSortInfo> PictureList { get => pictureList; set => Set(ref pictureList, value); }
        /// <summary>排序答案</summary>
        public BindableCollection<string> SortAnswer { get => sortAnswer; set => Set(ref sortAnswer, value); }
        /// <summary>连线答案</summary>
        public BindableCollection<Tuple<int, string>> MatchAnswer { get => matchAnswer; set => Set(ref matchAnswer, value); }
        /// <summary>附件题作答</summary>
        public List<string> AttachmentAnswer { get => attachmentAnswer; set => Set(ref attachmentAnswer, value); }
        /// <summary>
        /// Set raises PropertyChanged only when the new value differs from the old one, so
        /// assigning the same value again leaves the view untouched.
        /// </summary>
        public bool IsAnswerTopic { get => isAnswerTopic; set => Set(ref isAnswerTopic, value); }
        /// <summary>
        /// The flags from here on are plain notifying bools with no logic; none of them sets
        /// another, so any combination the view needs has to be kept by the caller.
        /// </summary>
        public bool IsCorrect { get => isCorrect; set => Set(ref isCorrect, value); }
        public bool IsFinishTopic { get => isFinishTopic; set => Set(ref isFinishTopic, value); }
        public bool IsEnableNextTopic { get => isEnableNextTopic; set => Set(ref isEnableNextTopic, value); }
        public bool IsEnableSelected { get => isEnableSelected; set => Set(ref isEnableSelected, value); }
        public bool IsSelectedAnswer { get => isSelectedAnswer; set => Set(ref isSelectedAnswer, value); }
        public bool IsResetTopic { get => isResetTopic; set => Set(ref isResetTopic, value); }
        public bool IsPlayAudio { get => isPlayAudio; set => Set(ref isPlayAudio, value); }
        public bool IsCloseAudio { get => isCloseAudio; set => Set(ref isCloseAudio, value); }
        public bool IsFillCurrent { get => isFillCurrent; set => Set(ref isFillCurrent, value); }
        public bool IsSentenceFill { get => isSentenceFill; set => Set(ref isSentenceFill, value); }
        /// <summary>
        /// A new object starts with every visibility flag false, and so does a deserialized one
        /// whose JSON omits them.
        /// </summary>
        public bool IsShowAudioIcon { get => isShowAudioIcon; set => Set(ref isShowAudioIcon, value); }
        public bool IsShowTitleDesc { get => isShowTitleDesc; set => Set(ref isShowTitleDesc, value); }
        public bool IsShowQuestion { get => isShowQuestion; set => Set(ref isShowQuestion, value); }
        public bool IsShowCorrectAnswer { get => isShowCorrectAnswer; set => Set(ref isShowCorrectAnswer, value); }
        public bool IsShowMyAnswer { get => isShowMyAnswer; set => Set(ref isShowMyAnswer, value); }
        public bool IsShowSortAnswer { get => isShowSortAnswer; set => Set(ref isShowSortAnswer, value); }
        public bool IsShowMatchAnswer { get => isShowMatchAnswer; set => Set(ref isShowMatchAnswer, value); }
        public bool IsShowFillDesc { get => isShowFillDesc; set => Set(ref isShowFillDesc, value); }
        public bool IsShowFillPrompt { get => isShowFillPrompt; set => Set(ref isShowFillPrompt, value); }
        /// <summary>回顾题目(从结果中选题)时为true</summary>
        public bool IsOnlyButton { get => isOnlyButton; set => Set(ref isOnlyButton, value); }
    }

    /// <summary>
    /// 测试结果中的一题
    /// </summary>
    public class TestingTopicResultInfo
    {
        /// <summary>
        /// Auto-properties without change notification, so a bound view does not refresh if these
        /// change after being shown.
        /// </summary>
        public int TopicNo { get; set; }

        public int TopicId { get; set; }

        public int Score { get; set; }

        public bool IsCorrect { get; set; }
    }
}
