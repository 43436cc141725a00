/*
 * Drives a course media page: it loads one chapter's content by MediaId, turns it into bindable
 * sentence items, a play URL and template names, and reacts to view events for subtitles, font
 * size, sentence selection and moving to the next item. PageMediaType chooses the loading path in
 * SetMediaInfo. Path 1 reads the chapter from the local UserDBContext row and first refreshes that
 * row from CourseService when its content is empty or over a day old. Path 2 only reads the cached
 * row and falls back to the matching PlayList entry. OnInitialize, RefreshPage and NextContentPlay
 * (for items with IsWantPay false) call SetMediaInfo, and NextContentPlay sets MediaId and calls
 * ClearInfo before it; settings changed by the view are written to AppConfigDataInfo so later
 * loads pick them up.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using QuaroDor;
using RalletraControl.DataBase;
using RenraVex.Tables;

namespace ValdaTor.ViewModels
{
    /// <summary>
    /// 课程媒体视图模型
    /// </summary>
    public class CourseMediaViewModel : ViewModelBase
    {
        /// <summary>
        /// 媒体类型
        /// </summary>
        public int PageMediaType { get; set; }
        /// <summary>
        /// 节目Id
        /// </summary>
        public int ProgramId { get; set; }
        /// <summary>
        /// 节目价格
        /// </summary>
        public double ProgramPrice { get; set; }
        /// <summary>
        /// 是否显示网络错误提示
        /// </summary>
        private bool isShowNetErrorPrompt;
        /// <summary>
        /// 是否显示网络错误提示
        /// </summary>
        public bool IsShowNetErrorPrompt
        {
            get => isShowNetErrorPrompt;
            set => Set(ref isShowNetErrorPrompt, value);
        }
        /// <summary>
        /// 是否关闭
        /// </summary>
        private bool isClose;
        /// <summary>
        /// 是否关闭
        /// </summary>
        public bool IsClose
        {
            get => isClose;
            set => Set(ref isClose, value);
        }
        /// <summary>
        /// 载入播放列表
        /// </summary>
        private BindableCollection<PlayerListContentInfo> playList;
        /// <summary>
        /// 节目章节列表
        /// </summary>
        public BindableCollection<PlayerListContentInfo> PlayList
        {
            get => playList;
            set => Set(ref playList, value);
        }
        /// <summary>
        /// 列表子项模板名称
        /// </summary>
        private string listItemTemplateName;
        /// <summary>
        /// 列表子项模板名称
        /// </summary>
        public string ListItemTemplateName
        {
            get => listItemTemplateName;
            set => Set(ref listItemTemplateName, value);
        }

        /// <summary>
        /// Starts true, so subtitles are shown until ContentSubtitlesChanged passes a false
        /// BoolValue.
        /// </summary>
        private bool isShowSubtitles = true;

        public bool IsShowSubtitles
        {
            get => isShowSubtitles;
            set => Set(ref isShowSubtitles, value);
        }
        /// <summary>
        /// 当前播放语句
        /// </summary>
        private SentenceInfo currentPlaySentence;
        /// <summary>
        /// 当前播放语句
        /// </summary>
        public SentenceInfo CurrentPlaySentence
        {
            get => currentPlaySentence;
            set => Set(ref currentPlaySentence, value);
        }

        /// <summary>
        /// 句子起始时间
        /// </summary>
        private double sentenceStartPoint;
        /// <summary>
        /// 句子起始时间
        /// </summary>
        public double SentenceStartPoint
        {
            get => sentenceStartPoint;
            set => Set(ref sentenceStartPoint, value);
        }

        /// <summary>
        /// 列表当前选中索引
        /// </summary>
        private int currentSentenceSelectedIndex;
        /// <summary>
        /// 列表当前选中索引
        /// </summary>
        public int CurrentSentenceSelectedIndex
        {
            get => currentSentenceSelectedIndex;
            set => Set(ref currentSentenceSelectedIndex, value);
        }

        /// <summary>
        /// 语句编号
        /// </summary>
        private BindableCollection<double> sentenceCodeList;
        /// <summary>
        /// 语句编号
        /// </summary>
        public BindableCollection<double> SentenceCodeList
        {
            get => sentenceCodeList;
            set => Set(ref sentenceCodeList, value);
        }

        /// <summary>
        /// 媒体类型
        /// </summary>
        private int mediaType = -1;
        /// <summary>
        /// 媒体类型
        /// </summary>
        public int MediaType
        {
            // The field starts at -1 until SetMediaInfo maps a chapter type; -1 is outside 0–2, so
            // the code treats it like the non-video kinds, for example BackPageOperate then
            // reports IsBackgroundPlayAudio as true.
            get => mediaType;
            set => Set(ref mediaType, value);
        }
        /// <summary>
        /// 是否存在语句列表
        /// </summary>
        private bool isExistsSenList;
        /// <summary>
        /// 是否存在语句列表
        /// </summary>
        public bool IsExistsSenList
        {
            get => isExistsSenList;
            set => Set(ref isExistsSenList, value);
        }
        /// <summary>
        /// 句子列表
        /// </summary>
        private BindableCollection<SentenceInfo> sentenceList;
        /// <summary>
        /// 句子列表
        /// </summary>
        public BindableCollection<SentenceInfo> SentenceList
        {
            get => sentenceList;
            set => Set(ref sentenceList, value);
        }

        /// <summary>
        /// 是否启用菜单
        /// </summary>
        private bool isEnableMenu;
        /// <summary>
        /// 是否启用菜单
        /// </summary>
        public bool IsEnableMenu
        {
            get => isEnableMenu;
            set => Set(ref isEnableMenu, value);
        }

        /// <summary>
        /// 是否启用前进后退
        /// </summary>
        private bool isEnableForwardBack;
        /// <summary>
        /// 是否启用前进后退
        /// </summary>
        public bool IsEnableForwardBack
        {
            get => isEnableForwardBack;
            set => Set(ref isEnableForwardBack, value);
        }
        /// <summary>
        /// 是否启用切换
        /// </summary>
        private bool isEnablePlaySwitch;
        /// <summary>
        /// 是否启用切换
        /// </summary>
        public bool IsEnablePlaySwitch
        {
            get => isEnablePlaySwitch;
            set => Set(ref isEnablePlaySwitch, value);
        }

        /// <summary>
        /// 是否启用句子循环
        /// </summary>
        private bool isEnableSentenceLoop;
        /// <summary>
        /// 是否启用句子循环
        /// </summary>
        public bool IsEnableSentenceLoop
        {
            get => isEnableSentenceLoop;
            set => Set(ref isEnableSentenceLoop, value);
        }
        /// <summary>
        /// 播放Url
        /// </summary>
        private string playUrl;

        /// <summary>
        /// 播放Url
        /// </summary>
        public string PlayUrl
        {
            get => playUrl;
            set => Set(ref playUrl, value);
        }

        /// <summary>
        /// 媒体模板名称
        /// </summary>
        private string mediaTemplateName;
        /// <summary>
        /// 媒体模板名称
        /// </summary>
        public string MediaTemplateName
        {
            get => mediaTemplateName;
            set => Set(ref mediaTemplateName, value);
        }

        /// <summary>
        /// 媒体名称
        /// </summary>
        private string mediaName;
        /// <summary>
        /// 媒体名称
        /// </summary>
        public string MediaName
        {
            get => mediaName;
            set => Set(ref mediaName, value);
        }

        /// <summary>
        /// 媒体Id
        /// </summary>
        private int mediaId;
        /// <summary>
        /// 媒体Id
        /// </summary>
        public int MediaId
        {
            get => mediaId;
            set => Set(ref mediaId, value);
        }
        /// <summary>
        /// 节目名称
        /// </summary>
        private string programName;
        /// <summary>
        /// 节目名称
        /// </summary>
        public string ProgramName
        {
            get => programName;
            set => Set(ref programName, value);
        }
        /// <summary>
        /// 内容字幕切换
        /// </summary>
        /// <param name="args"></param>
        public void ContentSubtitlesChanged(SolnoroBaseEventArgs args)
        {
            // The show type is stored in the app config first, so SetMediaInfo uses it when it
            // builds the next sentence list, even when no list is loaded now.
            AppConfigDataInfo.AudioContentShowType = args.IntValue;
            IsShowSubtitles = args.BoolValue;
            // Value 3 leaves the current sentences untouched; other values set the two flags per
            // sentence. For example, 1 shows English and hides Chinese, 2 does the opposite, and 0
            // shows both.
            if (args.IntValue != 3)
            {
                SentenceList?.ForEach(p =>
                {
                    // Traced for IntValue 2: {0,1} does not contain 2, so English is hidden, and
                    // {0,2} does, so Chinese stays shown.
                    p.IsShowEnglishTranslation = new int[] { 0, 1 }.Contains(args.IntValue);
                    p.IsShowChineseTranslation = new int[] { 0, 2 }.Contains(args.IntValue);
                });
            }
        }

        /// <summary>
        /// 内容字体大小更改
        /// </summary>
        /// <param name="args"></param>
        public void ContentFontSizeChanged(SolnoroBaseEventArgs args)
        {
            AppConfigDataInfo.AudioContentFontSize = args.IntValue;
            // Only page type 1 applies the new size to the loaded sentences; for other page types
            // the stored config size takes effect when SetMediaInfo next builds the list, with 18
            // used while it is 0.
            switch (PageMediaType)
            {
                case 1:
                    // 字题
                    SentenceList?.ForEach(p =>
                    {
                        p.SentenceFontSize = args.IntValue;
                    });
                    break;
            }
        }
        /// <summary>
        /// 选中的句子
        /// </summary>
        /// <param name="info">句子</param>
        public void SelectedSentence(SentenceInfo info)
        {
            if (info != null)
            {
                // 赋值播放起始时间
                SentenceStartPoint = info.SentenceStartPoint;
                // Both assignments go through Set, so the property ends every call at -1 after
                // first carrying the sentence's start point.
                SentenceStartPoint = -1;
            }
        }
        /// <summary>
        /// 当前播放句子更改
        /// </summary>
        /// <param name="args">参数</param>
        public void CurrentSentenceChanged(SolnoroBaseEventArgs args)
        {
            // Negative indexes and null arguments are ignored. A non-negative index is used
            // directly on SentenceList, so it must be within the list's range.
            if (args != null && args.IntValue > -1)
            {
                if (SentenceList?.Count > 0)
                {
                    // The index and the sentence object are both updated, so the list selection
                    // and the current sentence stay in step.
                    CurrentSentenceSelectedIndex = args.IntValue;
                    CurrentPlaySentence = SentenceList[args.IntValue];
                }
            }
        }
        /// <summary>
        /// 下一个内容播放
        /// </summary>
        /// <param name="args">参数</param>
        public async Task NextContentPlay(SolnoroBaseEventArgs args)
        {
            if (args != null)
            {
                // SingleOrDefault throws InvalidOperationException when more than one PlayList
                // item has the same MediaId, so ids in PlayList must be unique; no match or a null
                // PlayList does nothing.
                var content = PlayList?.SingleOrDefault(p => p.MediaId == args.IntValue);
                if (content != null)
                {
                    // A paid item is not loaded here: the page publishes the program id with
                    // IsWantPay set, flags itself closed, and goes back.
                    if (content.IsWantPay)
                    {
                        // 跳转到节目详情集页面
                        await EventAggregator.PublishOnUIThreadAsync(new ProgramMessageTran { ProgramId = ProgramId, IsWantPay = true });
                        IsClose = true;
                        await BackPage();
                    }
                    else
                    {
                        // MediaId has to be set before SetMediaInfo, because both loading paths
                        // look up the database row and PlayList entry by it.
                        MediaId = content.MediaId;
                        MediaName = content.MediaName;
                        // Clearing first resets templates, lists, URL and selection, so the
                        // previous item's sentences are not shown while the next one loads;
                        // MediaType and the enable flags are not reset here and are recomputed by
                        // SetMediaInfo.
                        ClearInfo();
                        await SetMediaInfo();
                    }
                }
            }
        }
        /// <summary>
        /// 刷新页面
        /// </summary>
        public async Task RefreshPage()
        {
            // The error prompt is hidden before loading starts again.
            IsShowNetErrorPrompt = false;
            await SetMediaInfo();
        }
        /// <summary>
        /// 回退页面逻辑
        /// </summary>
        protected override async Task BackPageOperate()
        {
            // Media types 0–2 mark the page closed and publish Back with IsBackgroundPlayAudio
            // false. Types 3 and 4, and -1 before loading, keep IsClose unchanged and request
            // background audio.
            if (new[] { 0, 1, 2 }.Contains(MediaType))
            {
                IsClose = true;
            }
            await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran
            {
                MessageType = MainMessageType.Back,
                IsBackgroundPlayAudio = !(new[] { 0, 1, 2 }.Contains(MediaType))
            });
        }
        /// <summary>
        /// 内容初始化逻辑
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitialize()
        {
            // The empty template is set before the base initialization and the load, so the view
            // has a template to show until SetMediaInfo picks the real one.
            MediaTemplateName = "EmptyDataTemplate";
            await base.OnInitialize();
            await SetMediaInfo();
        }

        /// <summary>
        /// 清除信息
        /// </summary>
        private void ClearInfo()
        {
            MediaTemplateName = "EmptyDataTemplate";
            ListItemTemplateName = null;
            SentenceList = null;
            SentenceCodeList = null;
            PlayUrl = "";
            CurrentSentenceSelectedIndex = 0;
            CurrentPlaySentence = null;
        }

        /// <summary>
        /// 设置媒体信息
        /// </summary>
        private async Task SetMediaInfo()
        {
            // Loading is shown for both paths and hidden at the end; a PageMediaType other than 1
            // or 2 only turns the indicator on and off.
            await LoadingOperate(true, "加载中...", true);
            switch (PageMediaType)
            {
                case 1:
                    ListItemTemplateName = "SentenceItemTemplateSelector";
                    // The cached article row is found by MediaId. When none exists, its content is
                    // empty and the time falls back to 0, so the refresh condition below is met.
                    var uat = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(p => p.ArticleId == MediaId);
                    var artTime = uat?.LastUpdateTime ?? 0L;

                    // 1天后重新获取章节信息
                    if (string.IsNullOrEmpty(uat?.AritcleContent) || ((DateTime.Now - artTime.UnixTimeToDataTime()).TotalDays > 1 && Common.CheckNetWorkConnection()))
                    {
                        // When the call gives no data, nothing is written and the code below works
                        // from whatever row was already cached.
                        var res = await DataHandle<ChapterDataInfo>(() => CourseService.ServiceInstance.GetChapterListenInfo(MediaId), false);
                        if (res?.Data != null)
                        {
                            // A new article row is created only when none was cached. The program
                            // row that is found, or a new one built from the chapter data and
                            // ProgramPrice, is passed to AddEntity as well.
                            if (uat == null)
                            {
                                uat = new UserAritcleTable
                                {
                                    ArticleId = MediaId,
                                    AritcleName = res.Data.ChapterTitle,
                                    ProgramId = res.Data.ProgramId,
                                    LastUpdateTime = DateTime.Now.DateTimeToUnixTime()
                                };
                                var userProgram = await UserDBContext.Instance.GetEntityByWhere<UserProgramTable>(p => p.ProgramId == res.Data.ProgramId);
                                var up = userProgram ?? new UserProgramTable
                                {
                                    ProgramId = res.Data.ProgramId,
                                    ProgramName = res.Data.ProgramName,
                                    ProgramImage = res.Data.ProgramImage,
                                    ProgramPrice = ProgramPrice
                                };
                                await UserDBContext.Instance.AddEntity(up, false);
                            }
                            // The fetched chapter is stored in converted form in the row, and the
                            // page later reads it back from the row, so the display always comes
                            // from the database row and not straight from the service result.
                            uat.AritcleContent = ConvertToEncryString(res.Data, true, true);
                            uat.LastUpdateTime = DateTime.Now.DateTimeToUnixTime();
                            // 获取学习人数
                            uat.StudyPerson = PlayList?.SingleOrDefault(p => p.MediaId == MediaId)?.PlayNum ?? 0;
                            // StudyPerson comes from the PlayList entry's PlayNum, or 0 when the
                            // item is not in the list.
                            await UserDBContext.Instance.AddEntity(uat, false);
                        }
                    }

                    // A null or unconvertible row content gives null here and takes the failure
                    // branch below.
                    var artInfo = ConvertToObject<ChapterDataInfo>(uat?.AritcleContent, true, true);
                    if (artInfo != null)
                    {
                        // Chapter types above 4 map to 2 for type 7 and 1 otherwise; up to 4, type
                        // 3 maps to 4 and the rest to 3. For example, 5 gives 1, 7 gives 2, 3
                        // gives 4 and 4 gives 3.
                        MediaType = artInfo.Type > 4 ? artInfo.Type == 7 ? 2 : 1 : (artInfo.Type == 3 ? 4 : 3);

                        // Under that mapping MediaType 1 or 2 arises only from chapter types above
                        // 4, and those get a null media template here; types 3 and 4 use the audio
                        // template.
                        MediaTemplateName = new[] { 0, 1, 2 }.Contains(MediaType) ? null : "AudioPlayDataTemplate";
                        // Sentence looping is enabled only for chapter types 3 and 7, and this
                        // flag decides below whether SentenceCodeList is filled.
                        IsEnableSentenceLoop = new int[] { 3, 7 }.Contains(artInfo.Type);
                        SentenceList = artInfo.ContentList?.Select(p =>
                        {
                            // 如果为媒体类型转换为语句类型
                            if (new[] { 3, 4 }.Contains(artInfo.Type))
                            {
                                // The start time string is parsed only when no positive start
                                // point came with the item, so numeric start points are kept.
                                if (p.SentenceStartPoint <= 0)
                                {
                                    // Only the part after the first dot is padded, and string.Join
                                    // puts the dots back, so the string keeps its shape apart from
                                    // that padding.
                                    var strArr = p.SentenceStartTime.Split('.');
                                    // Left-pads the part after the first dot, if there is one, to
                                    // three digits, so "01:02.5" becomes "01:02.005" before it is
                                    // parsed into milliseconds; "01:02" is parsed as it is.
                                    if (strArr.Length > 1)
                                        strArr[1] = strArr[1].PadLeft(3, '0');
                                    p.SentenceStartTime = string.Join(".", strArr);
                                    // An empty start time string gives a start point of 0
                                    // milliseconds.
                                    p.SentenceStartPoint = string.IsNullOrEmpty(p.SentenceStartTime) ? 0 : p.SentenceStartTime.ConvertMinSecMilTimeString().TotalMilliseconds;
                                }
                            }
                            // SentenceType is 1 for chapter type 3, 2 for type 4 and 4 for any
                            // other type. The translation flags follow the stored show type: 1
                            // hides Chinese, 2 hides English, any other value shows both.
                            return new SentenceInfo
                            {
                                SentenceEnglish = p.SentenceEnglish,
                                SentenceChinese = p.SentenceChinese,
                                SentenceStartPoint = p.SentenceStartPoint == 0 ? 0 : p.SentenceStartPoint,
                                SentenceFontSize = AppConfigDataInfo.AudioContentFontSize == 0 ? 18 : AppConfigDataInfo.AudioContentFontSize,
                                SentenceType = artInfo.Type == 3 ? 1 : (artInfo.Type == 4 ? 2 : 4),
                                // 转换语句操作对象
                                SentenceOperate = p.SentenceOperate?.Select(so => new TextOperateInfo
                                {
                                    StartPosition = so.StartPosition,
                                    OperateLength = so.OperateLength,
                                    TextColor = so.TextColor,
                                    IsBold = so.IsBold == 1
                                }).ToBindableCollection(),
                                IsShowChineseTranslation = AppConfigDataInfo.AudioContentShowType != 1,
                                IsShowEnglishTranslation = AppConfigDataInfo.AudioContentShowType != 2
                            };
                        })?.ToBindableCollection();

                        // When looping is enabled, the start points are copied in sentence order,
                        // so the nth code matches the nth sentence. Without looping the list is
                        // null.
                        SentenceCodeList = IsEnableSentenceLoop ? SentenceList?.Select(p => p.SentenceStartPoint).ToBindableCollection() : null;
                        // 解析参数
                        PlayUrl = artInfo.AudioPlayUrl;
                    }
                    else
                    {
                        // On failure the page flags itself closed, leaves MediaType at -1 and
                        // shows the network message after a one second delay.
                        MediaType = 3;
                        MediaTemplateName = "AudioPlayDataTemplate";
                        IsClose = true;
                        MediaType = -1;
                        await Task.Delay(1000);
                        NotifyInfo("网络不畅，获取内容失败");
                    }
                    // Both flags are set on success and on failure alike.
                    IsEnablePlaySwitch = true;
                    IsEnableMenu = true;
                    break;
                case 2:
                    // This path reads only the cached row. It makes no service request, and the
                    // result of the age check below is not used.
                    var artVRes = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(p => p.ArticleId == MediaId);
                    var artVTime = artVRes?.LastUpdateTime ?? 0L;

                    // 1天后重新获取章节信息
                    if (artVRes != null && (DateTime.Now - artVTime.UnixTimeToDataTime()).TotalDays > 1)
                    {
                        Common.CheckNetWorkConnection();
                    }

                    // When no row or content is cached, artVInfo is null and the type, sentences
                    // and URL come from the PlayList entry instead.
                    var artVInfo = ConvertToObject<ChapterDataInfo>(artVRes?.AritcleContent, true, true);
                    // 获取媒体类型
                    var chapterInfo = PlayList?.SingleOrDefault(p => p.MediaId == MediaId);
                    // With neither a cached chapter nor a PlayList entry the type is 0. It maps to
                    // MediaType 3 and so to the audio template.
                    var type = artVInfo == null ? (chapterInfo?.MediaType ?? 0) : artVInfo.Type;
                    // Same type mapping as path 1. Here MediaType 0–2 selects the video template
                    // instead of no template.
                    MediaType = type > 4 ? type == 7 ? 2 : 1 : (type == 3 ? 4 : 3);
                    MediaTemplateName = new[] { 0, 1, 2 }.Contains(MediaType) ? "VideoPlayDataTemplate" : "AudioPlayDataTemplate";
                    ListItemTemplateName = "SentenceItemTemplateSelector";
                    // These sentences carry only the Chinese text and formatting. The Chinese flag
                    // depends on the text being non-empty, and the list is null when there is no
                    // cached chapter or content list.
                    SentenceList = artVInfo?.ContentList?.Select(p => new SentenceInfo
                    {
                        SentenceChinese = p.SentenceChinese,
                        IsShowChineseTranslation = !string.IsNullOrEmpty(p.SentenceChinese),
                        SentenceType = artVInfo.Type == 3 ? 1 : (artVInfo.Type == 4 ? 2 : 4),
                        SentenceOperate = p.SentenceOperate?.Select(so => new TextOperateInfo
                        {
                            StartPosition = so.StartPosition,
                            OperateLength = so.OperateLength,
                            TextColor = so.TextColor,
                            IsBold = so.IsBold == 1
                        }).ToBindableCollection(),
                        SentenceFontSize = AppConfigDataInfo.AudioContentFontSize == 0 ? 18 : AppConfigDataInfo.AudioContentFontSize
                    }).ToBindableCollection();
                    IsExistsSenList = SentenceList?.Count > 0;
                    // Cached chapter types above 4 play the video URL and the rest the audio URL;
                    // without a cached chapter the PlayList entry's URL is used, or null.
                    PlayUrl = artVInfo != null ? artVInfo.Type > 4 ? artVInfo.VideoPlayUrl : artVInfo.AudioPlayUrl : chapterInfo?.MediaPlayUrl;

                    // Video kinds (0–2) get forward and back but no switching or menu; other kinds
                    // get the reverse.
                    IsEnablePlaySwitch = !new[] { 0, 1, 2 }.Contains(MediaType);
                    IsEnableForwardBack = new[] { 0, 1, 2 }.Contains(MediaType);
                    IsEnableMenu = !new[] { 0, 1, 2 }.Contains(MediaType);
                    break;
            }
            // Loading is hidden after both paths, and after the failure branch of path 1 too.
            await LoadingOperate(false);
        }
    }
}
