/*
 * Runs a recite-sentence test for one chapter. It builds two topics per sentence from the server
 * list and merges them with answers stored locally under a key made from the course, unit and
 * chapter ids. That state and the time spent are saved between visits. OnInitialize must build the
 * key before LoadSentenceList reads it. TestingFinished scores the attempt and, while any topic is
 * still unsubmitted, uploads a log entry together with earlier entries whose upload failed;
 * ResetTestingTopic deletes the stored state and reloads, and NextTestingTopic leaves the page and
 * asks the unit list to open the following chapter.
 */
using Caliburn.Micro;
using QuaroDor;
using ValdaTor;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NorvoZa.ViewModels
{
    public class ReciteSentenceTestDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// Storage key for this chapter's topic list; with the suffix "_UseTime" added it is also
        /// the key for usedTime. It is built in OnInitialize, and every load, save and delete here
        /// depends on it.
        /// </summary>
        private string saveTopicName;
        /// <summary>
        /// Start of the current timing span; QuitSave and TestingFinished add the seconds since
        /// this moment to usedTime.
        /// </summary>
        private DateTime dtCurrent = DateTime.Now;
        /// <summary>
        /// True while topics are being reviewed after a finished test. In that state
        /// BackPageOperate leaves without the quit prompt, and TestingFinished clears it again.
        /// </summary>
        private bool isReviewTopic;

        /// <summary>
        /// Seconds spent on this chapter's current attempt, restored from the "_UseTime" entry so
        /// time accumulates across visits; a reset starts it again from zero.
        /// </summary>
        private int usedTime;

        private bool isShowFillDesc;
        public bool IsShowFillDesc
        {
            get { return isShowFillDesc; }
            set { Set(ref isShowFillDesc, value, nameof(IsShowFillDesc)); }
        }

        private bool isShowQuit;
        public bool IsShowQuit
        {
            get { return isShowQuit; }
            set { Set(ref isShowQuit, value, nameof(IsShowQuit)); }
        }

        private int reviewTopicIndex = -1;
        public int ReviewTopicIndex
        {
            get { return reviewTopicIndex; }
            set { Set(ref reviewTopicIndex, value, nameof(ReviewTopicIndex)); }
        }

        private double score;
        public double Score
        {
            get { return score; }
            set { Set(ref score, value, nameof(Score)); }
        }

        private BindableCollection<TestingTopicResultInfo> topicResultList;
        public BindableCollection<TestingTopicResultInfo> TopicResultList
        {
            get { return topicResultList; }
            set { Set(ref topicResultList, value, nameof(TopicResultList)); }
        }

        private bool isFinishedTest;
        public bool IsFinishedTest
        {
            get { return isFinishedTest; }
            set { Set(ref isFinishedTest, value, nameof(IsFinishedTest)); }
        }

        private BindableCollection<TestingTopicInfo> topicInfoList;
        public BindableCollection<TestingTopicInfo> TopicInfoList
        {
            get { return topicInfoList; }
            set { Set(ref topicInfoList, value, nameof(TopicInfoList)); }
        }

        public int UnitId { get; set; }

        public int ChapterId { get; set; }

        private string chapterName;
        public string ChapterName
        {
            get { return chapterName; }
            set { Set(ref chapterName, value, nameof(ChapterName)); }
        }

        public void CloseDescPrompt()
        {
            IsShowFillDesc = false;
        }

        /// <summary>
        /// Adds the open timing span to usedTime and restarts it, then stores the time and the
        /// topics. If the quit prompt is showing, IsShowQuit is true, so BackPageOperate hides the
        /// prompt and leaves the page instead of showing it again.
        /// </summary>
        public async Task QuitSave()
        {
            usedTime += (int)(DateTime.Now - dtCurrent).TotalSeconds;
            dtCurrent = DateTime.Now;
            await SaveContentInfo(usedTime, saveTopicName + "_UseTime");
            await SaveContentInfo(TopicInfoList, saveTopicName);
            await BackPageOperate();
        }

        public void CloseShow()
        {
            IsShowQuit = false;
        }

        /// <summary>
        /// Leaves the page first, then publishes the request.
        /// ReciteSentenceUnitViewModel.HandleAsync acts on it only when it is its parent's active
        /// item, and it uses UnitId and ChapterId to find the chapter that follows this one.
        /// </summary>
        public async Task NextTestingTopic()
        {
            await BackPage();
            await EventAggregator.PublishOnUIThreadAsync(new TestingDataInfoTran
            {
                IsNextTesting = true,
                BookId = AppConfigDataInfo.CourseId,
                UnitId = UnitId,
                ChapterId = ChapterId
            });
        }

        /// <summary>
        /// Both stored entries are deleted before LoadSentenceList runs, so no saved
        /// TestingTopicInfo is found. Every topic is then built new, with none of the earlier
        /// answer state.
        /// </summary>
        public async Task ResetTestingTopic()
        {
            IsFinishedTest = false;
            Score = 0;
            TopicResultList.Clear();
            TopicInfoList.Clear();
            // A new attempt also starts its used time from zero.
            usedTime = 0;
            dtCurrent = DateTime.Now;
            await DeleteContentData(saveTopicName + "_UseTime");
            await DeleteContentData(saveTopicName);
            await LoadSentenceList();
        }

        public void SelectedTopicNo(SolnoroBaseEventArgs args)
        {
            if (args != null)
            {
                isReviewTopic = true;
                IsFinishedTest = false;

                TopicInfoList?.ForEach(p => p.IsOnlyButton = true);

                // Setting -1 first means the value changes even when the same topic number is
                // chosen twice in a row, so the change is still raised.
                ReviewTopicIndex = -1;
                ReviewTopicIndex = args.IntValue;
            }
        }

        public async Task TestingFinished()
        {
            IsFinishedTest = true;

            isReviewTopic = false;
            // Percentage of topics whose TopicScore is at least 100. With 3 sentences there are 6
            // topics, and 4 correct gives 100.0 / 6 * 4 = 66.67, which then goes through
            // CommonExtension.ChinaRound with 0 digits and the int cast.
            Score = (int)CommonExtension.ChinaRound((100.0 / TopicInfoList.Count()) * TopicInfoList.Count(p => p.TopicScore >= 100), 0);

            TopicResultList =
                TopicInfoList.Select((r, i) => new TestingTopicResultInfo
                {
                    TopicNo = i + 1,
                    TopicId = r.TopicId,
                    Score = r.TopicScore,
                    IsCorrect = r.TopicScore >= 100
                }).ToBindableCollection();

            // A topic not yet marked IsFinishTopic means this attempt has not been submitted.
            // After a successful submit all topics are marked, so finishing again neither adds
            // time nor sends another log.
            if (TopicInfoList.Count(p => !p.IsFinishTopic) > 0)
            {
                usedTime += (int)(DateTime.Now - dtCurrent).TotalSeconds;
                dtCurrent = DateTime.Now;
                await LoadingOperate(true, "计算中...", true);

                // Entries left over from earlier failed uploads are read back and sent together
                // with the new one.
                var logList = await GetContentInfo<List<ReciteSentenceLogInfo>>("ReciteSentenceLogList");
                if (logList == null)
                    logList = new List<ReciteSentenceLogInfo>();

                logList.Add(new ReciteSentenceLogInfo
                {
                    BookId = AppConfigDataInfo.CourseId,
                    UnitId = UnitId,
                    ChapterId = ChapterId,
                    Score = (int)Score,
                    UsedTime = usedTime,
                    Timestamp = DateTime.Now.DateTimeToUnixTime(true)
                });

                if (await CourseService.ServiceInstance.SubmitCourseReciteSentenceLog(logList))
                {
                    // After a successful submit the stored log list is deleted so the same
                    // entries are not sent again.
                    logList = null;
                    await DeleteContentData("ReciteSentenceLogList");
                    await SaveContentInfo(usedTime, saveTopicName + "_UseTime");

                    TopicInfoList.ForEach(p => p.IsFinishTopic = true);
                }
                else
                {
                    // A failed upload keeps the logs, this one included, for the next submit.
                    await SaveContentInfo(logList, "ReciteSentenceLogList");
                    await SaveContentInfo(usedTime, saveTopicName + "_UseTime");
                }

                await LoadingOperate(false, "", true);
            }

            // Saved on every path, so scores and finished flags are still there when the chapter
            // is opened again.
            await SaveContentInfo(TopicInfoList, saveTopicName);
        }

        /// <summary>
        /// Going back during an unfinished test that is not a review shows the quit prompt instead
        /// of leaving. A call while the prompt is showing, or any call with no topics, hides it and
        /// leaves.
        /// </summary>
        protected override async Task BackPageOperate()
        {
            if (TopicInfoList?.Count > 0 && !isReviewTopic && !IsFinishedTest && !IsShowQuit)
            {
                IsShowQuit = true;
            }
            else
            {
                IsShowQuit = false;
                await base.BackPageOperate();
            }
        }

        protected override async Task OnInitialize()
        {
            // Ids are joined with separators, so course 1 unit 12 chapter 3 and course 11 unit 2
            // chapter 3 give "ReciteSentenceTopic_1_12_3" and "ReciteSentenceTopic_11_2_3".
            saveTopicName = $"ReciteSentenceTopic_{AppConfigDataInfo.CourseId}_{UnitId}_{ChapterId}";
            // Seconds from earlier visits, which QuitSave and TestingFinished then add to.
            usedTime = await GetContentInfo<int>(saveTopicName + "_UseTime");

            await LoadingDataOperateInfo(LoadSentenceList(), "加载中...", true);
        }

        private async Task LoadSentenceList()
        {
            // Locally stored topics, if any. Their answer state survives because the passes below
            // overwrite only question, answer and display fields on a matching entry.
            var topicList = await GetContentInfo<List<TestingTopicInfo>>(saveTopicName);

            var respData = await DataHandle(() => CourseService.ServiceInstance.GetCourseReciteSentenceInfoList(ChapterId), true);
            if (respData?.Data?.Count > 0)
            {
                if (topicList == null)
                    topicList = new List<TestingTopicInfo>();

                // First pass: one type 5 topic per sentence. SingleOrDefault throws if the stored
                // list holds two entries with the same id and type.
                respData.Data.ForEach(p =>
                {
                    var info = topicList.SingleOrDefault(l => l.TopicId == p.SentenceId && l.TopicType == 5);
                    if (info == null)
                        info = new TestingTopicInfo();

                    info.TopicCategoryDesc = "智能翻译";
                    info.TopicTitleDesc = "将打乱的单词拼成正确的句子";
                    info.IsShowTitleDesc = true;

                    info.TopicId = p.SentenceId;
                    info.TopicType = 5;
                    info.TopicQuestion = p.FormSentenceCN;
                    info.TopicAnswer = p.FormSentenceEN;

                    info.TopicWidth = 700;
                    info.IsEnableNextTopic = true;

                    // Remove then Add moves a matched entry to the end; Remove does nothing for a
                    // new one. The list ends up as stored entries the server no longer sends, then
                    // all type 5 topics, then all type 2 topics, each group in server order.
                    topicList.Remove(info);
                    topicList.Add(info);
                });

                // Second pass: one type 2 fill-in topic per sentence, which also carries the audio
                // URL and time span.
                respData.Data.ForEach(p =>
                {
                    var info = topicList.SingleOrDefault(l => l.TopicId == p.SentenceId && l.TopicType == 2);
                    if (info == null)
                        info = new TestingTopicInfo();

                    info.TopicCategoryDesc = "智能默写";
                    info.TopicTitleDesc = "根据中文意思，将下面句子补充完整";
                    info.IsShowTitleDesc = true;

                    info.TopicId = p.SentenceId;
                    info.TopicType = 2;
                    info.TopicQuestion = p.FormSentenceCN;
                    info.FillTopicQuestion = p.FormSentenceEN;
                    info.TopicAnswer = p.FormSentenceEN;
                    info.TopicAudioUrl = p.VoiceUrl;
                    info.TopicAudioStartTime = p.StartTime;
                    // An EndTime of 0 falls back to StartTime * 1000, so a StartTime of 3 gives
                    // 3000.
                    info.TopicAudioEndTime = p.EndTime == 0 ? (p.StartTime * 1000) : p.EndTime;
                    
                    info.TopicWidth = 700;
                    info.IsShowQuestion = true;
                    info.IsSentenceFill = true;
                    info.IsShowFillPrompt = false;
                    info.IsShowFillDesc = true;
                    info.IsEnableNextTopic = true;

                    topicList.Remove(info);
                    topicList.Add(info);
                });
            }

            // Stored topics are still shown when the server returns nothing. The notification
            // appears only when neither source has any topics.
            if (topicList?.Count > 0)
                TopicInfoList = topicList.ToBindableCollection();
            else
                NotifyInfo("网络不给力，请稍后重试");
        }
    }
}
