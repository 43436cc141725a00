/*
 * Shows the score detail of one speaking recording, lets the user like it, and plays its sentence
 * recordings one after another. OnInitialize loads the detail for RecordId through the course
 * service. It fills the scores, their color strings, the counts and the sentence list, and it
 * caches the book, unit and chapter ids that the two navigation methods later publish. Playback is
 * driven by flags: PlayStopAudio picks the first sentence and raises IsPlay, and
 * MediaPositionHandle moves to the next sentence on each true BoolValue until the list ends. Both
 * navigation methods clear IsPlayAudio before they publish.
 */
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using NorvoZa.Models;
using RalletraControl.Common;
using System;
using System.Linq;
using System.Threading.Tasks;
using static QuaroDor.SolnoRoEnumerableExtension;

namespace NorvoZa.ViewModels
{
    public class SpeakWorkResultViewModel : ValdaTor.ViewModelBase
    {
        /// <summary>
        /// Set only by LoadDetailInfo from the loaded record; if the load returns no data they stay
        /// 0, and the navigation messages then carry 0.
        /// </summary>
        private int chapterId;
        private int unitId;
        private int bookId;
        /// <summary>
        /// Must be assigned before initialization, because the detail request, the like request and
        /// the stored like-time key all use it.
        /// </summary>
        public int RecordId { get; set; }

        private bool isWordResult;
        public bool IsWordResult
        {
            get => isWordResult;
            set => Set(ref isWordResult, value);
        }

        private int scorePercent;
        public int ScorePercent
        {
            get => scorePercent;
            set => Set(ref scorePercent, value);
        }
        
        private bool isCanPraiseRecord;
        public bool IsCanPraiseRecord
        {
            get => isCanPraiseRecord;
            set => Set(ref isCanPraiseRecord, value);
        }

        private bool isShowComment;
        public bool IsShowComment
        {
            get => isShowComment;
            set => Set(ref isShowComment, value);
        }

        private SpeakRecordSentenceInfo currentPlaySentence;
        public SpeakRecordSentenceInfo CurrentPlaySentence
        {
            get => currentPlaySentence;
            set => Set(ref currentPlaySentence, value);
        }

        private int currentSentenceSelectedIndex;
        public int CurrentSentenceSelectedIndex
        {
            get => currentSentenceSelectedIndex;
            set => Set(ref currentSentenceSelectedIndex, value);
        }

        private BindableCollection<SpeakRecordSentenceInfo> sentenceList;
        public BindableCollection<SpeakRecordSentenceInfo> SentenceList
        {
            get => sentenceList;
            set => Set(ref sentenceList, value);
        }

        private bool isPlayAudio;
        public bool IsPlayAudio
        {
            get => isPlayAudio;
            set => Set(ref isPlayAudio, value);
        }

        private string synthesisForeground;
        public string SynthesisForeground
        {
            get => synthesisForeground;
            set => Set(ref synthesisForeground, value);
        }

        private int synthesis;
        public int Synthesis
        {
            get => synthesis;
            set => Set(ref synthesis, value);
        }

        private string integrityForeground;
        public string IntegrityForeground
        {
            get => integrityForeground;
            set => Set(ref integrityForeground, value);
        }

        private int integrity;
        public int Integrity
        {
            get => integrity;
            set => Set(ref integrity, value);
        }

        private string fluencyForeground;
        public string FluencyForeground
        {
            get => fluencyForeground;
            set => Set(ref fluencyForeground, value);
        }

        private int fluency;
        public int Fluency
        {
            get => fluency;
            set => Set(ref fluency, value);
        }

        private string accuracyForeground;
        public string AccuracyForeground
        {
            get => accuracyForeground;
            set => Set(ref accuracyForeground, value);
        }

        private int accuracy;

        public int Accuracy
        {
            get => accuracy;
            set => Set(ref accuracy, value);
        }

        private int praiseCount;
        public int PraiseCount
        {
            get => praiseCount;
            set => Set(ref praiseCount, value);
        }

        private int playCount;
        public int PlayCount
        {
            get => playCount;
            set => Set(ref playCount, value);
        }

