/*
 * Shows the user's speaking works as a list loaded 20 at a time. OnInitialize fetches page 1, and
 * each WorkListDataLoading call fetches the next page and appends it to WorkList. The page count
 * is taken only from page 1, and IsAllWorkDataLoaded is set once the page index reaches it.
 * Choosing a work publishes a message to open its detail.
 */
using Caliburn.Micro;
using QuaroDor;
using ValdaTor;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using System.Threading.Tasks;

namespace NorvoZa.ViewModels
{
    public class SpeakingMyWorksViewModel : ViewModelBase
    {
        /// <summary>
        /// Page last requested, starting at 1. pageCount stays 0 until page 1 returns data.
        /// </summary>
        private int pageIndex = 1;
        private int pageCount;

        private bool isAllWorkDataLoaded;
        public bool IsAllWorkDataLoaded
        {
            get { return isAllWorkDataLoaded; }
            set { Set(ref isAllWorkDataLoaded, value, nameof(IsAllWorkDataLoaded)); }
        }

        private bool isWorkDataLoaded;
        public bool IsWorkDataLoaded
        {
            get { return isWorkDataLoaded; }
            set { Set(ref isWorkDataLoaded, value, nameof(IsWorkDataLoaded)); }
        }

        private bool isExistsWorkList;
        public bool IsExistsWorkList
        {
            get { return isExistsWorkList; }
            set { Set(ref isExistsWorkList, value, nameof(IsExistsWorkList)); }
        }

        private BindableCollection<CourseMyWorkInfo> workList;
        public BindableCollection<CourseMyWorkInfo> WorkList
        {
            get { return workList; }
            set { Set(ref workList, value, nameof(WorkList)); }
        }

        public async Task SelectedWorkInfo(CourseMyWorkInfo info)
        {
            if (info != null)
            {
                await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran
                {
                    MessageType = MainMessageType.WorkDetail,
                    Title = AppConfigDataInfo.UserName,
                    Id = info.RecordId
                });
            }
        }

        public async Task WorkListDataLoading()
        {
            // The page is advanced before loading; if the request fails, LoadMyWorksList steps
            // back so the next call asks for that page again.
            pageIndex++;
            await LoadMyWorksList();
            // Set to true and straight back to false, so bindings see one change to each value
            // after every load.
            IsWorkDataLoaded = true;
            IsWorkDataLoaded = false;
            await Task.Delay(100);

            // With pageCount 3, the second and third calls load pages 2 and 3, and the third call
            // sets the flag. If page 1 was empty, pageCount is 0 and the first call sets it.
            if (pageIndex >= pageCount)
            {
                IsAllWorkDataLoaded = true;
            }
        }

        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadMyWorksList(), "加载中...", true);
        }

        private async Task LoadMyWorksList()
        {
            var respData = await DataHandle(() => CourseService.ServiceInstance.GetMyCourseWorkInfoList(pageIndex, 20), false);
            // An empty but non-null page keeps pageIndex, so that page is not asked for again;
            // only a null Data steps back.
            if (respData.Data?.Count > 0)
            {
                if (WorkList == null)
                    WorkList = new BindableCollection<CourseMyWorkInfo>();

                respData.Data.ForEach(p => p.TimeString = p.DateLine.ToCalculateTime());
                WorkList.AddRange(respData.Data);

                // Only page 1 records the page count and marks that works exist.
                if (pageIndex == 1)
                {
                    if (WorkList?.Count > 0)
                    {
                        pageCount = respData.PageCount;
                        IsExistsWorkList = true;
                    }
                }
            }
            else if (respData.Data == null && pageIndex > 1)
                pageIndex--;
        }
    }
}
