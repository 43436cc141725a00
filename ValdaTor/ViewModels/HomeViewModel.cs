/*
 * Home screen view model that hosts child screens and a side menu. Its constructor subscribes it
 * to the event aggregator, so HomeMessageTran messages from child screens drive navigation: going
 * back, reopening special training, switching course, account edits, the download manager, and the
 * audio animation flag. Initialization shows the loading mask, then runs base data loading (VIP
 * refresh, temp folder, engine creation) and the special-training navigation side by side, hiding
 * the mask even if either fails. Menu clicks clear both selection flags before setting their own,
 * so only one menu item looks selected.
 */
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RenraVex.Tables;
using NorvoZa.ViewModels;
using static RaldaVel.UserService;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DataBase = RalletraControl.DataBase;

namespace ValdaTor.ViewModels
{//主页
    public class HomeViewModel : ViewModelBase, IHandle<HomeMessageTran>
    {
        #region 成员变量
        private bool isReLoadHead;
        private bool isPlayAudio;
        private bool isSelectedSpecial;
        private bool isSelectedUser;
        private string userHeadImage;
        private bool isShowOverlordMenu;
        private bool isShowBabyMenu;
        #endregion

        public HomeViewModel()
        {
            // Subscribing in the constructor means HandleAsync receives messages on the publishing
            // thread as soon as the instance exists.
            EventAggregator.SubscribeOnPublishedThread(this);
        }
        #region 成员属性

        /// <summary>
        /// 是否重新加载头像
        /// </summary>
        public bool IsReLoadHead
        {
            get { return isReLoadHead; }
            set
            {
                Set(ref isReLoadHead, value);
            }
        }
    
        /// <summary>
        /// 是否播放音频动画
        /// </summary>
        public bool IsPlayAudio
        {
            get { return isPlayAudio; }
            set
            {
                Set(ref isPlayAudio, value);
            }
        }

        /// <summary>
        /// 是否被已选择专项训练
        /// </summary>
        public bool IsSelectedSpecial
        {
            get { return isSelectedSpecial; }
            set
            {
                Set(ref isSelectedSpecial, value);
            }
        }

        /// <summary>
        /// 是否被已选择个人中心
        /// </summary>
        public bool IsSelectedUser
        {
            get { return isSelectedUser; }
            set
            {
                Set(ref isSelectedUser, value);
            }
        }

        /// <summary>
        /// 用户头像
        /// </summary>
        public string UserHeadImage
        {
            get { return userHeadImage; }
            set
            {
                Set(ref userHeadImage, value);
            }
        }

        /// <summary>
        /// 是否显示[超人类]菜单项
        /// </summary>
        public bool IsShowOverlordMenu
        {
            get { return isShowOverlordMenu; }
            set
            {
                Set(ref isShowOverlordMenu, value);

            }
        }

        /// <summary>
        /// 是否显示[宝贝]菜单项
        /// </summary>
        public bool IsShowBabyMenu
        {
            get { return isShowBabyMenu; }
            set
            {
                Set(ref isShowBabyMenu, value);

            }
        }
        #endregion

        #region 成员方法
        /// <summary>
        /// 进入当前播放的音频
        /// </summary>
        public void EnterCurrentPlayAudio()
        {
            if (Parent is MainViewModel main)
            {
                // Looks for an existing media screen among the parent's screens; SingleOrDefault
                // throws if more than one is present.
                if (main.Items.SingleOrDefault(p => p is CourseMediaViewModel) is CourseMediaViewModel courseMedia)
                {
                    main.NavigationToView(courseMedia);
                    return;
                }

            }
            // Reached when the parent is not a MainViewModel or holds no media screen.
            NotifyInfo("当前没有播放文章哦！~");
        }

        /// <summary>
        /// 个人中心
        /// </summary>
        public async Task PersonalCenterClick()
        {
            ClearMenuSelected();
            this.IsSelectedUser = true;
            await NavigationToView(new PersonalCenterViewModel());
        }

        /// <summary>
        /// 专项训练
        /// </summary>
        public async Task SpecialTrainingClick()
        {
            ClearMenuSelected();
            this.IsSelectedSpecial = true;

             // Reads content stored under the key CourseId; when present, its id replaces the
             // config value, otherwise the earlier config value is kept.
             var courseInfo= await this.GetContentInfo<CourseInfo>("CourseId");
            if (courseInfo!=null)
            {
                AppConfigDataInfo.CourseId = courseInfo.CourseId;
            }
          
            // A positive course id opens training for that course, and zero or less sends the user
            // to course selection. If courseInfo is null but the config still holds an id,
            // training opens with a null name and image and all three features off, since null ==
            // 1 is false.
            if (AppConfigDataInfo.CourseId > 0)
            {
                // Removing and unsubscribing any earlier training screen before adding a new one
                // keeps a single training instance in Items.
                DeleteView(Items.SingleOrDefault(p => p is SpecificTrainingViewModel));
                await NavigationToView(new SpecificTrainingViewModel
                {
                    CourseName = courseInfo?.CourseName,
                    CourseImage = courseInfo?.CourseImage,
                    IsEnableLessonListen=courseInfo?.IsEnableTing==1,
                    IsEnableSpeakingTest=courseInfo?.IsEnableKouYu==1,
                    IsEnableReciteSentence=courseInfo?.IsEnableReciteSentence==1
                });

            }
            else
            {
                await NavigationToView(new CourseSelectionViewModel());
            }
        }
        protected override async Task OnInitialize()
        {
            UserHeadImage = AppConfigDataInfo.UserHeadImage;
            IsShowOverlordMenu = true;
            await LoadingOperate(true);
            try
            {
                // Both tasks run side by side; WhenAll waits for both and rethrows a failure only
                // after both finish, and the finally block hides the mask in every case.
                await Task.WhenAll(new List<Task>()
                {
                    LoadBaseData(),
                    SpecialTrainingClick(),
                });
            }
            finally
            {
                await LoadingOperate(false);
            }
        }


