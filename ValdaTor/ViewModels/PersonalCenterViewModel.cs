/*
 * Backs the personal centre page. It loads the user's name, avatar, masked mobile number,
 * membership label and grade from the local UserInfoTable row, and the selectable grades from
 * UserService. The page's buttons become messages on the shared EventAggregator. The constructor
 * subscribes to ModifyUserInfoTran, which the nickname and mobile pages publish after a successful
 * change, and copies each new value into this class's properties. Grade changes and avatar uploads
 * go to the server first, and reach the local row and the shared AppConfigDataInfo state only
 * after the server accepts them. Logging out clears that shared state, the user database and the
 * Temp folder before the login flow is reopened.
 */
namespace ValdaTor.ViewModels
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using RenraVex;

    using Caliburn.Micro;
    using RaldaVel;
    using Newtonsoft.Json;
    using RalletraControl;
    using System.Security.Principal;
    using RalletraControl.DataBase;
    using QuaroDor;
    using RenraVex.Tables;
    using Microsoft.Win32;
    using System.IO;
    using RalletraControl.Common;
    using static System.Net.Mime.MediaTypeNames;
    using Newtonsoft.Json.Linq;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// 个人中心
    /// </summary>
    public class PersonalCenterViewModel : ViewModelBase, Caliburn.Micro.IHandle<ModifyUserInfoTran>
    {
        #region attachPro

        private bool isReLoadHead;

        public bool IsReLoadHead
        {
            get { return isReLoadHead; }
            set
            {
                this.Set(ref isReLoadHead, value);
            }
        }

        /// <summary>
        /// -1 means no grade is selected; SelectedGrade then sends nothing.
        /// </summary>
        private int currentGradeIndex = -1;

        public int CurrentGradeIndex
        {
            get { return currentGradeIndex; }
            set
            {
                this.Set(ref currentGradeIndex, value);
            }
        }

        private Caliburn.Micro.BindableCollection<GradeLevelInfo> gradeList;

        public Caliburn.Micro.BindableCollection<GradeLevelInfo> GradeList
        {
            get { return gradeList; }
            set
            {
                this.Set(ref gradeList, value);
            }
        }

        /// <summary>
        /// Shows or hides the grade picker: ModifyGrade opens it, and CloseGrade shuts it,
        /// including at the end of SelectedGrade.
        /// </summary>
        private bool isShowModifyGrade;

        public bool IsShowModifyGrade
        {
            get { return isShowModifyGrade; }
            set
            {
                this.Set(ref isShowModifyGrade, value);
            }
        }

        private string placeGradeText;

        public string PlaceGradeText
        {
            get { return placeGradeText; }
            set
            {
                this.Set(ref placeGradeText, value);
            }
        }

        private string userMobile;

        public string UserMobile
        {
            get { return userMobile; }
            set
            {
                this.Set(ref userMobile, value);
            }
        }

        private string userIsVIPText;

        public string UserIsVIPText
        {
            get { return userIsVIPText; }
            set
            {
                this.Set(ref userIsVIPText, value);
            }
        }

        private string userHeadImage;

        public string UserHeadImage
        {
            get { return userHeadImage; }
            set
            {
                this.Set(ref userHeadImage, value);
            }
        }

        private string userNickName;

        public string UserNickName
        {
            get { return userNickName; }
            set
            {
                this.Set(ref userNickName, value);
            }
        }

        private double promptHeight;

        public double PromptHeight
        {
            get { return promptHeight; }
            set
            {
                this.Set(ref promptHeight, value);
            }
        }

        #endregion attachPro

        public PersonalCenterViewModel()
        {
            // Subscribing in the constructor lets HandleAsync receive ModifyUserInfoTran messages,
            // handled on the publishing thread.
            this.EventAggregator.SubscribeOnPublishedThread(this);
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        /// <returns></returns>
        public async Task QuitLogin()
        {
            // Audio is told to stop before the logout request, so it stops even if the logout then
            // fails.
            await this.EventAggregator.PublishOnUIThreadAsync(new MainMessageTran() { MessageType = MainMessageType.CloseAudio });
            await this.LoadingOperate(true, "正在退出...");
            try
            {
                // Local data is cleared only after the server confirms the logout. A false result
                // or an exception just shows the retry notice and leaves everything in place.
                if (await UserService.ServiceInstance.QuitLogoutLogin())
                {
                    await this.ClearDBInfo();

                    // Removes the Temp folder under the application directory, with all its
                    // contents, if it exists.
                    var tempDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
                    if (System.IO.Directory.Exists(tempDirectory))
                    {
                        System.IO.Directory.Delete(tempDirectory, true);
                    }

                    // The prepare window opens before the main window is told to switch to the
                    // login view.
                    await this.WindowManager.ShowWindowAsync(new PrepareViewModel());
                    await this.EventAggregator.PublishOnUIThreadAsync(new MainMessageTran() { MessageType = MainMessageType.LoginView });
                }
                else
                {
                    this.NotifyInfo("退出登录错误,请稍后重试");
                }
            }
            catch (Exception ex)
            {
                this.NotifyInfo("退出登录错误,请稍后重试");
            }
            finally
            {
                // Hides the loading indicator on every path, including failures.
                await this.LoadingOperate(false, "");
            }
        }

        /// <summary>
        /// 同步数据
        /// </summary>
        /// <returns></returns>
        public async Task SyncData()
        {
            // Only waits one millisecond, then shows the completion notice.
            await Task.Delay(1);
            this.NotifyInfo("同步完成");
        }

        /// <summary>
        /// 打开下载管理
        /// </summary>
        /// <returns></returns>
        public async Task DownloadManager()
        {
            await this.EventAggregator.PublishOnUIThreadAsync(new HomeMessageTran() { MessageType = HomeMessageType.DownloadManger });
        }

        /// <summary>
        /// 选择年级
        /// </summary>
        /// <returns></returns>
        public async Task SelectedGrade()
        {
            // With no grade selected nothing is sent, but the picker is still closed below.
            if (this.CurrentGradeIndex > -1)
            {
                if (await UserService.ServiceInstance.SetUserLevelInfo(this.GradeList[this.CurrentGradeIndex].GradeId, 4))
                {
                    var user = await AppDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
                    if (user != null)
                    {
                        // The local row and AppConfigDataInfo change only after the server accepts
                        // the grade. SetStudyLevel rebuilds the label from AppConfigDataInfo, so
                        // if the row is missing the label keeps the old grade.
                        user.UserGradeId = this.GradeList[this.CurrentGradeIndex].GradeId;
                        await AppDBContext.Instance.UpdateEntity(user);
                        AppConfigDataInfo.UserGradeId = user.UserGradeId;
                    }
                    this.SetStudyLevel();
                }
                else
                {
                    this.NotifyInfo("选择年级错误");
                }
            }
            this.CloseGrade();
        }

        /// <summary>
        /// 关闭年级
        /// </summary>
        public void CloseGrade()
        {
            this.IsShowModifyGrade = false;
        }

        /// <summary>
        /// 开通VIP
        /// </summary>
        /// <returns></returns>
        public async Task OpenVIPPrompt()
        {
            // PayType 4 is the VIP purchase; the main window shows its notice and loads the tiers.
            await this.EventAggregator.PublishOnUIThreadAsync(new MainMessageTran() { MessageType = MainMessageType.VIPPrompt, PayInfo = new PayContentInfo() { PayType = 4 } });
        }

        /// <summary>
        /// 修改年级
        /// </summary>
        public void ModifyGrade()
        {
            this.IsShowModifyGrade = true;
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <returns></returns>
        public async Task ModifyPassword()
        {
            await this.EventAggregator.PublishOnUIThreadAsync(new HomeMessageTran() { MessageType = HomeMessageType.ModifyPassword });
        }

        /// <summary>
        /// 修改手机号
        /// </summary>
        /// <returns></returns>
        public async Task ModifyUserMobile()
        {
            // Sends the page's current display value, which is either the masked number or the
            // "未绑定" text.
            await this.EventAggregator.PublishOnUIThreadAsync(new HomeMessageTran() { MessageType = HomeMessageType.ModifyMobile, Phone = this.UserMobile });
        }

        /// <summary>
        /// 修改昵称
        /// </summary>
        /// <returns></returns>
        public async Task ModifyUserAccount()
        {
            await this.EventAggregator.PublishOnUIThreadAsync(new HomeMessageTran() { MessageType = HomeMessageType.ModifyNickName, NickName = this.UserNickName });
        }

        /// <summary>
        /// 修改用户头像
        /// </summary>
        /// <returns></returns>
        public async Task ModifyUserHeadImage()
        {
            // Only jpg, png and bmp files can be picked, one at a time.
            OpenFileDialog dialog = new OpenFileDialog
            {
                Multiselect = false,
                Title = "请选择图片",
                Filter = "图片文件(*.jpg,*.png,*.bmp)|*.jpg;*.png;*.bmp"
            };

            if (dialog.ShowDialog() == true)
            {
                await this.LoadingOperate(true, "");
                try
                {
                    // ImageHelper.FillImageSize gets the file and a 300 by 300 size; its stream is
                    // rewound to the start before the upload reads it.
                    var stream = ImageHelper.FillImageSize(dialog.FileName, 300, 300);
                    stream.Seek(0, SeekOrigin.Begin);
                    // The id is padded to nine digits and cut into 3-2-2-2 parts. For example,
                    // 12345 gives "000012345" and the path
                    // data/avatar/000/01/23/45_avatar_big.jpg.
                    var fullFileName = $"{Math.Abs(AppConfigDataInfo.UserId):d9}";
                    var remotePath = "data/avatar/" + fullFileName.Substring(0, 3) + "/" + fullFileName.Substring(3, 2) + "/" + fullFileName.Substring(5, 2) + "/" + fullFileName.Substring(7, 2) + "_avatar_big.jpg";
                    var resImg = await FileService.ServiceInstance.FileUpload(1, remotePath, stream);
                    // An empty result from the upload counts as failure.
                    if (!string.IsNullOrEmpty(resImg))
                    {
                        this.NotifyInfo("更换头像成功");
                        // The local user row and the in-memory copy keep the new image, so a reopened
                        // personal centre and the next start show it.
                        var userInfo = await AppDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
                        if (userInfo != null)
                        {
                            userInfo.UserHeadImage = resImg;
                            await AppDBContext.Instance.UpdateEntity(userInfo);
                        }
                        AppConfigDataInfo.UserHeadImage = resImg;
                        // Setting null first makes the value change even when the new path equals
                        // the old one, so bindings here and on the parent refresh.
                        this.UserHeadImage = null;
                        this.UserHeadImage = resImg;

                        // Only a HomeViewModel parent is updated; with any other parent, only this
                        // page shows the new image.
                        if (this.Parent is HomeViewModel parentModel)
                        {
                            parentModel.UserHeadImage = null;
                            parentModel.UserHeadImage = resImg;
                        }
                    }
                    else
                    {
                        this.NotifyInfo("更换头像失败");
                    }
                }
                finally
                {
                    await this.LoadingOperate(false, "");
                }
            }
        }

        protected override Task OnInitialize()
        {
            // Writes the backing field directly, so Set is not called for this value.
            this.promptHeight = 354;
            // The user details and the grade list load concurrently under one loading indicator.
            return this.LoadingDataOperateInfo(Task.WhenAll(this.LoadUserDetailInfo(), this.LoadGradeList()), "加载中...");
        }

        /// <summary>
        /// 消息处理,修改用户信息完成
        /// </summary>
        /// <param name="message"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task HandleAsync(ModifyUserInfoTran message, CancellationToken cancellationToken)
        {
            if (message != null)
            {
                // Mobile takes precedence: a message carrying both values applies only the mobile.
                // The number is shown as received, without the masking that LoadUserDetailInfo
                // applies.
                if (!string.IsNullOrEmpty(message.Mobile))
                {
                    this.UserMobile = message.Mobile;
                }
                else if (!string.IsNullOrEmpty(message.NickName))
                {
                    this.UserNickName = message.NickName;
                }
            }
            // Returns a task that completes after one millisecond; the properties are already set
            // by then.
            return Task.Delay(1);
        }

        /// <summary>
        /// 清除查询DB与内存信息
        /// </summary>
        /// <returns></returns>
        private async Task ClearDBInfo()
        {
            // Nothing is cleared when no config row exists for the current user.
            var configInfo = await AppDBContext.Instance.GetEntityByWhere<AppConfigTable>(p => p.UserId == AppConfigDataInfo.UserId);
            if (configInfo != null)
            {
                // Auto-login and activation are switched off in the stored config row before the
                // in-memory values are reset.
                configInfo.IsAutoLogin = false;
                configInfo.IsActivate = false;
                await AppDBContext.Instance.UpdateEntity(configInfo);

                AppConfigDataInfo.CourseId = 0;
                AppConfigDataInfo.CourseName = string.Empty;
                AppConfigDataInfo.CourseImage = string.Empty;
                AppConfigDataInfo.DownloadDirectory = string.Empty;
                AppConfigDataInfo.ReviewEngine = IntPtr.Zero;
                AppConfigDataInfo.AudioContentFontSize = 0;
                AppConfigDataInfo.AudioContentShowType = 0;
                AppConfigDataInfo.AudioContentSpeed = 0;
                // UserId is zeroed only after the config row lookup, which depends on it, has been
                // done and saved.
                AppConfigDataInfo.UserId = 0;
                AppConfigDataInfo.UserName = string.Empty;
                AppConfigDataInfo.DataDecryptKey = string.Empty;
                AppConfigDataInfo.DataToken = string.Empty;

                // The user database is dropped last, after the shared state has been reset.
                await UserDBContext.Instance.DropDataBase();
            }
        }

        private async Task LoadGradeList()
        {
            var resLevel = await this.DataHandle<StudyLevelDataInfo>(() =>
             UserService.ServiceInstance.GetLevelDataInfo(4, true));

            // An empty or missing list leaves GradeList and CurrentGradeIndex unchanged.
            if (resLevel.Data?.LevelList?.Count > 0)
            {
                // Ids below 10 become junior grades and the rest senior grades. For example, 8
                // gives "初中二年级" and 12 gives "高中三年级"; any id that is not 7, 8, 10 or 11 maps to 三.
                this.GradeList = resLevel.Data.LevelList.Select(p => new GradeLevelInfo()
                {
                    GradeId = p.LevelId,
                    GradeName = p.LevelId < 10
                        ? "初中" + (p.LevelId == 7 ? "一" : (p.LevelId == 8 ? "二" : "三")) + "年级"
                        : "高中" + (p.LevelId == 10 ? "一" : (p.LevelId == 11 ? "二" : "三")) + "年级"
                }).ToBindableCollection();

                // Preselects the user's current grade; when there is no UserLevelInfo, the search
                // is for id -1.
                this.CurrentGradeIndex = this.GradeList.FindIndex(p => p.GradeId == (resLevel.Data.UserLevelInfo?.LevelId ?? -1));
            }
        }

        private void SetStudyLevel()
        {
            // Uses the same mapping as LoadGradeList, applied to AppConfigDataInfo.UserGradeId.
            // For example, 11 gives "高中二年级" and 7 gives "初中一年级".
            this.PlaceGradeText = (AppConfigDataInfo.UserGradeId < 10 ? "初" : "高") + "中"
                + (new int[] { 7, 10 }.Contains(AppConfigDataInfo.UserGradeId)
                ? "一" : (new int[] { 8, 11 }.Contains(AppConfigDataInfo.UserGradeId) ? "二" : "三")) + "年级";
        }

        private async Task LoadUserDetailInfo()
        {
            var data = await AppDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
            // Without a local row for the current user, every field, including the grade label,
            // stays unset.
            if (data != null)
            {
                this.UserHeadImage = data.UserHeadImage;
                this.UserNickName = data.UserName;
                // An empty stored mobile shows "未绑定", the text ModifyPhoneViewModel.SubmitInfo
                // compares Mobile against. Otherwise the value is decrypted with the arguments
                // ModifyPhoneViewModel encrypts with, then passed through PhoneNumberEncipher(3,
                // 7).
                this.UserMobile = string.IsNullOrEmpty(data.UserMobile) ? "未绑定" : QuaroDor.Common.DecryptString(EncryptionType.User, data.UserMobile, false).PhoneNumberEncipher(3, 7);
                // The membership label comes from AppConfigDataInfo, not from the row.
                this.UserIsVIPText = AppConfigDataInfo.UserIsVIP ? "VIP会员" : "普通会员";
                this.SetStudyLevel();
            }
        }
    }
}
