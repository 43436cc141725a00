/*
 * Loads the current course's listen units once on initialization and turns each unit and its
 * chapters into display items. A chapter selection then publishes a play request for that chapter.
 * The request carries a playlist built from every chapter of every loaded unit, and the course
 * name saved during loading, so selection only works after loading has filled UnitList.
 */
using Caliburn.Micro;
using QuaroDor;
using ValdaTor;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NorvoZa.ViewModels
{
    public class LessonListenUnitViewModel : ViewModelBase
    {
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
        bool isSupportLessonListen;
        public bool IsSupportLessonListen
        {
            get { return isSupportLessonListen; }
            set
            {
                Set(ref isSupportLessonListen, value);
            }
        }

        /// <summary>
        /// 选择节处理
        /// </summary>
        public async Task SelectedChapterInfo(CourseUnitChapterInfoEx info)
        {
            if (info != null)
            {
                List<PlayerListContentInfo> list = new List<PlayerListContentInfo>();
                // The playlist flattens chapters in unit order, so it covers the whole course, not
                // just the unit of the selected chapter; a unit with a null chapter list adds
                // nothing.
                UnitList.ForEach(p => { list.AddRange(p.ChapterList?.Select(cl => new PlayerListContentInfo { MediaId = cl.ChapterId, MediaName = cl.ChapterName, MediaPlayUrl = cl.ChapterAudioUrl, PlayNum = cl.ChapterStudyNum }) ?? Enumerable.Empty<PlayerListContentInfo>()); });
                // Id and Title name the chapter to start with, while PlayList lets the player move
                // on through the rest of the course.
                await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran
                {
                    MessageType = MainMessageType.MediaDetailPlay,
                    Id = info.ChapterId,
                    Title = info.ChapterName,
                    ResourceType = 1,
                    PlayList = list,
                    ProgramName = courseName
                });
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
            DataResponse<CourseUnitDataInfo> response = await DataHandle(() => CourseService.ServiceInstance.GetCourseListenUnitList(AppConfigDataInfo.CourseId, 1, 1000), true);
            // IsSupportLessonListen is set only in the else branch, when the response or its data
            // is null; a successful load leaves it unchanged.
            if (response?.Data != null)
            {
                courseName = response.Data?.CourseName;
                // The shading index restarts in each unit: chapters at positions 1, 3, 5 of a unit
                // get IsDeepenBackgroun, positions 0, 2, 4 do not.
                UnitList = response.Data.UnitList?.Select(p => new CourseUnitInfoEx
                {
                    UnitId = p.UnitId,
                    UnitName = p.UnitName,
                    ChapterList = p.ChapterList?.Select((c, i) => new CourseUnitChapterInfoEx
                    {
                        ChapterId = c.ChapterId,
                        ChapterName = c.ChapterName,
                        ChapterAudioUrl = c.AudioUrl,
                        ChapterStudyNum = c.Hits,
                        IsDeepenBackgroun = i % 2 != 0
                    })?.ToBindableCollection()
                })?.ToBindableCollection();
            }
            else
            {
                IsSupportLessonListen = false;
            }
        }
    }
}