        /// <summary>
        /// 消息处理
        /// </summary>
        /// <param name="message">消息类型</param>
        /// <param name="cancellationToken">取消任务</param>
        /// <returns></returns>
        public async Task HandleAsync(HomeMessageTran message, CancellationToken cancellationToken)
        {
            switch (message.MessageType)
            {
                case HomeMessageType.Back:
                    // Closes the active screen and returns to the last one left.
                    ViewBack();
                    break;
                case HomeMessageType.SpecialTraining:
                    // Closes the current screen first, then reopens training, which rebuilds its
                    // own screen.
                    ViewBack();
                    await SpecialTrainingClick();
                    break;
                case HomeMessageType.SwitchCourse:
                    // This course selection allows going back, unlike the one opened when no
                    // course id is set.
                    await NavigationToView(new CourseSelectionViewModel { IsEnableBack = true });

                    break;

                case HomeMessageType.IsPlayAudioStoryboard:
                    this.IsPlayAudio = message.IsPlayAudio;
                    break;
                case HomeMessageType.ModifyNickName:
                    await NavigationToView(new ModifyAccountViewModel() { NickName = message.NickName });
                    break;
                case HomeMessageType.ModifyMobile:
                    await NavigationToView(new ModifyPhoneViewModel() { Mobile = message.Phone });
                    break;
                case HomeMessageType.ModifyPassword:
                    await NavigationToView(new ModifyPasswordViewModel());
                    break;
                case HomeMessageType.DownloadManger:
                    await NavigationToView(new DownloadManagerViewModel());
                    break;

            }
        }

        /// <summary>
        /// 删除当前显示的View
        /// </summary>
        /// <param name="vm">View</param>
        private void DeleteView(IScreen vm)
        {
            // Only ViewModelBase screens are unsubscribed and removed; null or any other screen
            // type is ignored.
            if (vm is ViewModelBase)
            {
                EventAggregator.Unsubscribe(vm);
                Items.Remove(vm);
            }
        }

        /// <summary>
        /// 返回页面操作
        /// </summary>
        private void ViewBack()
        {
            // Once the active screen is removed, the last remaining item becomes the target, or
            // null if Items is empty.
            DeleteView(ActiveItem);
            NavigationToView(Items.LastOrDefault());

        }

        /// <summary>
        /// 清空菜单选中操作
        /// </summary>
        private void ClearMenuSelected()
        {
            this.IsSelectedUser = false;
            this.IsSelectedSpecial = false;
        }

        /// <summary>
        /// 加载基础数据
        /// </summary>
        /// <returns></returns>
        private async Task LoadBaseData()
        {

         
            #region App配置
      
            // The VIP refresh, the temp folder and the engine creation all happen only when a
            // local user row exists for the current user id.
            var data = await DataBase.DBExtension.GetEntityByWhere<UserInfoTable>(DataBase.AppDBContext.Instance,p=>p.UserId==AppConfigDataInfo.UserId);
            if (data != null)
            {
                var response = await DataHandle(()=> {
                   
                    return ServiceInstance.CheckIsVIP();

                 },true);
                if (response?.Data != null)
                {
                    // The user counts as VIP only when is_vip equals 1, so a missing field gives
                    // false. A missing end_time is stored as 0.
                    data.UserIsVIP = response.Data?["is_vip"]?.ToObject<int?>()==1;
                    data.VIPTime= response.Data?["end_time"]?.ToObject<long>()??0;

                   await DataBase.DBExtension.UpdateEntity(DataBase.AppDBContext.Instance, data);

                }
                // Copied even when the VIP check returned no data, so the config then takes the
                // row's last saved value.
                AppConfigDataInfo.UserIsVIP = data.UserIsVIP;
                // Creates a Temp folder under the application base directory when it does not
                // exist yet.
                string imageFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
                if (!Directory.Exists(imageFolderPath))
                {
                    Directory.CreateDirectory(imageFolderPath);
                }


                   AppConfigDataInfo.ReviewEngine=   Common.CreateEngine();
            }
            #endregion
        }

   
        #endregion
    }
}
