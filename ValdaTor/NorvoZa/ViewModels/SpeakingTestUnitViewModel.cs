/*
 * Lists the course's speaking units with their chapters and scores, and rotates a notice line made
 * from recent works. Loading fills UnitList and TextList and then starts the notice timer. After
 * that, SpeakingTestTran messages received through the event aggregator update a chapter's score
 * text and color in place. Selecting a chapter and opening comments, my works or the dynamic area
 * all work by publishing MainMessageTran messages. Score coloring uses the same threshold of 70 in
 * the loader and in the message handler.
 */
using Caliburn.Micro;
using QuaroDor;
using ValdaTor;
using RenraVex;
using NorvoZa.Models;
using RaldaVel;
using RalletraControl.Common;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace NorvoZa.ViewModels
{
    public class SpeakingTestUnitViewModel : ViewModelBase, IHandle<SpeakingTestTran>
    {
        /// <summary>
        /// 通知定时器
        /// </summary>
        DispatcherTimer noticeTimer;

        /// <summary>
        /// 课程单元列表
        /// </summary>
        BindableCollection<CourseUnitInfoEx> unitList;

        public BindableCollection<CourseUnitInfoEx> UnitList
        {
            get { return unitList; }
            set { Set(ref unitList, value); }
        }

        int noticeInfoIndex;

        public int NoticeInfoIndex
        {
            get { return noticeInfoIndex; }
            set { Set(ref noticeInfoIndex, value); }
        }

        /// <summary>
        /// 文本列表
        /// </summary>
        BindableCollection<string> textList;

        public BindableCollection<string> TextList
        {
            get { return textList; }
            set { Set(ref textList, value); }
        }

        /// <summary>
        /// 是否支持口语训练
        /// </summary>
        bool isSupportSpeakingTest;

        public bool IsSupportSpeakingTest
        {
            get { return isSupportSpeakingTest; }
            set { Set(ref isSupportSpeakingTest, value); }
        }

        /// <summary>
        /// 选中章节信息
        /// </summary>
        public async Task SelectedChapterInfo(CourseUnitChapterInfoEx info)
        {
            if (info != null)
            {
                // The unit found is the one whose chapter list holds the chapter. SingleOrDefault
                // throws if more than one unit or chapter matches, and when no unit is found,
                // UnitId 0 is sent.
                var vUnitInfo = UnitList.SingleOrDefault(p => p.ChapterList?.SingleOrDefault(c => c.ChapterId == info.ChapterId) != null);
                await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran()
                {
                    MessageType = MainMessageType.SpeakingPrepare,
                    Id = info.ChapterId,
                    UnitId = vUnitInfo?.UnitId ?? 0,
                    BookId = AppConfigDataInfo.CourseId
                });
            }
        }

        /// <summary>
        /// 课程评论
        /// </summary>
        public async Task EnterComments()
        {
            await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran()
            {
                MessageType = MainMessageType.Comment,
                 Id= AppConfigDataInfo.CourseId,
                 Title="口语训练评论",
                 Type= 13,
                 CommentDefaultText= "课程满足你的期待吗?说说你学到了什么吧!",
                 CommentIsShowUpImage=true,
            });
        }

        public async Task EnterMyWorks()
        {
            await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran()
            {
                MessageType = MainMessageType.MyWorks,
            });
        }

        public async Task EnterDynamicPlace()
        {
            await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran()
            {
                MessageType = MainMessageType.DynamicPlace,
            });
        }


        public SpeakingTestUnitViewModel()
        {
            // Subscribing in the constructor is what lets HandleAsync receive SpeakingTestTran
            // messages for this instance.
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadCourseSpeakingUnitList());
        }

        public Task HandleAsync(SpeakingTestTran message, CancellationToken cancellationToken)
        {
            if (message != null)
            {
                // UnitList may still be null if a message arrives before loading finishes, and a
                // unit with no chapters has no ChapterList; either way nothing is updated.
                var vUnitInfo = UnitList?.SingleOrDefault(p => p.UnitId == message.UnitId);
                if (vUnitInfo != null)
                {
                    var vChapterInfo = vUnitInfo.ChapterList?.SingleOrDefault(p => p.ChapterId == message.ChapterId);

                    if (vChapterInfo != null)
                    {
                        // Example: a score of 70 shows 70分 in #FFFF9900, while 69 uses #FFFF3300.
                        vChapterInfo.ChapterScoreText = $"{message.ChapterScore}分";
                        vChapterInfo.ChapterScoreColor = message.ChapterScore >= 70 ? "#FFFF9900" : "#FFFF3300";
                    }
                }
            }
            // The handler does all its work synchronously and returns a short delay task as its
            // result.
            return Task.Delay(1);
        }

        /// <summary>
        /// 开启通知定时器
        /// </summary>
        void NoticeKeepTimer()
        {
            // The timer is created once, and only when there are notice texts; later calls leave
            // an existing timer alone.
            if (TextList?.Count > 0 && noticeTimer == null)
            {
                noticeTimer = CommonHelper.CreateTimeKeeping(() =>
                {
                    // The index wraps to 0 after the last text: with 3 texts it goes 0, 1, 2, 0.
                    NoticeInfoIndex = NoticeInfoIndex >= TextList.Count - 1 ? 0 : NoticeInfoIndex + 1;
                }, 3, false);
            }
        }

        async Task LoadCourseSpeakingUnitList()
        {
            var response = await DataHandle(async () =>
              {
                  return await CourseService.ServiceInstance.GetCourseSpeakingUnitList(AppConfigDataInfo.CourseId, 1, 1000);
              });

            // IsSupportSpeakingTest is only ever set here, to false, when the response or its data
            // is null.
            if (response?.Data != null)
            {
                // Each dynamic entry becomes one notice text built from its user name; TextList is
                // null when the response has no dynamic list.
                TextList = response.Data.DynamicList?.Select(p => $"{p.UserName}发布新作品啦,点击查看")?.ToBindableCollection();

                // A score of -1 marks an untested chapter, shown as 未测试 in #FF26292C; other scores
                // use the threshold of 70. Chapters at odd positions get IsDeepenBackgroun true,
                // so with four chapters, the rows at index 1 and 3 are marked.
                UnitList = response.Data.UnitList?.Select(p =>
                 new CourseUnitInfoEx()
                 {
                     UnitId = p.UnitId,
                     UnitName = p.UnitName,
                     ChapterList = p.ChapterList?.Select((c, i) =>
                     new CourseUnitChapterInfoEx()
                     {
                         ChapterId = c.ChapterId,
                         ChapterName = c.ChapterName,
                         ChapterAudioUrl = c.AudioUrl,
                         ChapterScoreText = c.Score == -1 ? "未测试" : $"{c.Score}分",
                         ChapterScoreColor = c.Score == -1 ? "#FF26292C" : c.Score >= 70 ? "#FFFF9900" : "#FFFF3300",
                         IsShowScore = true,
                         IsDeepenBackgroun = i % 2 == 0 ? false : true
                     }).ToBindableCollection()
                 }).ToBindableCollection();
            }
            else
                IsSupportSpeakingTest = false;


            // The timer start runs on both paths; with no texts it does nothing.
            NoticeKeepTimer();
        }
    }
}
