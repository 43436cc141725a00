/*
 * Lists the units and chapters of the current course for recite-sentence practice. Choosing a
 * chapter opens its detail page by publishing a MainMessageTran with the chapter id and the id of
 * the unit that owns it. The class also handles TestingDataInfoTran: when the detail page asks for
 * the next test, it finds the chapter after the finished one and opens it the same way, or reports
 * that none is left.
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
    public class ReciteSentenceUnitViewModel : ViewModelBase, IHandle<TestingDataInfoTran>
    {
        public ReciteSentenceUnitViewModel()
        {
            // Subscribing here is what lets HandleAsync receive the detail page's next-test
            // message.
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        private string courseName;
        private BindableCollection<CourseUnitInfoEx> unitList;
        public BindableCollection<CourseUnitInfoEx> UnitList
        {
            get { return unitList; }
            set { Set(ref unitList, value, nameof(UnitList)); }
        }

        private bool isSupportReciteSentence;
        public bool IsSupportReciteSentence
        {
            get { return isSupportReciteSentence; }
            set { Set(ref isSupportReciteSentence, value, nameof(IsSupportReciteSentence)); }
        }

        public async Task SelectedChapterInfo(CourseUnitChapterInfoEx info)
        {
            if (info != null)
            {
                // Finds the unit that owns the chapter. Either SingleOrDefault throws if a chapter
                // id appears more than once; a unit with a null ChapterList is passed over.
                var unitInfo = UnitList.SingleOrDefault(p => p.ChapterList?.SingleOrDefault(c => c.ChapterId == info.ChapterId) != null);
                if (unitInfo != null)
                {
                    await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran
                    {
                        MessageType = MainMessageType.ReciteSentenceDetail,
                        Id = info.ChapterId,
                        UnitId = unitInfo.UnitId,
                        Title = info.ChapterName,
                    });
                }
                else
                    NotifyInfo("选择错误");
            }
        }

        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadCourseUnitList(), "加载中...", true);
        }

        public async Task HandleAsync(TestingDataInfoTran message, CancellationToken cancellationToken)
        {
            // Only the instance that is its parent's active item reacts. Any other message, or a
            // parent that is not IHaveActiveItem, is ignored without a notification.
            if (message?.IsNextTesting == true && (Parent as IHaveActiveItem)?.ActiveItem == this)
            {
                var unitIndex = UnitList.FindIndex(p => p.UnitId == message.UnitId);
                if (unitIndex > -1)
                {
                    var chapterIndex = UnitList[unitIndex].ChapterList.FindIndex(p => p.ChapterId == message.ChapterId);
                    if (chapterIndex > -1)
                    {
                        // Next chapter within the same unit, otherwise the first chapter of the
                        // next unit that has chapters; empty units are skipped.
                        if (chapterIndex < UnitList[unitIndex].ChapterList.Count - 1)
                        {
                            await SelectedChapterInfo(UnitList[unitIndex].ChapterList[chapterIndex + 1]);
                            return;
                        }
                        else if (UnitList.Skip(unitIndex + 1).FirstOrDefault(p => p.ChapterList?.Count > 0) is CourseUnitInfoEx nextUnit)
                        {
                            await SelectedChapterInfo(nextUnit.ChapterList[0]);
                            return;
                        }
                    }
                }

                // Reached when this was the last chapter of the last unit with chapters or the
                // ids were not found.
                NotifyInfo("已经没有训练了！");
            }
        }

        private async Task LoadCourseUnitList()
        {
            // Asks for page 1 with a size of 1000, so the units come back in a single request.
            var respData = await DataHandle(() => CourseService.ServiceInstance.GetCourseReciteSentenceUnitList(AppConfigDataInfo.CourseId, 1, 1000), true);
            if (respData?.Data != null)
            {
                courseName = respData.Data?.CourseName;
                // A null unit list in the response leaves UnitList null, and a null chapter list
                // leaves that unit's ChapterList null. IsDeepenBackgroun is true at odd positions
                // within each unit, so chapters 0, 2 and 4 get false and chapters 1 and 3 get
                // true.
                UnitList = respData.Data.UnitList?.Select(p => new CourseUnitInfoEx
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
                    }).ToBindableCollection()
                }).ToBindableCollection();
            }
            else
            {
                // A response without data marks recite-sentence as unsupported and leaves UnitList
                // unchanged.
                IsSupportReciteSentence = false;
            }
        }
    }
}
