/*
 * Shows a paged feed of course activity records. OnInitialize loads page 1 with 20 items per page,
 * and each DynamicListDataLoading call appends the next page to DynamicList. Both paths share
 * pageIndex and pageCount. pageCount is taken only from the first page's response, and
 * IsAllDynamicDataLoaded turns true once pageIndex reaches it. Selecting a record publishes a
 * message that opens its work detail.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using ValdaTor;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;

namespace NorvoZa.ViewModels
{
    /// <summary>
    /// 学习动态
    /// </summary>
    public class DynamicPlaceViewModel : ViewModelBase
    {
        /// <summary>
        /// 动态数据是否全部加载
        /// </summary>
        public bool IsAllDynamicDataLoaded
        {
            get { return isAllDynamicDataLoaded; }
            set { Set(ref isAllDynamicDataLoaded, value); }
        }

        private bool isAllDynamicDataLoaded;

        /// <summary>
        /// 动态数据是否已经加载
        /// </summary>
        public bool IsDynamicDataLoaded
        {
            get { return isDynamicDataLoaded; }
            set { Set(ref isDynamicDataLoaded, value); }
        }

        private bool isDynamicDataLoaded;

        /// <summary>
        /// 是否存在动态集合数据
        /// </summary>
        public bool IsExistsDynamicList
        {
            get { return isExistsDynamicList; }
            set { Set(ref isExistsDynamicList, value); }
        }

        private bool isExistsDynamicList;

        /// <summary>
        /// 动态集合
        /// </summary>
        public BindableCollection<CourseDynamicInfo> DynamicList
        {
            get { return dynamicList; }
            set { Set(ref dynamicList, value); }
        }

        private BindableCollection<CourseDynamicInfo> dynamicList;

        #region # 选择动态 —— public async Task SelectedDynamicInfo(CourseDynamicInfo info)
        /// <summary>
        /// 选择动态
        /// </summary>
        public async Task SelectedDynamicInfo(CourseDynamicInfo info)
        {
            if (info is not null)
            {
                // The record's user name becomes the message title, and its RecordId becomes the
                // message Id.
                await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran { MessageType = MainMessageType.WorkDetail, Title = info.UserName, Id = info.RecordId });
            }
        }
        #endregion

        #region # 动态列表加载 —— public async Task DynamicListDataLoading()
        /// <summary>
        /// 动态列表加载
        /// </summary>
        public async Task DynamicListDataLoading()
        {
            // OnInitialize has already loaded page 1, so each call here requests the next page;
            // a failed request steps back, so the next call asks for that page again.
            pageIndex++;

            await LoadDynamicPlaceInfoList();

            // Setting the flag to true and then straight back to false raises two change
            // notifications in a row, and the flag rests at false.
            IsDynamicDataLoaded = true;

            IsDynamicDataLoaded = false;

            await Task.Delay(100);

            // With a pageCount of 5, the call that raises pageIndex to 5 sets the flag. If page 1
            // returned no data, pageCount stays 0, so the first call sets it.
            if (pageIndex >= pageCount)
            {
                IsAllDynamicDataLoaded = true;
            }
        }
        #endregion

        /// <summary>
        /// Total page count reported with page 1; it stays 0 until page 1 returns data.
        /// </summary>
        private int pageCount;

        private int pageIndex = 1;

        #region 重写方法

        /// <summary>
        /// 数据初始化
        /// </summary>
        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadDynamicPlaceInfoList());
        }

        #endregion

        #region # 加载动态列表 —— private async Task LoadDynamicPlaceInfoList()
        /// <summary>
        /// 加载动态列表
        /// </summary>
        private async Task LoadDynamicPlaceInfoList()
        {
            var response = await DataHandle(() => CourseService.ServiceInstance.GetCourseDynamicInfoList(pageIndex, 20));

            // A non-null empty list adds nothing and leaves pageIndex as it is, unlike a null
            // list, which steps it back.
            if (response.Data?.Count > 0)
            {
                if (DynamicList is null)
                {
                    DynamicList = new BindableCollection<CourseDynamicInfo>();
                }

                response.Data.ForEach(p =>
                {
                    // Each item's display time is worked out from DateLine before the item joins
                    // the list.
                    p.TimeString = CommonExtension.ToCalculateTime(p.DateLine);
                });

                DynamicList.AddRange(response.Data);

                // Only page 1 sets pageCount and IsExistsDynamicList, so later pages never change
                // them.
                if (pageIndex == 1)
                {
                    if (DynamicList?.Count > 0)
                    {
                        pageCount = response.PageCount;
                        IsExistsDynamicList = true;
                    }
                }
            }
            else if (response.Data == null && pageIndex > 1)
            {
                pageIndex--;
            }
        }
        #endregion
    }
}
