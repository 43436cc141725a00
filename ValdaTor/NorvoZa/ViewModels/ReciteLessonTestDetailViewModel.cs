/*
 * Runs a recite-lesson test for one chapter and keeps its progress in local storage under a key
 * built from the course, unit and chapter ids. Initialization first restores the seconds already
 * spent. It then merges any saved topics with the topics fetched from the service. When the test
 * finishes, the score and result list are computed and a log entry is submitted, queued with any
 * entries that failed to send before. Leaving mid-test first shows a quit prompt, and QuitSave
 * stores the progress before leaving. ResetTestingTopic wipes the stored data and reloads, while
 * SelectedTopicNo reopens finished topics for review.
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
    public class ReciteLessonTestDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// 单元
        /// </summary>
        public int UnitId { get; set; }

        /// <summary>
        /// 节
        /// </summary>
        public int ChapterId { get; set; }


        /// <summary>
        /// 保存的单元课题名称
        /// </summary>
        string saveTopicName;

        /// <summary>
        /// Marks the start of the stretch not yet added to usedTime; every place that adds the
        /// elapsed seconds resets it, so no second is counted twice.
        /// </summary>
        DateTime dtCurrent = DateTime.Now;

        /// <summary>
        /// 是否回顾课题
        /// </summary>
        bool isReviewTopic;

        /// <summary>
        /// 使用时间
        /// </summary>
        int usedTime;

        /// <summary>
        /// 是否显示退出提示
        /// </summary>
        bool isShowQuit;

        /// <summary>
        /// 是否显示退出提示
        /// </summary>
        public bool IsShowQuit
        {
            get { return isShowQuit; }
            set
            {
                Set(ref isShowQuit, value);
            }
        }

        /// <summary>
        /// 回顾课题索引
        /// </summary>
        int reviewTopicIndex = -1;
        public int ReviewTopicIndex
        {
            get { return reviewTopicIndex; }
            set
            {
                Set(ref reviewTopicIndex, value);
            }
        }

        /// <summary>
        /// 分数
        /// </summary>
        double score;
        public double Score
        {
            get { return score; }
            set
            {
                Set(ref score, value);
            }
        }

        /// <summary>
        /// 课的结果列表
        /// </summary>
        BindableCollection<TestingTopicResultInfo> topicResultList;
        public BindableCollection<TestingTopicResultInfo> TopicResultList
        {
            get { return topicResultList; }
            set
            {
                Set(ref topicResultList, value);
            }
        }

        /// <summary>
        /// 是否测验完成
        /// </summary>
        bool isFinishedTest;

        /// <summary>
        /// 是否测验完成
        /// </summary>
        public bool IsFinishedTest
        {
            get { return isFinishedTest; }
            set
            {
                Set(ref isFinishedTest, value);
            }
        }

        /// <summary>
        /// 测验课题信息列表
        /// </summary>
        BindableCollection<TestingTopicInfo> topicInfoList;

        /// <summary>
        /// 测验课题信息列表
        /// </summary>
        public BindableCollection<TestingTopicInfo> TopicInfoList
        {
            get { return topicInfoList; }
            set
            {
                Set(ref topicInfoList, value);
            }
        }

        /// <summary>
        /// 章节名称
        /// </summary>
        string chapterName;
        public string ChapterName
        {
            get { return chapterName; }
            set
            {
                Set(ref chapterName, value);
            }
        }

        /// <summary>
        /// 退出保存
        /// </summary>
        public async Task QuitSave()
        {
            // Adds the seconds since the last addition to the time restored from storage.
            usedTime += (int)(DateTime.Now - dtCurrent).TotalSeconds;
            dtCurrent = DateTime.Now;
            // Both the time and the topics are stored under the chapter key, so OnInitialize and
            // LoadLessonList can restore them on the next visit.
            await SaveContentInfo(usedTime, saveTopicName + "_UseTime");
            await SaveContentInfo(TopicInfoList,saveTopicName);
            // When called while the quit prompt is showing, IsShowQuit is true, so BackPageOperate
            // takes its else branch, hides the prompt and really leaves.
            await BackPageOperate();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void CloseShow()
        {
            IsShowQuit = false;
        }

        /// <summary>
        /// 下一个测试
        /// </summary>
        public async Task NextTestingTopic()
        {
            // ReciteLessonUnitViewModel handles this message and selects the chapter after this
            // one, or the first chapter of the next unit with chapters.
            await EventAggregator.PublishOnUIThreadAsync(new TestingDataInfoTran
            {
                IsNextTesting = true,
                BookId = AppConfigDataInfo.CourseId,
                UnitId = UnitId,
                ChapterId = ChapterId
            });
        }

        /// <summary>
        /// 重置课题再测试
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
            // Both stored entries are removed first, so the reload below finds no saved topics and
            // builds fresh ones from the service.
            await DeleteContentData(saveTopicName + "_UseTime");
            await DeleteContentData(saveTopicName);
            await LoadLessonList();
        }

        /// <summary>
        /// 选择题目序号进入回顾
        /// </summary>
        public void SelectedTopicNo(SolnoroBaseEventArgs args)
        {
            if (args != null)
            {
                isReviewTopic = true;
                IsFinishedTest = false;
                TopicInfoList?.ForEach(p =>
                {
                    // IsOnlyButton is set on every topic, putting the whole list into review mode
                    // rather than just the chosen topic.
                    p.IsOnlyButton = true;
                });
                // Setting -1 first ensures that choosing the same topic number again still changes
                // ReviewTopicIndex and raises a change notification.
                ReviewTopicIndex = -1;
                ReviewTopicIndex = args.IntValue;
            }
        }

        /// <summary>
        /// 测试完成
        /// </summary>
        public async Task TestingFinished()
        {
            IsFinishedTest = true;
            isReviewTopic = false;
            // The score is the share of topics with TopicScore of at least 100, scaled to 100: 3
            // of 8 gives 100 / 8 * 3 = 37.5 before ChinaRound(0) and the cast to int.
            Score = (int)(100.0 / TopicInfoList.Count() * TopicInfoList.Count(p => p.TopicScore >= 100)).ChinaRound(0);
            TopicResultList = TopicInfoList.Select((r, i) => new TestingTopicResultInfo
            {
                TopicNo = i + 1,
                TopicId = r.TopicId,
                Score = r.TopicScore,
                IsCorrect = r.TopicScore >= 100
            })?.ToBindableCollection();
            // After a successful submit every topic is marked finished, so calling this again
            // without a reset recomputes the score but submits nothing; a failed submit leaves
            // them unmarked, so the next call submits again.
            if (TopicInfoList.Count(p => !p.IsFinishTopic) > 0)
            {
                usedTime += (int)(DateTime.Now - dtCurrent).TotalSeconds;
                dtCurrent = DateTime.Now;
                await LoadingOperate(true, "计算中...",true);
                // Entries that failed to send earlier are kept under this key and go out together
                // with the new entry.
                List<ReciteLessonLogInfo> logList = await GetContentInfo<List<ReciteLessonLogInfo>>("ReciteLessonLogList");
                if (logList == null)
                {
                    logList = new List<ReciteLessonLogInfo>();
                }
                logList.Add(new ReciteLessonLogInfo
                {
                    BookId = AppConfigDataInfo.CourseId,
                    UnitId = UnitId,
                    ChapterId = ChapterId,
                    Score = (int)Score,
                    UsedTime = usedTime,
                    Timestamp = DateTime.Now.DateTimeToUnixTime(true)
                });
                // Score is already a whole number from the line above, so the cast to int in the
                // log entry loses nothing.
                bool isSucc = await CourseService.ServiceInstance.SubmitCourseReciteLessonLog(logList);
                if (isSucc)
                {
                    logList = null;
                    // Once the server accepts the list, the queue is deleted so the same entries
                    // are not sent twice.
                    await DeleteContentData("ReciteLessonLogList");
                    await SaveContentInfo(usedTime, saveTopicName + "_UseTime");
                    TopicInfoList.ForEach(p =>
                    {
                        p.IsFinishTopic = true;
                    });
                }
                else
                {
                    // The whole list, including the new entry, is stored so the next finished test
                    // can resend it.
                    await SaveContentInfo(logList, "ReciteLessonLogList");
                    await SaveContentInfo(usedTime, saveTopicName + "_UseTime");
                }
                await LoadingOperate(false, "",true);
            }
            // The topics are saved after every finish, whether or not a submission took place, so
            // finished flags and answers survive leaving the page.
            await SaveContentInfo<BindableCollection<TestingTopicInfo>>(TopicInfoList, saveTopicName);
        }

        /// <summary>
        /// 退出页面处理
        /// </summary>
        protected override async Task BackPageOperate()
        {
            // The prompt appears only mid-test: topics exist, no review is in progress, the test
            // is unfinished and the prompt is not already up. A second back press while it shows
            // leaves the page.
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
            // The three ids are joined with separators, so course 1, unit 23, chapter 4 and
            // course 12, unit 3, chapter 4 keep their saved progress apart.
            saveTopicName = string.Format("ReciteLessonTopic_{0}_{1}_{2}", AppConfigDataInfo.CourseId, UnitId, ChapterId);
            // The time is restored before the topics load, so the first addition in QuitSave or
            // TestingFinished builds on the earlier total.
            usedTime = await GetContentInfo<int>(saveTopicName + "_UseTime");
            await LoadingDataOperateInfo(LoadLessonList(), "加载中...", true);
        }

        private async Task LoadLessonList()
        {
            // Saved progress is read before the service call, so topics the user already worked on
            // keep their state when merged.
            List<TestingTopicInfo> topicinfo = await GetContentInfo<List<TestingTopicInfo>>(saveTopicName);
            var response = await DataHandle(() => CourseService.ServiceInstance.GetCourseReciteLessonInfoList(ChapterId), true);
            if (response?.Data?.Count > 0)
            {
                if (topicinfo == null)
                {
                    topicinfo = new List<TestingTopicInfo>();
                }

                response.Data.ForEach(p =>
                {
                    // A saved topic matches by sentence id and type 5, and the same object is
                    // reused so its stored state survives. Only the display fields below are
                    // overwritten; two saved topics with the same id would make SingleOrDefault
                    // throw.
                    TestingTopicInfo info = topicinfo.SingleOrDefault(l => l.TopicId == p.SentenceId && l.TopicType == 5);
                    if (info == null)
                    {
                        info = new TestingTopicInfo();
                    }
                    info.TopicCategoryDesc = "课文听写";
                    info.TopicTitleDesc = "根据发音和翻译,将打乱的单词拼成完整的句子";
                    info.IsShowTitleDesc = true;
                    info.TopicId = p.SentenceId;
                    info.TopicType = 5;
                    info.TopicQuestion = p.FormSentenceCN;
                    info.TopicAnswer = p.FormSentenceEN;
                    info.TopicAudioUrl = p.VoiceUrl;
                    info.TopicAudioStartTime = p.StartTime;
                    info.TopicAudioEndTime = p.EndTime == 0 ? (p.StartTime * 1000) : p.EndTime;//秒转成毫秒 
                    info.IsShowAudioIcon = true;
                    info.TopicWidth = 700;
                    info.IsEnableNextTopic = true;
                    // Remove then Add moves each served topic to the end. Saved A, B, C with a
                    // service answer of B, A ends as C, B, A: saved topics the service no longer
                    // returns stay at the front, the rest follow service order.
                    topicinfo.Remove(info);
                    topicinfo.Add(info);
                });
            }

            // Saved topics are shown even when the service returns nothing, so the message appears
            // only when neither source has any topic.
            if (topicinfo?.Count > 0)
            {

                TopicInfoList = topicinfo?.ToBindableCollection();
            }
            else
            {
                NotifyInfo("网络不给力，请稍后重试");
            }
        }
    }
}