        private string chapterName;
        public string ChapterName
        {
            get => chapterName;
            set => Set(ref chapterName, value);
        }

        private string headImage;
        public string HeadImage
        {
            get => headImage;
            set => Set(ref headImage, value);
        }

        private bool isMyWork;
        public bool IsMyWork
        {
            get => isMyWork;
            set => Set(ref isMyWork, value);
        }

        private bool isSubmit;
        public bool IsSubmit
        {
            get => isSubmit;
            set => Set(ref isSubmit, value);
        }

        private string nickName;
        public string NickName
        {
            get => nickName;
            set => Set(ref nickName, value);
        }

        public async Task EnterRankDetail()
        {
            // Playback is switched off before publishing; the rank message carries only chapterId.
            await CloseAudio();
            await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran()
            {
                MessageType = MainMessageType.SpeakingRank,
                Id = chapterId
            });
        }

        public async Task EnterWorkPrepare()
        {
            await CloseAudio();
            // Unlike the rank message, this one also carries the unit and book ids cached by
            // LoadDetailInfo.
            await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran()
            {
                MessageType = MainMessageType.SpeakingPrepare,
                Id = chapterId,
                UnitId = unitId,
                BookId = bookId
            });
        }

        /// <summary>
        /// A like is allowed again one day after the last successful one on this record; the time
        /// saved here is what LoadDetailInfo compares against.
        /// </summary>
        public async Task WorksPraise()
        {
            var isPraised = await RaldaVel.CourseService.ServiceInstance.PraiseRecordRequestSubmit(RecordId);
            if (isPraised)
            {
                IsCanPraiseRecord = false;
                // The key includes RecordId, so each record keeps its own like time. The false
                // flag matches the one passed to UnixTimeToDataTime when LoadDetailInfo reads the
                // time back.
                await this.SaveContentInfo(DateTime.Now.DateTimeToUnixTime(false),$"PraiseRecordTime{RecordId}");
                NotifyInfo("点赞成功");
            }
            else
            {
                // On failure IsCanPraiseRecord keeps its value, so the user can try again.
                NotifyInfo("点赞失败,请重试");
            }
        }

        public void WriteComment()
        {
            // Setting true and then false gives a bound view a one-off change notification and
            // leaves the property false, so every later call can fire again.
            IsShowComment = true;
            IsShowComment = false;
        }

        public async Task PlayStopAudio()
        {
            // Does nothing when SentenceList is null or empty, so IsPlayAudio turns on only when
            // there is something to play.
            if (SentenceList?.Count > 0)
            {
                IsPlayAudio = !IsPlayAudio;
                if (IsPlayAudio)
                {
                    // Playback restarts from the first sentence instead of resuming; the 250 ms
                    // pause separates the source change from the IsPlay signal.
                    CurrentSentenceSelectedIndex = 0;
                    CurrentPlaySentence = SentenceList[0];
                    MediaPlayUrl = SentenceList[0].SentenceVoice;
                    await Task.Delay(250);
                    IsPlay = true;
                }
                else
                {
                    // Stopping only raises IsStop; the current index and sentence stay where they
                    // were.
                    IsStop = true;
                }
            }
        }

        private bool isStop;
        public bool IsStop
        {
            get => isStop;
            set => Set(ref isStop, value);
        }

        private bool isPlay;
        public bool IsPlay
        {
            get => isPlay;
            set => Set(ref isPlay, value);
        }

        public async void MediaPositionHandle(SolnoroBaseEventArgs args)
        {
            // A null argument or a false BoolValue is ignored; only a true value moves playback
            // forward.
            if (args != null && args.BoolValue)
            {
                // Example with three sentences: at index 0 or 1 playback moves to 1 or 2, and at
                // index 2 (Count - 1) it ends by clearing IsPlayAudio. SentenceList is read
                // without a null check, so this relies on it being set, as PlayStopAudio requires
                // before it starts.
                if (CurrentSentenceSelectedIndex >= SentenceList.Count - 1)
                {
                    IsPlayAudio = false;
                }
                else
                {
                    CurrentSentenceSelectedIndex++;
                    CurrentPlaySentence = SentenceList[CurrentSentenceSelectedIndex];
                    // Clearing the source first means Set sees a change even when two sentences
                    // share the same voice string, so the player is handed the source again.
                    MediaPlayUrl = null;
                    MediaPlayUrl = CurrentPlaySentence.SentenceVoice;
                    await Task.Delay(150);
                    // Passing through -1 forces a change notification for MediaPosition even when
                    // it already holds 0, so a binding receives position 0 again.
                    MediaPosition = -1;
                    MediaPosition = 0;
                    await Task.Delay(250);
                    IsPlay = true;
                }
            }
        }

        private double mediaPosition;
        public double MediaPosition
        {
            get => mediaPosition;
            set => Set(ref mediaPosition, value);
        }

        private string mediaPlayUrl;

        public string MediaPlayUrl
        {
            get => mediaPlayUrl;
            set => Set(ref mediaPlayUrl, value);
        }

        /// <summary>
        /// Runs LoadDetailInfo inside LoadingDataOperateInfo with a loading message.
        /// </summary>
        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadDetailInfo(), "加载中...", true);
        }

        /// <summary>
        /// Only clears IsPlayAudio, without raising IsStop, and it completes without awaiting
        /// anything.
        /// </summary>
        private async Task CloseAudio()
        {
            IsPlayAudio = false;
        }
        
        private async Task LoadDetailInfo()
        {
            // DataHandle wraps the service call; when res.Data is null no property is touched and
            // everything keeps its default.
            var res = await this.DataHandle(async () =>
            {
                return await RaldaVel.CourseService.ServiceInstance.GetRecordScoreDetailInfo(RecordId);
            });

            if (res.Data != null)
            {
                bookId = res.Data.BookId;
                unitId = res.Data.UnitId;
                chapterId = res.Data.ChapterId;
                HeadImage = res.Data.UserIcon;
                ChapterName = res.Data.ChapterName;
                PlayCount = res.Data.PlayNum;
                PraiseCount = res.Data.PraiseNum;
                Accuracy = res.Data.Accuracy;
                // A score of 60 or more gets the first color string and 59 or less the second, so
                // Accuracy 60 gets "#FF00D47A" and 59 gets "#FFFF3300". Fluency, Integrity and the
                // overall Point shown as Synthesis follow the same rule.
                AccuracyForeground = res.Data.Accuracy > 59 ? "#FF00D47A" : "#FFFF3300";
                Fluency = res.Data.Fluency;
                FluencyForeground = res.Data.Fluency > 59 ? "#FF00D47A" : "#FFFF3300";
                Integrity = res.Data.Integrity;
                IntegrityForeground = res.Data.Integrity > 59 ? "#FF00D47A" : "#FFFF3300";
                Synthesis = res.Data.Point;
                SynthesisForeground = res.Data.Point > 59 ? "#FF00D47A" : "#FFFF3300";
                // SentenceList becomes null, not empty, when TestResult is null, which the
                // null-conditional Count checks allow for.
                SentenceList = res.Data.TestResult?.Select(p => new SpeakRecordSentenceInfo()
                {
                    SentenceId = p.SentenceId, SentenceEnglish = p.English, SentenceChinese = p.Chinese, SentenceVoice = p.Voice
                })?.ToBindableCollection();
                if (SentenceList?.Count > 0)
                {
                    CurrentSentenceSelectedIndex = 0;
                    CurrentPlaySentence = SentenceList[0];
                }

                // Reads the value WorksPraise saved under the same per-record key.
                var praiseRecordTime = await this.GetContentInfo<long>($"PraiseRecordTime{RecordId}");
                // Liking is allowed if the record is not yet liked, if no like time was ever
                // stored for this record, or if the stored one is more than a day old. For example,
                // a like made 25 hours ago allows another.
                IsCanPraiseRecord = res.Data.IsPraised == 0 || praiseRecordTime == 0 ||
                                    (DateTime.Now - RalletraControl.Common.CommonExtension.UnixTimeToDataTime(praiseRecordTime, false)).TotalDays > 1;
            }
        }
    }
}
