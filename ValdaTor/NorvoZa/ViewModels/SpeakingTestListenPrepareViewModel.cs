/*
 * Drives the listening step before a speaking test: it loads a chapter's sentences, starts
 * playback at the first one, and then moves on or repeats sentences as the player reports
 * positions. LoadSentenceList, SelectedSentence and MediaPositionHandle all pass through
 * SentenceOperate, which is the only place that sets MediaPlayUrl, seeks through MediaPosition and
 * turns IsPlay on. SingleSentenceText holds either "开启" or "关闭" and chooses between moving on and
 * repeating the current sentence. IsStop is set to true before each navigation away: to the test,
 * to the ranking, or back.
 */
using Caliburn.Micro;
using QuaroDor;
using ValdaTor;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace NorvoZa.ViewModels
{
    public class SpeakingTestListenPrepareViewModel : ViewModelBase
    {
        bool isStop = false;

        public int ChapterId { get; set; }

        /// <summary>
        /// 单元ID
        /// </summary>
        public int UnitId { get; set; }

        /// <summary>
        /// 书籍ID
        /// </summary>
        public int BookId { get; set; }

        /// <summary>
        /// 是否停止播放
        /// </summary>
        public bool IsStop
        {
            get { return isStop; }
            set { this.Set(ref isStop, value); }
        }

        /// <summary>
        /// 是否开始播放
        /// </summary>
        bool isPlay = false;

        public bool IsPlay
        {
            get { return isPlay; }
            set { this.Set(ref isPlay, value); }
        }

        /// <summary>
        /// 是否显示遮罩
        /// </summary>
        bool isShowMask = false;

        public bool IsShowMask
        {
            get { return isShowMask; }
            set { this.Set(ref isShowMask, value); }
        }

        /// <summary>
        /// 单句循环
        /// </summary>
        string singleSentenceText;

        public string SingleSentenceText
        {
            get { return singleSentenceText; }
            set { this.Set(ref singleSentenceText, value); }
        }

        /// <summary>
        /// 当前播放的句子
        /// </summary>
        SentenceInfo currentPlaySentence;

        public SentenceInfo CurrentPlaySentence
        {
            get { return currentPlaySentence; }
            set { this.Set(ref currentPlaySentence, value); }
        }

        /// <summary>
        /// 选中语句索引
        /// </summary>
        int currentSentenceSelectedIndex;

        public int CurrentSentenceSelectedIndex
        {
            get { return currentSentenceSelectedIndex; }
            set { this.Set(ref currentSentenceSelectedIndex, value); }
        }

        /// <summary>
        /// 语句列表
        /// </summary>
        BindableCollection<SentenceInfo> sentenceList;

        public BindableCollection<SentenceInfo> SentenceList
        {
            get { return sentenceList; }
            set { this.Set(ref sentenceList, value); }
        }

        /// <summary>
        /// 播放进度
        /// </summary>
        double mediaPosition;

        public double MediaPosition
        {
            get { return mediaPosition; }
            set { this.Set(ref mediaPosition, value); }
        }

        /// <summary>
        /// 播放地址
        /// </summary>
        string mediaPlayUrl;

        public string MediaPlayUrl
        {
            get { return mediaPlayUrl; }
            set { this.Set(ref mediaPlayUrl, value); }
        }

        /// <summary>
        /// 开始测试
        /// </summary>
        public async Task StartTest()
        {
            IsStop = true;

            // Hands on the sentence list as a plain List copy, or null when no sentences were
            // loaded, together with the chapter, unit and book ids given to this page.
            await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran()
            {
                MessageType = MainMessageType.SpeakingTestDetail,
                Id = ChapterId,
                UnitId = UnitId,
                BookId = BookId,
                SentenceList = SentenceList?.ToList()
            });
        }

        public async Task MediaPositionHandle(SolnoroBaseEventArgs args)
        {
            if (args != null)
            {
                // BoolValue true marks playback as stopped. With "关闭", the last sentence goes
                // through SentenceOperate's not-playing path, which reloads its URL, seeks to its
                // start and sets IsPlay again after 250 ms.
                if (args.BoolValue)
                {
                    IsPlay = false;
                    if (SingleSentenceText == "关闭")
                        await SentenceOperate(SentenceList.LastOrDefault(), false);
                }
                else
                {
                    double position = args.DoubleValue;
                    // A lifted comparison against a null CurrentPlaySentence is false, so
                    // positions are ignored until a sentence is current, and again right after it
                    // is cleared below.
                    if (position >= CurrentPlaySentence?.SentenceEndPoint)
                    {
                        // Nothing moves on from the last sentence, because the index must be below
                        // Count - 1; with 5 sentences, index 4 stops here.
                        if (IsPlay && CurrentSentenceSelectedIndex < SentenceList.Count - 1)
                        {
                            // Clearing the current sentence makes SentenceOperate's id comparison
                            // always differ, so even a repeat of the same sentence is applied.
                            CurrentPlaySentence = null;
                            // With "关闭", the same index is replayed with isAuto false, which seeks
                            // back to its start. With "开启", the next index is taken with isAuto
                            // true, so only the index and the current sentence change and the
                            // player keeps running. Example: at index 2, "关闭" reselects 2 and
                            // seeks, while "开启" selects 3 without seeking.
                            await SentenceOperate(SentenceList[SingleSentenceText == "关闭" ? CurrentSentenceSelectedIndex : CurrentSentenceSelectedIndex + 1], SingleSentenceText == "开启");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 选中单句
        /// </summary>
        public async Task SelectedSentence(SentenceInfo info)
        {
            await SentenceOperate(info, false);
        }


        /// <summary>
        /// 单句循环开启关闭
        /// </summary>
        public void SingleSentenceLoop() => SingleSentenceText = SingleSentenceText == "开启" ? "关闭" : "开启";

        /// <summary>
        /// 口语排行
        /// </summary>
        public async Task SpeaktingTestRank()
        {
            IsStop = true;
            await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran()
            {
                MessageType = MainMessageType.SpeakingRank,
                Id = ChapterId,
            });
        }

        protected override Task BackPageOperate()
        {
            IsStop = true;
            return base.BackPageOperate();
        }

        protected override Task OnInitialize()
        {
            // Looping starts at "开启". The mask stays up until SentenceOperate handles a sentence,
            // so if no sentences load, nothing lowers it.
            SingleSentenceText = "开启";
            IsShowMask = true;
            return LoadingDataOperateInfo(LoadSentenceList());
        }


        /// <summary>
        /// 语句操作
        /// </summary>
        async Task SentenceOperate(SentenceInfo info, bool isAuto)
        {
            if (info != null)
            {
                // While playing, only a different sentence changes anything: the index and current
                // sentence are updated, and a seek happens only when isAuto is false. Reselecting
                // the sentence that is already playing just lowers the mask.
                if (IsPlay == true)
                {
                    if (info.SentenceId != CurrentPlaySentence?.SentenceId)
                    {
                        CurrentSentenceSelectedIndex = SentenceList.FindIndex(p => p.SentenceId == info.SentenceId);
                        CurrentPlaySentence = info;
                        if (!isAuto)
                        {
                            MediaPosition = info.SentenceStartPoint;
                            // Resetting to -1 right after the seek keeps the stored value off any
                            // start point, so a later seek to the same start is still a change of
                            // value.
                            MediaPosition = -1;
                        }
                    }
                }
                else
                {
                    MediaPlayUrl = info.SentencePlayUrl;
                    MediaPosition = info.SentenceStartPoint;
                    MediaPosition = -1;
                    CurrentSentenceSelectedIndex = SentenceList.FindIndex(p => p.SentenceId == info.SentenceId);
                    CurrentPlaySentence = info;
                    // IsPlay turns on only after this 250 ms delay, so MediaPositionHandle cannot
                    // advance during it, because its advance branch requires IsPlay.
                    await Task.Delay(250);
                    IsPlay = true;
                }
                IsShowMask = false;
            }
        }

        /// <summary>
        /// 加载句子列表
        /// </summary>
        async Task LoadSentenceList()
        {
            var response = await DataHandle(async () =>
              {
                  return await CourseService.ServiceInstance.GetChapterSpeakingInfo(ChapterId);
              });

            if (response.Data?.Count > 0)
            {
                SentenceList = response.Data.Select(p => new SentenceInfo()
                {
                    SentenceId = p.SentenceId,
                    SentenceEnglish = p.SentenceEnglish,
                    SentenceChinese = p.SentenceChinese,
                    SentencePlayUrl = p.VoiceUrl,
                    SentenceStartPoint = p.StartTime,
                    SentenceEndPoint = p.EndTime,
                    SentenceFontSize = 20,
                    IsShowEnglishTranslation = true,
                    IsShowChineseTranslation = true,
                }).ToBindableCollection();

                // The first sentence is selected while IsPlay is still false, so it takes the
                // loading path and playback starts as soon as the list arrives.
                if (SentenceList?.Count > 0)
                    await SelectedSentence(SentenceList[0]);
            }
        }
    }
}
