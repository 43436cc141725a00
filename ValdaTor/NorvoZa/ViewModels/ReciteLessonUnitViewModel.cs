/*
 * Lists the recite-lesson units and chapters of the current course. Selecting a chapter publishes
 * a message that opens its test detail page, carrying the chapter and the unit that contains it.
 * While this view model is the active item of its parent, it also handles "next test" messages,
 * which ReciteLessonTestDetailViewModel sends, by selecting the chapter that follows the one named
 * in the message.
 */
using Caliburn.Micro;
using QuaroDor;
using ValdaTor;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NorvoZa.ViewModels
{
    public class ReciteLessonUnitViewModel : ViewModelBase, IHandle<TestingDataInfoTran>
    {
        public ReciteLessonUnitViewModel()
        {
            // Subscribing in the constructor makes HandleAsync receive messages for the object's
            // whole life; the active-item check in HandleAsync keeps an inactive list from
            // reacting.
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        /// <summary>
        /// 课程名称
        /// </summary>
        string courseName;

        /// <summary>
        /// 课程单元列表
        /// </summary>
        BindableCollection<CourseUnitInfoEx> unitList;
        public BindableCollection<CourseUnitInfoEx> UnitList
        {
            get { return unitList; }
            set
            {
                Set(ref unitList, value);
            }
        }

        /// <summary>
        /// 支持课文
        /// </summary>
        bool isSupportReciteLesson;
        public bool IsSupportReciteLesson
        {
            get { return isSupportReciteLesson; }
            set
            {
                Set(ref isSupportReciteLesson, value);
            }
        }

        /// <summary>
        /// 选择节处理
        /// </summary>
        public async Task SelectedChapterInfo(CourseUnitChapterInfoEx info)
        {
            if (info != null)
            {
                // SingleOrDefault throws if two units, or two chapters in one unit, share the
                // chapter id; a unit with no chapter list is passed over.
                var item = UnitList.SingleOrDefault(p => p.ChapterList?.SingleOrDefault(c => c.ChapterId == info.ChapterId) != null);
                if (item != null)
                {
                    await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran
                    {
                        MessageType = MainMessageType.ReciteLessonDetail,
                        Id = info.ChapterId,
                        UnitId = item.UnitId,
                        Title = info.ChapterName,
                    });
                }
                else
                {
                    NotifyInfo("选择错误");
                }
            }
        }

        protected override Task OnInitialize()
        {
            // The unit list is loaded inside LoadingDataOperateInfo together with the loading
            // text, so the text accompanies the request.
            return LoadingDataOperateInfo(LoadCourseUnitList(), "加载中...", true);
        }

        private async Task LoadCourseUnitList()
        {
            DataResponse<CourseUnitDataInfo> response = await DataHandle(() => CourseService.ServiceInstance.GetCourseReciteLessonUnitList(AppConfigDataInfo.CourseId, 1, 1000), true);
            if (response?.Data != null)
            {
                courseName = response.Data?.CourseName;
                // Each chapter is shown as a title only, and shading alternates within a unit:
                // positions 1, 3, 5 get IsDeepenBackgroun.
                UnitList = response.Data.UnitList?.Select(p => new CourseUnitInfoEx
                {
                    UnitId = p.UnitId,
                    UnitName = p.UnitName,
                    ChapterList = p.ChapterList?.Select((c, i) => new CourseUnitChapterInfoEx
                    {
                        ChapterId = c.ChapterId,
                        ChapterName = c.ChapterName,
                        ChapterAudioUrl = c.AudioUrl,
                        IsOnlyShowTitle = true,
                        IsDeepenBackgroun = i % 2 != 0
                    })?.ToBindableCollection()
                })?.ToBindableCollection();
            }
            // This is set after every load, so it is false whenever the request failed or the
            // course has no units.
            IsSupportReciteLesson = UnitList?.Count > 0;
        }


        public async Task HandleAsync(TestingDataInfoTran message, CancellationToken cancellationToken)
        {
            // Only the list that is currently the active item of its parent reacts, so an open
            // detail page does not trigger a jump.
            if ((message?.IsNextTesting ?? false) && (Parent as IHaveActiveItem)?.ActiveItem == this)
            {
                int index = UnitList.FindIndex(p => p.UnitId == message.UnitId);
                if (index > -1)
                {
                    int subindex = UnitList[index].ChapterList.FindIndex(p => p.ChapterId == message.ChapterId);
                    if (subindex > -1)
                    {
                        // Moves to the next chapter in the same unit, or else to the first chapter
                        // of the next unit that has chapters; units with no chapters are skipped.
                        if (subindex < UnitList[index].ChapterList.Count - 1)
                        {
                            // A trace: with unit U1 holding c1 and c2, U2 holding none and U3
                            // holding c5, a message for c1 selects c2, and a message for c2 skips
                            // U2 and selects c5.
                            await SelectedChapterInfo(UnitList[index].ChapterList[subindex + 1]);
                            return;
                        }
                        else if (UnitList.Skip(index + 1).FirstOrDefault(p => p.ChapterList?.Count > 0) is CourseUnitInfoEx nextUnit)
                        {
                            await SelectedChapterInfo(nextUnit.ChapterList[0]);
                            return;
                        }
                    }
                }
                // Reached for the last chapter of the last unit with chapters, and also when the
                // unit or chapter from the message is not in the list.
                NotifyInfo("已经没有训练了！");
            }
        }
    }
}
