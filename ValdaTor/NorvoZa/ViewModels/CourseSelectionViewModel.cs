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
    /// <summary>
    /// Selection cascades grade, then press, then course. courseDataList keeps the per-press
    /// courses from the last grade load, so picking a press needs no service call.
    /// </summary>
    public class CourseSelectionViewModel : ViewModelBase
    {
        private List<CourseDataInfo> courseDataList;

        /// <summary>
        /// 课程集合
        /// </summary>
        public BindableCollection<CourseInfo> CourseList
        {
            get { return courseList; }
            set { Set(ref courseList, value); }
        }

        private BindableCollection<CourseInfo> courseList;

        /// <summary>
        /// 出版社集合Id
        /// </summary>
        public int PressSelectedIndex
        {
            get { return pressSelectedIndex; }
            set { Set(ref pressSelectedIndex, value); }
        }

        /// <summary>
        /// -1 means no press is selected and makes SelectedPressInfo do nothing.
        /// </summary>
        private int pressSelectedIndex = -1;

        /// <summary>
        /// 出版社集合
        /// </summary>
        public BindableCollection<PressInfo> PressList
        {
            get { return pressList; }
            set { Set(ref pressList, value); }
        }

        private BindableCollection<PressInfo> pressList;

        public int FilterGradeSelectedIndex
        {
            get { return filterGradeSelectedIndex; }
            set { Set(ref filterGradeSelectedIndex, value); }
        }

        private int filterGradeSelectedIndex = -1;

        /// <summary>
        /// 过滤年级
        /// </summary>
        public BindableCollection<GradeInfo> GradeList
        {
            get { return gradeList; }
            set { Set(ref gradeList, value); }
        }

        private BindableCollection<GradeInfo> gradeList;

        public bool IsEnableBack
        {
            get { return isEnableBack; }
            set { Set(ref isEnableBack, value); }
        }

        private bool isEnableBack;

        #region # 选中课程 —— public async Task SelectedCourseInfo(CourseInfo info)
        /// <summary>
        /// 选中课程
        /// </summary>
        public async Task SelectedCourseInfo(CourseInfo info)
        {
            if (info is not null)
            {
                // The course id is saved before the navigation message, so the special-training
                // page can already read it.
                await SaveContentInfo(info, "CourseId");

                await EventAggregator.PublishOnUIThreadAsync(new HomeMessageTran { MessageType = HomeMessageType.SpecialTraining });

                await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran { MessageType = MainMessageType.CloseAudio });
            }
        }
        #endregion

        #region # 选择出版社 —— public void SelectedPressInfo()
        /// <summary>
        /// 选择出版社
        /// </summary>
        public void SelectedPressInfo()
        {
            if (PressSelectedIndex > -1)
            {
                CourseList?.Clear();

                // SingleOrDefault throws if two entries share a PressId. No match, or no loaded
                // data, leaves CourseList null.
                CourseList = courseDataList?.SingleOrDefault(p => p.PressId == PressList[PressSelectedIndex].PressId)?.CourseList?.ToBindableCollection();
            }
        }
        #endregion

        #region # 选择年级 —— public async Task SelectedGradeInfo()
        /// <summary>
        /// 选择年级
        /// </summary>
        public async Task SelectedGradeInfo()
        {
            if (FilterGradeSelectedIndex > -1)
            {
                // The press index is reset and the courses are cleared before the reload, so
                // neither belongs to another grade.
                PressSelectedIndex = -1;

                PressList?.Clear();

                CourseList?.Clear();

                await LoadingDataOperateInfo(LoadCourseList());
            }
        }
        #endregion

        #region # 数据初始化 —— protected override Task OnInitialize()
        /// <summary>
        /// 数据初始化
        /// </summary>
        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadGradeList());
        }
        #endregion

        #region # 加载课程列表 —— private async Task LoadCourseList()
        /// <summary>
        /// 加载课程列表
        /// </summary>
        private async Task LoadCourseList()
        {
            var response = await DataHandle(() => CourseService.ServiceInstance.GetCourseList(GradeList[FilterGradeSelectedIndex].GradeId, -1));

            // An empty or failed response keeps the previous courseDataList, and PressList and
            // CourseList stay cleared.
            if (response?.Data?.Count > 0)
            {
                courseDataList = response.Data;

                var plist = from p in response.Data
                            select new PressInfo
                            {
                                PressId = p.PressId,
                                PressName = p.PressName,
                                PressShortName = p.PressShortName
                            };

                PressList = plist?.ToBindableCollection();

                // Both branches select the first press. Only the non-back branch also loads its
                // courses right away.
                if (IsEnableBack)
                {
                    PressSelectedIndex = 0;
                }
                else
                {
                    PressSelectedIndex = 0;

                    SelectedPressInfo();
                }
            }
        }
        #endregion

        #region # 加载年级列表 —— private async Task LoadGradeList()
        /// <summary>
        /// 加载年级列表
        /// </summary>
        private async Task LoadGradeList()
        {
            var response = await DataHandle(() => CourseService.ServiceInstance.GetGradeList());

            if (response is not null)
            {
                GradeList = response.Data.ToBindableCollection();
            }

            if (IsEnableBack)
            {
                // A stored grade id of 0 is treated as grade 1. No match, or no grade list, gives
                // -1. This branch loads no courses.
                FilterGradeSelectedIndex = GradeList?.FindIndex(p => p.GradeId == (AppConfigDataInfo.UserGradeId == 0 ? 1 : AppConfigDataInfo.UserGradeId)) ?? -1;
            }
            else
            {
                // Without back navigation, the first grade is chosen and the press and course
                // lists load in a cascade; with no grade list nothing is chosen or loaded.
                FilterGradeSelectedIndex = GradeList?.Count > 0 ? 0 : -1;

                await SelectedGradeInfo();
            }
        }
        #endregion
    }
}
