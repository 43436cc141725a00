/*
 * Represents one lesson sentence as a bindable object that carries both its content and its
 * per-view state. The content is the English and Chinese text, audio url, start and end points,
 * image and word lists. The state covers reading and practice: playback, recording, score,
 * selection, masking and which translations to show. Every setter goes through
 * PropertyChangedBase.Set, which stores and notifies only when the value changes, so setting
 * IsPlay to its current value raises nothing. The class checks no ranges and links no fields: a
 * score, a record path or a start and end point is stored exactly as the caller sets it.
 */
using System.Collections.Generic;
using Caliburn.Micro;

namespace RenraVex
{
    /// <summary>
    /// 句子对象
    /// </summary>
    public class SentenceInfo : PropertyChangedBase
    {
        /// <summary>
        /// 句子Id
        /// </summary>
        private int sentenceId;
        public int SentenceId
        {
            get { return sentenceId; }
            set { Set(ref sentenceId, value); }
        }
        /// <summary>
        /// 句子英文内容
        /// </summary>
        private string sentenceEnglish;
        public string SentenceEnglish
        {
            get { return sentenceEnglish; }
            set { Set(ref sentenceEnglish, value); }
        }
        /// <summary>
        /// 句子中文内容
        /// </summary>
        private string sentenceChinese;
        public string SentenceChinese
        {
            get { return sentenceChinese; }
            set { Set(ref sentenceChinese, value); }
        }
        /// <summary>
        /// 句子音频文件路径
        /// </summary>
        private string sentencePlayUrl;
        public string SentencePlayUrl
        {
            get { return sentencePlayUrl; }
            set { Set(ref sentencePlayUrl, value); }
        }
        /// <summary>
        /// 句子字体大小
        /// </summary>
        private int sentenceFontSize;
        /// <summary>
        /// The font size has no bounds; zero or negative values are stored as given.
        /// </summary>
        public int SentenceFontSize
        {
            get { return sentenceFontSize; }
            set { Set(ref sentenceFontSize, value); }
        }
        /// <summary>
        /// 句子开始播放的时间点
        /// </summary>
        private double sentenceStartPoint;
        /// <summary>
        /// Start and end points are set separately, and nothing here checks that SentenceStartPoint
        /// is below SentenceEndPoint, so a span played from one to the other depends on the caller
        /// setting both.
        /// </summary>
        public double SentenceStartPoint
        {
            get { return sentenceStartPoint; }
            set { Set(ref sentenceStartPoint, value); }
        }
        /// <summary>
        /// 句子结束播放的时间点
        /// </summary>
        private double sentenceEndPoint;
        public double SentenceEndPoint
        {
            get { return sentenceEndPoint; }
            set { Set(ref sentenceEndPoint, value); }
        }
        /// <summary>
        /// 句子类型：1、初始；2、由英文引导的句子；3、由中文引导的句子
        /// </summary>
        private int sentenceType;
        /// <summary>
        /// Codes are not validated; any int is kept.
        /// </summary>
        public int SentenceType
        {
            get { return sentenceType; }
            set { Set(ref sentenceType, value); }
        }
        /// <summary>
        /// 单词列表
        /// </summary>
        private BindableCollection<TextOperateInfo> sentenceOperate;
        /// <summary>
        /// SentenceOperate and OperateList both hold TextOperateInfo items but are separate fields;
        /// filling one leaves the other as it was.
        /// </summary>
        public BindableCollection<TextOperateInfo> SentenceOperate
        {
            get { return sentenceOperate; }
            set { Set(ref sentenceOperate, value); }
        }
        /// <summary>
        /// 句子图片
        /// </summary>
        private string imageUrl;
        public string ImageUrl
        {
            get { return imageUrl; }
            set { Set(ref imageUrl, value); }
        }
        /// <summary>
        /// 是否显示句子图片
        /// </summary>
        private bool isShowImg;
        public bool IsShowImg
        {
            get { return isShowImg; }
            set { Set(ref isShowImg, value); }
        }
        /// <summary>
        /// 是否展示句子中文翻译 - 阅读室
        /// </summary>
        private bool isShowChineseTranslation;
        public bool IsShowChineseTranslation
        {
            get { return isShowChineseTranslation; }
            set { Set(ref isShowChineseTranslation, value); }
        }
        /// <summary>
        /// 是否展示句子英文翻译 - 阅读室
        /// </summary>
        private bool isShowEnglishTranslation;
        public bool IsShowEnglishTranslation
        {
            get { return isShowEnglishTranslation; }
            set { Set(ref isShowEnglishTranslation, value); }
        }
        /// <summary>
        /// 是否允许划词操作 - 阅读室
        /// </summary>
        private bool isEnableRowingWord;
        public bool IsEnableRowingWord
        {
            get { return isEnableRowingWord; }
            set { Set(ref isEnableRowingWord, value); }
        }
        /// <summary>
        /// 是否是选择的句子
        /// </summary>
        private bool isSelectedSentence;
        public bool IsSelectedSentence
        {
            get { return isSelectedSentence; }
            set { Set(ref isSelectedSentence, value); }
        }
        /// <summary>
        /// 是否允许测试 - 练习室
        /// </summary>
        private bool isEnableTest;
        public bool IsEnableTest
        {
            get { return isEnableTest; }
            set { Set(ref isEnableTest, value); }
        }
        /// <summary>
        /// 是否正在播放
        /// </summary>
        private bool isPlay;
        public bool IsPlay
        {
            get { return isPlay; }
            set { Set(ref isPlay, value); }
        }
        /// <summary>
        /// 是否有录音文件
        /// </summary>
        private bool isHasRecord;
        /// <summary>
        /// IsHasRecord and RecordPath are set independently, so IsHasRecord can be true while
        /// RecordPath is still null.
        /// </summary>
        public bool IsHasRecord
        {
            get { return isHasRecord; }
            set { Set(ref isHasRecord, value); }
        }
        /// <summary>
        /// 录音文件路径 
        /// </summary>
        private string recordPath;
        public string RecordPath
        {
            get { return recordPath; }
            set { Set(ref recordPath, value); }
        }
        /// <summary>
        /// 是否已播放完成录音
        /// </summary>
        private bool isPlayRecordFinished;
        public bool IsPlayRecordFinished
        {
            get { return isPlayRecordFinished; }
            set { Set(ref isPlayRecordFinished, value); }
        }
        /// <summary>
        /// 得分
        /// </summary>
        private int sentenceScore;
        /// <summary>
        /// The score is an int with no range check, and IsShowScore alone decides whether it is
        /// displayed.
        /// </summary>
        public int SentenceScore
        {
            get { return sentenceScore; }
            set { Set(ref sentenceScore, value); }
        }
        /// <summary>
        /// 是否展示得分
        /// </summary>
        private bool isShowScore;
        public bool IsShowScore
        {
            get { return isShowScore; }
            set { Set(ref isShowScore, value); }
        }
        /// <summary>
        /// 提示音频类型 0、文字+录音 1、文字+提示音+录音 2、录音
        /// </summary>
        private int promptAudioType;
        /// <summary>
        /// Like SentenceType, this is stored without checks, so values outside the listed codes are
        /// kept as given.
        /// </summary>
        public int PromptAudioType
        {
            get { return promptAudioType; }
            set { Set(ref promptAudioType, value); }
        }
        /// <summary>
        /// 选中时的背景
        /// </summary>
        private string selectedBackground;
        public string SelectedBackground
        {
            get { return selectedBackground; }
            set { Set(ref selectedBackground, value); }
        }
        /// <summary>
        /// 句子操作数据集
        /// </summary>
        private List<TextOperateInfo> operateList;
        /// <summary>
        /// A plain List raises no events when its items change. Set compares references, so
        /// reassigning the same list after changing it also raises nothing. A bound view refreshes
        /// only when a different list is assigned.
        /// </summary>
        public List<TextOperateInfo> OperateList
        {
            get => operateList;
            set { Set(ref operateList, value); }
        }
        /// <summary>
        /// 是否有遮罩
        /// </summary>
        private bool isMask;

        /// <summary>
        /// The expression-bodied accessors behave like the block form above: Set stores and
        /// notifies only when the value changes.
        /// </summary>
        public bool IsMask
        {
            get => isMask;
            set => Set(ref isMask, value);
        }
    }
}
