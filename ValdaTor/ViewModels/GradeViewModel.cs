/*
 * Lets the user pick a school grade. On initialization it loads the level list from the user
 * service behind a loading indicator, turns each level into a display name, and preselects the
 * level the service reports as the user's own. StartStudy sends the chosen grade to the service.
 * On success it either updates the stored user record and app config and goes back (when
 * IsEnableBack is set) or navigates home; on failure it shows a notice.
 */
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RenraVex.Tables;
using static RaldaVel.UserService;
using System;
using System.Linq;
using System.Threading.Tasks;
using DataBase = RalletraControl.DataBase;

namespace ValdaTor.ViewModels
{
    public class GradeViewModel : ViewModelBase
    {
        /// <summary>
        /// -1 means nothing is selected, and StartStudy does nothing while the index stays at -1.
        /// </summary>
        private int currentGradeIndex = -1;
        private BindableCollection<GradeLevelInfo> gradeList;
        private bool isEnableBack;


        public int CurrentGradeIndex
        {
            get { return currentGradeIndex; }
            set
            {
                Set(ref currentGradeIndex, value);
            }
        }

        public BindableCollection<GradeLevelInfo> GradeList
        {
            get { return gradeList; }
            set
            {
                Set(ref gradeList, value);
            }
        }

        public bool IsEnableBack
        {
            get { return isEnableBack; }
            set
            {
                Set(ref isEnableBack, value);
            }
        }

        public async Task StartStudy()
        {
            if (this.CurrentGradeIndex > -1)
            {
                int type = 4;
                // GradeList is indexed by the selected index, so the index must point into the
                // list built by LoadGradeList.
                bool result = await ServiceInstance.SetUserLevelInfo(GradeList[CurrentGradeIndex].GradeId, type);
                if (result)
                {
                    if (IsEnableBack)
                    {//从个人中心过来的
                        // Looks up the local user row for the current user id; if there is none,
                        // the local update is skipped but the view still goes back.
                        var user = await DataBase.DBExtension.GetEntityByWhere<UserInfoTable>(DataBase.AppDBContext.Instance, p => p.UserId == RenraVex.AppConfigDataInfo.UserId);
                        if (user != null)
                        {
                            user.UserGradeId = GradeList[CurrentGradeIndex].GradeId;
                            await DataBase.DBExtension.UpdateEntity(DataBase.AppDBContext.Instance, user);


                            // Keeps the in-memory config in step with the saved row, so the rest
                            // of the app reads the new grade.
                            RenraVex.AppConfigDataInfo.UserGradeId = user.UserGradeId;
                        }
                        await BackPage();
                    }
                    else
                    {
                        NavigationToHome();
                    }
                }
                else
                {
                    NotifyInfo("选择年级错误");
                }
            }

        }

        protected override Task OnInitialize()
        {
            // The grade load runs inside LoadingDataOperateInfo with a loading text, so the list
            // fills in once the service call returns.
            return LoadingDataOperateInfo(LoadGradeList(), "加载中...", true);
        }

        private async Task LoadGradeList()
        {//加载年级
            int type = 4;
            var response = await DataHandle<StudyLevelDataInfo>(() =>
             {
                 return ServiceInstance.GetLevelDataInfo(type, true);

             });
            // If the response has no data or an empty level list, GradeList stays null and the
            // current index is left at -1, so nothing is selected.
            if (response.Data?.LevelList?.Count > 0)
            {
                // Ids below 10 get the junior-middle prefix, with 7, 8 and any other id mapped to
                // first, second and third. Other ids get the senior-high prefix, with 10, 11 and
                // any other id mapped the same way. For example, id 8 gives 初中二年级 and id 12 gives
                // 高中三年级.
                GradeList = response.Data.LevelList.Select(p => new GradeLevelInfo
                {
                    GradeId=p.LevelId,
                    GradeName=p.LevelId < 10 ? "初中" + (p.LevelId == 7 ? "一" : p.LevelId == 8 ? "二" : "三") + "年级" : "高中" + (p.LevelId == 10 ? "一" : p.LevelId == 11 ? "二" : "三") + "年级",
                }).ToBindableCollection();

                // FindIndex returns -1 when the user has no level info (the id falls back to -1)
                // or when that id is not in the list, so nothing is preselected.
                this.CurrentGradeIndex = response.Data.LevelList.FindIndex(p => p.LevelId == (response.Data.UserLevelInfo?.LevelId ?? -1));

            }




        }
    }
}
