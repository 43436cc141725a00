/*
 * Acts as the main-window view model of a WPF app built on Caliburn.Micro, hosting child screens
 * in Items and ActiveItem. It routes MainMessageTran messages from the event aggregator into
 * navigation, loading masks, text prompts, window state and payment prompts. It also drives a
 * phone-binding form with a verification-code countdown, a payment flow that shows a QR code and
 * polls the order every 3 seconds, and a settings panel that moves cached media and toggles
 * auto-login. Initialization creates the per-user folder and database, restores the signed-in user
 * from the app database, and relays download events to the active child screen. PayInfo must be
 * set by a PayPrompt or VIPPrompt message before the pay methods act. The orderId written by
 * PayOperate is what the poll timer and CancelPay later check.
 */
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RenraVex.Tables;
using NorvoZa.ViewModels;
using RaldaVel;
using RaldaVel.Background;
using RalletraControl;
using RalletraControl.Controls;
using RalletraControl.DataBase;
using RalletraControl.Service;
using SQLite;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using RalletraControl.Common;

namespace ValdaTor.ViewModels
{
    public class MainViewModel : ViewModelBase, IHandle<MainMessageTran>
    {
        #region 数据对象
        /// <summary>
        /// Window position saved just before WindowMaximum enlarges the window, and restored when
        /// it toggles back to the 920×680 size.
        /// </summary>
        Point winPoint;//窗口位置
        /// <summary>
        /// Records the state the user chose with the maximize button. It is not overwritten by
        /// code-driven toggles, so ViewBack can tell whether leaving full screen must toggle the
        /// window back.
        /// </summary>
        WindowState winState;//窗口状态
        /// <summary>
        /// Set to true just before WindowMaximum is called by code rather than by the user.
        /// WindowMaximum reads it to skip updating winState and then clears it on every call.
        /// </summary>
        bool isAutoState;//是否为自动状态
        /// <summary>
        /// Order id from the latest PayOperate. The payment poll timer and CancelPay both check
        /// this value, so it must be set before polling starts.
        /// </summary>
        string orderId;//订单Id
        /// <summary>
        /// Countdown timer for re-sending the verification code. It is null whenever no countdown
        /// is running, which is how GetValidCode avoids creating a second one.
        /// </summary>
        private DispatcherTimer timer;//倒记时时器
        /// <summary>
        /// Poll timer for the order status. It is null when not polling, so PayInfoTimer(false)
        /// creates at most one.
        /// </summary>
        private DispatcherTimer payTimer;//付款
        /// <summary>
        /// SubscribeOnPublishedThread makes HandleAsync run on the thread that publishes each
        /// message. The LoginView case unsubscribes this instance before the window closes.
        /// </summary>
        public MainViewModel()
        {
            //订阅消息
            this.EventAggregator.SubscribeOnPublishedThread(this);
        }
        /// <summary>
        /// 退出程序确认提示
        /// </summary>
        public string QuitPromptText
        {
            get { return quitPromptText; }
            set { Set(ref quitPromptText, value); }
        }
        string quitPromptText;
        /// <summary>
        /// 是否是二维图片链接
        /// </summary>
        public bool IsQrCodeImageUrl
        {
            get { return isQrCodeImageUrl; }
            set { Set(ref isQrCodeImageUrl, value); }
        }
        bool isQrCodeImageUrl;
        /// <summary>
        /// 支付二维码图片
        /// </summary>
        public WriteableBitmap PayQrCodeImage
        {
            get { return payQrCodeImage; }
            set { Set(ref payQrCodeImage, value); }
        }
        WriteableBitmap payQrCodeImage;
        /// <summary>
        /// 支付二维码图片链接
        /// </summary>
        public string PayQrCodeUrl
        {
            get { return payQrCodeUrl; }
            set { Set(ref payQrCodeUrl, value); }
        }
        string payQrCodeUrl;
        /// <summary>
        /// 支付价格
        /// </summary>
        public string PayPrice
        {
            get { return payPrice; }
            set { Set(ref payPrice, value); }
        }
        string payPrice;
        /// <summary>
        /// 支付标题
        /// </summary>
        public string PayTitle
        {
            get { return payTitle; }
            set { Set(ref payTitle, value); }
        }
        string payTitle;
        /// <summary>
        /// 是否显示支付二维码
        /// </summary>
        public bool IsShowPayment
        {
            get { return isShowPayment; }
            set { Set(ref isShowPayment, value); }
        }
        bool isShowPayment;
        /// <summary>
        /// 计时等待提示透明度
        /// </summary>
        public double KeepTimeOpacity
        {
            get { return keepTimeOpacity; }
            set { Set(ref keepTimeOpacity, value); }
        }
        double keepTimeOpacity;
        /// <summary>
        /// 倒记时内容
        /// </summary>
        public string CountDownText
        {
            get { return countDownText; }
            set { Set(ref countDownText, value); }
        }
        string countDownText;
        /// <summary>
        /// 倒记时秒
        /// </summary>
        int countDownSeconds = 59;
        /// <summary>
        /// 是否能发送验证码
        /// </summary>
        public bool IsCanSendCode
        {
            get { return isCanSendCode; }
            set { Set(ref isCanSendCode, value); }
        }
        bool isCanSendCode;
        /// <summary>
        /// 新密码
        /// </summary>
        public string NewPassword
        {
            get { return newPassword; }
            set { Set(ref newPassword, value); }
        }
        string newPassword;
        /// <summary>
        /// 验证码
        /// </summary>
        public string ValidateCode
        {
            get { return validateCode; }
            set { Set(ref validateCode, value); }
        }
        string validateCode;
        /// <summary>
        /// 手机号
        /// </summary>
        public string NewMobile
        {
            get { return newMobile; }
            set { Set(ref newMobile, value); }
        }
        string newMobile;
        /// <summary>
        /// 是否显示绑定手机号
        /// </summary>
        public bool IsShowBindMobilePrompt
        {
            get { return isShowBindMobilePrompt; }
            set { Set(ref isShowBindMobilePrompt, value); }
        }
        bool isShowBindMobilePrompt;
        /// <summary>
        /// 支付类型
        /// </summary>
        string payMethod = "ali";
        /// <summary>
        /// 是否默认支付方式
        /// </summary>
        public bool IsDefaultPayMethod
        {
            get { return isDefaultPayMethod; }
            set { Set(ref isDefaultPayMethod, value); }
        }
        bool isDefaultPayMethod;
        /// <summary>
        /// 课程支付信息
        /// </summary>
        public PayContentInfo PayInfo
        {
            get { return payInfo; }
            set { Set(ref payInfo, value); }
        }
        PayContentInfo payInfo;
        /// <summary>
        /// 是否显示课程支付提示
        /// </summary>
        public bool IsShowCoursePayPrompt
        {
            get { return isShowCoursePayPrompt; }
            set { Set(ref isShowCoursePayPrompt, value); }
        }
        bool isShowCoursePayPrompt;
        /// <summary>
        /// 是否显示VIP支付提示
        /// </summary>
        public bool IsShowVIPPayPrompt
        {
            get { return isShowVIPPayPrompt; }
            set { Set(ref isShowVIPPayPrompt, value); }
        }
        bool isShowVIPPayPrompt;
        /// <summary>
        /// 是否显示VIP提示
        /// </summary>
        public bool IsShowVIPPrompt
        {
            get { return isShowVIPPrompt; }
            set { Set(ref isShowVIPPrompt, value); }
        }
        bool isShowVIPPrompt;
        /// <summary>
        /// 版本号
        /// </summary>
        public string VersionNo
        {
            get { return versionNo; }
            set { Set(ref versionNo, value); }
        }
        string versionNo;
        /// <summary>
        /// 自动登录内容
        /// </summary>
        public string AutoLoginContent
        {
            get { return autoLoginContent; }
            set { Set(ref autoLoginContent, value); }
        }
        string autoLoginContent;
        /// <summary>
        /// 是否显示设置遮罩
        /// </summary>
        public bool IsShowSettingMask
        {
            get { return isShowSettingMask; }
            set { Set(ref isShowSettingMask, value); }
        }
        bool isShowSettingMask;
        /// <summary>
        /// 缓存内容路径
        /// </summary>
        public string CacheContentPath
        {
            get { return cacheContentPath; }
            set { Set(ref cacheContentPath, value); }
        }
        string cacheContentPath;
        /// <summary>
        /// 消息提示文本
        /// </summary>
        public string PromptText
        {
            get { return promptText; }
            set { Set(ref promptText, value); }
        }
        string promptText;
        /// <summary>
        /// 是否通知窗显示
        /// </summary>
        public bool IsNotifyPrompt
        {
            get { return isNotifyPrompt; }
            set { Set(ref isNotifyPrompt, value); }
        }
        bool isNotifyPrompt;
        /// <summary>
        /// 是否是主色调的Loading遮罩
        /// </summary>
        public bool LoadingIsShowPrimaryBrush
        {
            get { return loadingIsShowPrimaryBrush; }
            set { Set(ref loadingIsShowPrimaryBrush, value); }
        }
        bool loadingIsShowPrimaryBrush;
        /// <summary>
        /// 遮罩显示文本
        /// </summary>
        public string LoadingText
        {
            get { return loadingText; }
            set { Set(ref loadingText, value); }
        }
        string loadingText;
        /// <summary>
        /// 是否显示加载
        /// </summary>
        public bool IsShowLoadingMask
        {
            get { return isShowLoadingMask; }
            set { Set(ref isShowLoadingMask, value); }
        }
        bool isShowLoadingMask;
        /// <summary>
        /// 是否显示单击关闭提示
        /// </summary>
        public bool IsShowClosePrompt
        {
            get { return isShowClosePrompt; }
            set { Set(ref isShowClosePrompt, value); }
        }
        bool isShowClosePrompt;
        /// <summary>
        /// 是否显示设置
        /// </summary>
        public bool IsShowSetting
        {
            get { return isShowSetting; }
            set { Set(ref isShowSetting, value); }
        }
        bool isShowSetting;
        /// <summary>
        /// 是否显示窗体操作
        /// </summary>
        public bool IsShowWindowOperate
        {
            get { return isShowWindowOperate; }
            set { Set(ref isShowWindowOperate, value); }
        }
        /// <summary>
        /// Starts as true so the window buttons show. The ScreenState message sets it to false
        /// while in full screen, and ViewBack sets it back to true.
        /// </summary>
        bool isShowWindowOperate = true;
        /// <summary>
        /// 是否最大化
        /// </summary>
        public bool IsMaximum
        {
            get { return isMaximum; }
            set { Set(ref isMaximum, value); }
        }
        bool isMaximum;
        /// <summary>
        /// 窗体边距
        /// </summary>
        public string WindowMargin
        {
            get { return windowMargin; }
            set { Set(ref windowMargin, value); }
        }
        string windowMargin;
        /// <summary>
        /// 窗体应用名称
        /// </summary>
        public string APPName
        {
            get { return appName; }
            set { Set(ref appName, value); }
        }
        string appName;
        #endregion

        #region 手机号绑定、验证码处理方法
        /// <summary>
        /// 绑定手机号
        /// </summary>
        /// <returns></returns>
        public async Task BindMobile()
        {
            // The checks run in order and stop at the first problem, so only one message is shown.
            // For example, a missing code is reported before a short password is checked.
            if (string.IsNullOrEmpty(NewMobile))
            {
                NotifyInfo("请输入手机号");
                return;
            }
            if (string.IsNullOrEmpty(ValidateCode))
            {
                NotifyInfo("请输入验证码");
                return;
            }
            if (string.IsNullOrEmpty(NewPassword))
            {
                NotifyInfo("请输入密码");
                return;
            }
            // Passwords from 6 to 20 characters inclusive are accepted. A 5-character password is
            // rejected here, while one of 6 or 20 characters goes on to the server.
            if (NewPassword.Length < 6 || NewPassword.Length > 20)
            {
                NotifyInfo("密码长度为6-20位");
                return;
            }
            var res = await UserService.ServiceInstance.BindUserInfo(NewMobile, NewPassword, ValidateCode);
            // Success is detected only by the server text containing "成功". On success, the locally
            // stored mobile is updated and the form is reset. A null or other text leaves the form
            // open for another try.
            if (!string.IsNullOrEmpty(res) && res.Contains("成功"))
            {
                var user = await AppDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
                if (user != null)
                {
                    // The mobile is stored encrypted with EncryptionType.User. ActivateHomeView
                    // uses the same type when it decrypts the token and key of this row.
                    user.UserMobile = QuaroDor.Common.EncryptString(EncryptionType.User, NewMobile, false);
                    await AppDBContext.Instance.UpdateEntity(user);
                }
                CancelBindMobile();
            }
            // This runs on both outcomes. It shows the server text when there is any, and
            // otherwise a fixed failure message.
            NotifyInfo(string.IsNullOrEmpty(res) ? "绑定手机号失败" : res);
        }
        /// <summary>
        /// 取消绑定手机号
        /// </summary>
        public void CancelBindMobile()
        {
            // Resets the bind form and its countdown and stops the countdown timer.
            // KeepTimeOpacity is not touched here, and OkToPay sets it to 1 before it shows the
            // prompt again.
            IsShowBindMobilePrompt = false;
            NewMobile = string.Empty;
            NewPassword = string.Empty;
            ValidateCode = string.Empty;
            CountDownText = "获取验证码";
            countDownSeconds = 59;
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
        }
        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <returns></returns>
        public async Task GetValidCode()
        {
            // KeepTimeOpacity doubles as the countdown lock: it is 0.5 while counting and 1 when
            // idle. Its field starts at 0, so sending is blocked until OkToPay sets it to 1 as it
            // opens the bind prompt.
            if (KeepTimeOpacity != 1) return;
            if (!CommonHelper.ValidateMobilePhone(NewMobile))
            {
                NotifyInfo("请输入正确的手机号");
                return;
            }
            await LoadingOperate(true, "发送中...");
            // The service returns a pair, and only its second item, the message text, is used.
            // That text is both shown to the user and tested for success.
            var info = await UserService.ServiceInstance.SendValidateCode(NewMobile, 4);
            await LoadingOperate(false, "");
            NotifyInfo(info.Item2);
            if (info.Item2.Contains("成功"))
            {
                // Dimming to 0.5 is what makes later calls return at the guard above until the
                // countdown ends.
                KeepTimeOpacity = 0.5;
                // The countdown starts from countDownSeconds, which is 59, so the first text
                // shown is "59s".
                CountDownText = $"{countDownSeconds}s";
                // Only one timer is created. Each callback lowers the count by one, so the text
                // goes 59s, 58s and on down. On the callback that finds the count at 1, the text,
                // the opacity and the count go back to idle values and the timer is dropped.
                if (timer == null)
                {
                    timer = CommonHelper.CreateTimeKeeping(() =>
                    {
                        // With 1 or less left, the countdown ends instead of showing 0s. The reset
                        // to 59 gets the next send ready to start again from 59s.
                        if (countDownSeconds <= 1)
                        {
                            KeepTimeOpacity = 1;
                            CountDownText = "获取验证码";
                            countDownSeconds = 59;
                            timer?.Stop();
                            timer = null;
                            return;
                        }
                        // A prefix decrement, so the value shown is the one after lowering. For
                        // example, a count of 59 shows "58s" on the first callback.
                        CountDownText = $"{--countDownSeconds}s";
                    });
                }
            }
        }
        /// <summary>
        /// 手机号输入变化
        /// </summary>
        /// <param name="e"></param>
        public void PhoneChanged(TextChangedEventArgs e)
        {
            // Only a SCTextBox source is handled. A null event or another control leaves
            // IsCanSendCode unchanged.
            if (e?.Source is SCTextBox txt)
            {
                // The send button is enabled once 11 or more characters are typed. The full format
                // check still runs in GetValidCode.
                IsCanSendCode = txt.Text.Length >= 11;
            }
        }
        #endregion

        #region 支付相关处理操作
        //处理支付二维码界面
        /// <summary>
        /// 取消支付
        /// </summary>
        /// <returns></returns>
        public async Task CancelPay()
        {
            // Polling is stopped first so the timer cannot fire again while the order is being
            // checked. Both the cancel button and a successful poll end up here. In either case,
            // PaymentedHandle checks the order once more, and then the QR view and the pay prompt
            // are cleared.
            PayInfoTimer(true);
            await LoadingDataOperateInfo(PaymentedHandle(orderId), "处理中...", true);
            IsShowPayment = false;
            CancelToPay();
        }
        //处理课程支付提示界面
        /// <summary>
        /// 确认支付付款
        /// </summary>
        /// <returns></returns>
        public async Task OkToPay()
        {
            // Paying requires a bound mobile. With one, the order is created and then polling
            // starts, so the timer checks the new orderId. Without one, the pay prompt is closed
            // and the bind prompt opens with its countdown reset and sending enabled.
            if (await UserService.ServiceInstance.IsBindUserMobile())
            {
                await PayOperate(payMethod, PayInfo);
                PayInfoTimer(false);
            }
            else
            {
                CancelToPay();
                CountDownText = "获取验证码";
                KeepTimeOpacity = 1;
                IsShowBindMobilePrompt = true;
            }
        }
        /// <summary>
        /// 取消支付
        /// </summary>
        public void CancelToPay()
        {
            // Clearing PayInfo makes later PayMethodOperate calls return at once until a new
            // prompt message sets it again. The method goes back to "ali" so that the next prompt
            // starts from the default.
            PayInfo = null;
            IsShowVIPPayPrompt = IsShowCoursePayPrompt = false;
            IsDefaultPayMethod = true;
            payMethod = "ali";
        }
        /// <summary>
        /// 选择支付方式
        /// </summary>
        /// <param name="method">支付方式名称 ali-支付宝  weixin-微信  solnoro-可可豆支付</param>
        public void SelectedPayMethod(string method)
        {
            // The chosen method is kept for OkToPay, and the prices are redone at once so the
            // prompt shows beans or money to match.
            payMethod = method;
            PayMethodOperate(payMethod, PayInfo);
        }
        /// <summary>
        /// 选择支付类型【如果数量不为1或无，则默认的方法选择类型】
        /// </summary>
        public void SelectedTypeInfo()
        {
            PayMethodOperate(payMethod, PayInfo);
        }
        /// <summary>
        /// VIP取消支付
        /// </summary>
        /// <returns></returns>
        public void CancelVIP() => IsShowVIPPrompt = false;
        /// <summary>
        /// 打开VIP支付
        /// </summary>
        /// <returns></returns>
        public async Task OpenVIP()
        {
            // Closes the VIP teaser and opens the VIP pay prompt before the tiers load. PayInfo
            // here is the one set by the VIPPrompt message, and LoadVIPPayConditionList fills it
            // in.
            CancelVIP();
            IsShowVIPPayPrompt = true;
            await LoadVIPPayConditionList();
            // The first tier is priced at once, as the PayPrompt case prices its default.
            if (PayInfo?.PriceList?.Count > 0)
            {
                // Selecting tier 0 and pricing with the current payMethod, which is "ali" unless
                // the user changed it, fills the price, privilege and validity texts before the
                // user picks anything.
                PayInfo.SelectedTypeIndex = 0;
                SelectedTypeInfo();
            }
        }

        #endregion

        #region 设置处理方法
        /// <summary>
        /// 确认设置
        /// </summary>
        /// <returns></returns>
        public async Task OkSetting()
        {
            //如果缓存目录变更，则重建
            if (AppConfigDataInfo.DownloadDirectory != CacheContentPath)
            {
                //1、关闭播放器
                CloseAudioView();
                // The mask stays up while folders move. The whole block runs only when the edited
                // path differs from the stored one, so an unchanged path just closes the panel.
                await LoadingOperate(true, "文件移动...");
                //2、缓存目录下的文件直接移动
                var dirs = Directory.GetDirectories(AppConfigDataInfo.DownloadDirectory)?.Where(p => p.Contains("Audio") || p.Contains("Video"));
                // Only subfolders whose full path text contains "Audio" or "Video" are moved,
                // using a case-sensitive match on the whole path string. Other subfolders and
                // loose files stay in the old directory.
                foreach (var item in dirs)
                {
                    // Each moved folder keeps its name under the new root. For example, old\Audio
                    // becomes new\Audio, which is created if absent.
                    string path = Path.Combine(CacheContentPath, Path.GetFileName(item));
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    var files = Directory.GetFiles(item);
                    foreach (var file in files)
                    {
                        // Only the top-level files of each folder are moved. The non-recursive
                        // Directory.Delete that follows needs the folder to be empty by then.
                        File.Move(file, Path.Combine(path, Path.GetFileName(file)));
                    }
                    Directory.Delete(item);
                }
                //3、更新
                var config = await AppDBContext.Instance.GetEntityByWhere<AppConfigTable>(p => p.UserId == AppConfigDataInfo.UserId);
                // The new path is saved to AppConfigDataInfo and to the database only when a
                // config row exists for this user. Otherwise CloseSetting puts CacheContentPath
                // back to the old directory.
                if (config != null)
                {
                    AppConfigDataInfo.DownloadDirectory = config.FileSavePath = CacheContentPath;
                    await AppDBContext.Instance.UpdateEntity(config);
                }
                //4、关闭
                await LoadingOperate(false, "");
                NotifyInfo("设置完成");
            }
            // This runs whether or not anything moved. It hides the mask and resets the edit box
            // to the stored directory.
            CloseSetting();
        }
        /// <summary>
        /// 修改自动登录
        /// </summary>
        /// <returns></returns>
        public async Task AutoLoginModify()
        {
            // Flips the stored auto-login flag and updates the label to match. When no config row
            // exists for the user, nothing changes.
            var config = await AppDBContext.Instance.GetEntityByWhere<AppConfigTable>(p => p.UserId == AppConfigDataInfo.UserId);
            if (config != null)
            {
                config.IsAutoLogin = !config.IsAutoLogin;
                await AppDBContext.Instance.UpdateEntity(config);
                AutoLoginContent = config.IsAutoLogin ? "已开启" : "已关闭";
            }
        }
        /// <summary>
        /// 清理缓存
        /// </summary>
        /// <returns></returns>
        public async Task ClearCache()
        {
            await LoadingOperate(true, "清理中...");
            try
            {
                // A folder that is absent is skipped. Because both deletes share one try, a failure
                // on Temp (e.g. a locked file) also skips ImageCache, and "清理失败" is shown.
                var tempDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
                if (Directory.Exists(tempDirectory))
                    Directory.Delete(tempDirectory, true);
                var imageDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ImageCache");
                if (Directory.Exists(imageDirectory))
                    Directory.Delete(imageDirectory, true);
                NotifyInfo("清理完成");
            }
            catch (Exception) { NotifyInfo("清理失败"); }
            await LoadingOperate(false, "");
        }
        /// <summary>
        /// 目录选择
        /// </summary>
        public void SelectedDownloadDir()
        {
            // The using block disposes of the dialog. The dialog opens at the current cache path
            // so the user starts from it.
            using (var fbd = new FolderBrowserDialog()
            {
                Description = "选择文件夹",
                RootFolder = Environment.SpecialFolder.MyComputer,
                SelectedPath = CacheContentPath
            })
            {
                // A cancelled dialog leaves CacheContentPath as it was. The change only takes
                // effect when OkSetting is called.
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The user id is appended so each account gets its own folder under the chosen
                    // location, e.g. D:\Cache plus user 123 gives D:\Cache\123. A chosen folder
                    // already named after the user (such as the preselected one) is kept as it is.
                    var userFolder = AppConfigDataInfo.UserId.ToString();
                    CacheContentPath = Path.GetFileName(fbd.SelectedPath) == userFolder ? fbd.SelectedPath : Path.Combine(fbd.SelectedPath, userFolder);
                }
            }
        }
        /// <summary>
        /// 关闭设置
        /// </summary>
        public void CloseSetting()
        {
            // Discards any unsaved path edit by reloading the stored directory, so the next
            // opening shows the saved value.
            IsShowSettingMask = false;
            CacheContentPath = AppConfigDataInfo.DownloadDirectory;
        }
        /// <summary>
        /// 窗口设置
        /// </summary>
        public void WindowSetting()
        {
            // Only shows the settings mask. The cache path shown comes from CacheContentPath,
            // which ActivateHomeView and CloseSetting keep in step with the stored directory.
            IsShowSettingMask = true;
        }
        #endregion

        #region 窗口相关操作
        /// <summary>
        /// 最小化
        /// </summary>
        public void WindowMinimum()
        {
            // Minimizing uses the real WindowState. Maximizing does not, and is handled by
            // WindowMaximum below.
            CurrentWindow.WindowState = System.Windows.WindowState.Minimized;
        }
        /// <summary>
        /// 最大化
        /// </summary>
        public void WindowMaximum()
        {
            //非最大化  0  最大化
            if (IsMaximum)
            {
                // Maximizing is done by hand rather than with WindowState.Maximized. Restoring
                // sets a fixed 920×680 size, a margin of 10 and the position saved on the last
                // maximize. For example, a window maximized from (100, 50) returns to (100, 50).
                IsMaximum = false;
                WindowMargin = "10";
                CurrentWindow.Width = 920;
                CurrentWindow.Height = 680;
                CurrentWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                CurrentWindow.Left = winPoint.X;
                CurrentWindow.Top = winPoint.Y;
            }
            else
            {
                IsMaximum = true;
                WindowMargin = "0";
                // SystemParameters.WorkArea is the screen area without the taskbar, so the window
                // fills it from (0, 0). The position is saved before Left and Top are moved.
                var info = SystemParameters.WorkArea;
                CurrentWindow.Width = info.Width;
                CurrentWindow.Height = info.Height;
                winPoint = new Point(CurrentWindow.Left, CurrentWindow.Top);
                CurrentWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                CurrentWindow.Left = 0;
                CurrentWindow.Top = 0;
            }
            // Only user toggles update winState. Code-driven toggles, from ScreenState or
            // ViewBack, leave the user's choice intact.
            if (!isAutoState)
            {
                //非最大化  0  最大化
                winState = IsMaximum ? System.Windows.WindowState.Maximized : System.Windows.WindowState.Normal;
            }
            // The flag is cleared on every call, so each code-driven toggle must set it again just
            // before calling.
            isAutoState = false;
        }
        /// <summary>
        /// 关闭应用
        /// </summary>
        public void CloseApp()
        {
            // The shared database connection is closed and disposed before the WPF application
            // shuts down.
            SQLiteConnectionWithLock connection = AppDBContext.Instance.DbContext.GetConnection();
            connection.Close();
            connection.Dispose();
            System.Windows.Application.Current.Shutdown();
        }
        /// <summary>
        /// 关闭应用提示
        /// </summary>
        public void CloseShow()
        {
            // Hides the quit prompt, which is the cancel answer. CloseApp is the confirm answer.
            IsShowClosePrompt = false;
        }
        /// <summary>
        /// 准备关闭应用
        /// </summary>
        public void WindowClose()
        {
            // Only shows the confirmation prompt. The app keeps running until CloseApp is called.
            IsShowClosePrompt = true;
        }
        /// <summary>
        /// 阻止路由穿透
        /// </summary>
        public void PreventRoute(MouseButtonEventArgs e)
        {
            // Marking the event handled stops the mouse event from bubbling up to handlers on
            // parent elements.
            e.Handled = true;
        }
        /// <summary>
        /// 窗口移动
        /// </summary>
        public void WindowDragOperate()
        {
            // WPF's DragMove needs the left mouse button to be down. The null check covers a view
            // model that has no window yet.
            CurrentWindow?.DragMove();
        }
        #endregion

        #region 下载监听回调操作
        /// <summary>
        /// Called by the download manager when a file finishes. FileId is read as the article id,
        /// and the article's stored status and its program's count are updated before the active
        /// page is told.
        /// </summary>
        async void ManagerDownloadCompleted(object sender, UpDownProgressEventArgs e)
        {
            if (sender is BackgroundFileItem item)
            {
                var articleId = Convert.ToInt32(item.FileId);
                UserAritcleTable article = await UserDBContext.Instance.GetEntityByWhere<UserAritcleTable>(p => p.ArticleId == articleId);
                if (article != null)
                {
                    //1、就更改状态(下载异常 网络差或其它)
                    if (e.ProgressPercentage == -1)
                    {
                        article.DownloadStatus = 4;
                        await UserDBContext.Instance.UpdateEntity(article);
                        (((ActiveItem as HomeViewModel)?.ActiveItem ?? ActiveItem) as ViewModelBase)?.DownloadCompleted(item, e);
                        return;
                    }
                    //2、更改状态
                    article.DownloadStatus = 5;
                    await UserDBContext.Instance.UpdateEntity(article);
                    //3、更改课程已下载数量
                    var program = await UserDBContext.Instance.GetEntityByWhere<UserProgramTable>(p => p.ProgramId == article.ProgramId);
                    if (program != null)
                    {
                        // Adds one per finished article. For example, a program with ArticleNum 2
                        // becomes 3.
                        program.ArticleNum += 1;
                        await UserDBContext.Instance.UpdateEntity(program);
                    }
                }
                // The page is told even when no article row is found. When the home view is
                // active, the event goes to its inner active page, and otherwise to the active
                // page itself.
                if (ActiveItem is HomeViewModel model)
                {
                    (model.ActiveItem as ViewModelBase)?.DownloadCompleted(item, e);
                }
                else
                {
                    (ActiveItem as ViewModelBase)?.DownloadCompleted(item, e);
                }
            }
        }
        /// <summary>
        /// Progress takes the same route as completion but writes nothing to the database.
        /// </summary>
        void DownloadProgressChanged(object sender, UpDownProgressEventArgs e)
        {
            if (sender is BackgroundFileItem item)
            {
                if (ActiveItem is HomeViewModel model)
                {
                    (model.ActiveItem as ViewModelBase)?.DownloadProgressed(item, e);
                }
                else
                {
                    (ActiveItem as ViewModelBase)?.DownloadProgressed(item, e);
                }
            }
        }
        #endregion

        #region 重写、消息监听
        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        protected override Task OnInitialize()
        {
            // Sets the margin of 10 that matches the restored window size, and selects the default
            // pay method.
            WindowMargin = "10";
            IsDefaultPayMethod = true;
            APPName = "可可学霸";
            QuitPromptText = "您确定退出可可学霸吗?";
            var info = Process.GetCurrentProcess().MainModule.FileVersionInfo;
            VersionNo = $"V{info.FileMajorPart}.{info.FileMinorPart}.{info.FileBuildPart}";
            // From here on, download progress and completion reach this view model, which passes
            // them on to the active page.
            DownloadFileManager.Manager.DownloadProgressChanged += DownloadProgressChanged;
            DownloadFileManager.Manager.DownloadCompleted += ManagerDownloadCompleted;
            // Initialization completes only after the user database is set up and the first view
            // is navigated to.
            return ActivateHomeView();
        }
        /// <summary>
        /// 消息监听
        /// </summary>
        /// <param name="message"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task HandleAsync(MainMessageTran message, CancellationToken cancellationToken)
        {
            await Task.Delay(1);
            //设置界面不显示时处理
            if (!new MainMessageType[] { MainMessageType.Loading, MainMessageType.TextPrompt }.Contains(message.MessageType))
            {
                // Any message other than Loading or TextPrompt hides the settings button. The
                // HomeView case and ViewBack turn it back on when the home view is shown.
                IsShowSetting = false;
            }
            switch (message.MessageType)
            {
                case MainMessageType.Back://返回
                    await ViewBack(message.IsBackgroundPlayAudio);
                    break;
                case MainMessageType.Loading://遮罩
                    // The mask's visibility, text and brush all come from the message, so hiding
                    // it also sets its text to whatever the message carries.
                    IsShowLoadingMask = message.IsLoading;
                    LoadingText = message.LoadingText;
                    LoadingIsShowPrimaryBrush = message.IsPrimaryBrush;
                    break;
                case MainMessageType.TextPrompt://文本提示
                    // Setting it to false first means that a second prompt arriving while one is
                    // showing is a change of value. The new prompt is therefore shown again
                    // instead of the value simply staying true.
                    if (IsNotifyPrompt)
                    {
                        IsNotifyPrompt = false;
                    }
                    IsNotifyPrompt = message.IsShowTextPrompt;
                    PromptText = message.PromptText;
                    break;
                case MainMessageType.PayPrompt://课程支付提示
                    // The course prompt opens with "ali" priced at once. SelectedPayMethod also
                    // resets payMethod, so a choice left from an earlier prompt is dropped.
                    IsShowCoursePayPrompt = true;
                    PayInfo = message.PayInfo;
                    SelectedPayMethod("ali");
                    break;
                case MainMessageType.VIPPrompt://VIP支付提示
                    // Only the VIP teaser is shown here. Its tiers are loaded later by OpenVIP,
                    // into this same PayInfo.
                    IsShowVIPPrompt = true;
                    PayInfo = message.PayInfo;
                    break;
                case MainMessageType.HomeView://主界面
                    // Re-running ActivateHomeView opens the user database again, reloads the user
                    // and navigates to a new HomeViewModel.
                    IsShowSetting = true;
                    await NavigationToView(null);
                    await ActivateHomeView();
                    break;
                case MainMessageType.LoginView://登录界面
                    // This instance unsubscribes before leaving, so it gets no more messages. A
                    // new PrepareViewModel window opens only if no PrepareView is already open,
                    // and then this window closes. With no window, nothing happens.
                    if (CurrentWindow != null)
                    {
                        this.EventAggregator.Unsubscribe(this);
                        if (!System.Windows.Application.Current.Windows.OfType<Views.PrepareView>().Any())
                            await WindowManager.ShowWindowAsync(new PrepareViewModel());
                        CurrentWindow?.Close();
                    }
                    break;
                case MainMessageType.Comment://评论界面
                    await NavigationToView(new CommentViewModel()
                    {
                        CommentId = message.Id,
                        CommentTitle = message.Title,
                        CommentType = message.Type,
                        WatermarkText = message.CommentDefaultText,
                        ShowScore = message.CommnetIsShowScore,
                        ShowUploadImage = message.CommentIsShowUpImage
                    });
                    break;
                case MainMessageType.MediaDetailPlay://媒体课程详情播放
                    // The media page is kept when the message is for the one already open. For
                    // example, with id 7 playing, a message for 7 returns to that page as it is,
                    // while one for 8 closes it and creates a new page.
                    var cPage = Items.SingleOrDefault(p => p is CourseMediaViewModel) as CourseMediaViewModel;
                    if (message.Id != cPage?.MediaId)
                    {
                        CloseAudioView();
                        cPage = new CourseMediaViewModel()
                        {
                            MediaId = message.Id,
                            MediaName = message.Title,
                            PageMediaType = message.ResourceType,
                            PlayList = message.PlayList?.ToBindableCollection(),
                            ProgramId = message.SubId,
                            ProgramName = message.ProgramName,
                            ProgramPrice = message.ProgramScore,
                        };
                    }
                    await NavigationToView(cPage);
                    break;
                case MainMessageType.CloseAudio://关闭音频
                    CloseAudioView();
                    break;
                case MainMessageType.ScreenState://全屏或取消
                    // Full screen hides the window buttons. With isAutoState set, the toggle
                    // leaves winState unchanged. WindowMaximum toggles, so each ScreenState
                    // message flips between the two sizes.
                    IsShowWindowOperate = !message.IsFullScreen;
                    isAutoState = true;
                    WindowMaximum();
                    break;
                case MainMessageType.CursorHide://鼠标隐藏和还原
                    // Showing the cursor again only clears a cursor that was hidden here, so any
                    // other custom cursor is left alone.
                    if (message.IsHideCursor)
                    {
                        CurrentWindow.Cursor = System.Windows.Input.Cursors.None;
                    }
                    else if (CurrentWindow.Cursor == System.Windows.Input.Cursors.None)
                        CurrentWindow.Cursor = null;
                    break;
                case MainMessageType.DynamicPlace://动态广场
                    await NavigationToView(new DynamicPlaceViewModel());
                    break;
                case MainMessageType.MyWorks://我的作品
                    await NavigationToView(new SpeakingMyWorksViewModel());
                    break;
                case MainMessageType.SpeakingPrepare://口语对话准备
                    // These pages close any open media page first, which ends playback before the
                    // new page opens.
                    CloseAudioView();
                    await NavigationToView(new SpeakingTestListenPrepareViewModel() { ChapterId = message.Id, UnitId = message.UnitId, BookId = message.BookId });
                    break;
                case MainMessageType.SpeakingRank://口语排行
                    await NavigationToView(new SpeakingTestRankViewModel() { ChapterId = message.Id });
                    break;
                case MainMessageType.SpeakingTestDetail://口语测评详情
                    await NavigationToView(new SpeakingTestDetailViewModel()
                    {
                        ChapterId = message.Id,
                        UnitId = message.UnitId,
                        BookId = message.BookId,
                        TestSentenceList = message.SentenceList
                    });
                    break;
                case MainMessageType.WorkDetail://作品详情
                    CloseAudioView();
                    await NavigationToView(new SpeakWorkResultViewModel() { IsWordResult = message.IsFinished, ScorePercent = message.WorkPercent, NickName = message.Title, RecordId = message.Id });
                    break;
                case MainMessageType.ReciteSentenceDetail://背诵课测评句子详情
                    CloseAudioView();
                    await NavigationToView(new ReciteSentenceTestDetailViewModel()
                    {
                        ChapterId = message.Id,
                        UnitId = message.UnitId,
                        ChapterName = message.Title
                    });
                    break;
                case MainMessageType.ReciteLessonDetail://背诵课测评课程详情
                    CloseAudioView();
                    await NavigationToView(new ReciteLessonTestDetailViewModel()
                    {
                        ChapterId = message.Id,
                        UnitId = message.UnitId,
                        ChapterName = message.Title
                    });
                    break;

            }
        }
        #endregion

        //支付成功判读
        /// <summary>
        /// 支付成功处理操作
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public async Task PaymentedHandle(string orderId)
        {
            // On success, the active page gets PaySuccessOperate, except when the home view is
            // active. On failure, the user is told to contact support if money was taken.
            if (await CheckPayIsSuccess(orderId))
            {
                NotifyInfo("支付成功");
                if (!(ActiveItem is HomeViewModel))
                {
                    (ActiveItem as ViewModelBase).PaySuccessOperate();
                }
            }
            else
            {
                NotifyInfo("支付失败!如已扣款,请联系客服。");
            }
        }
        /// <summary>
        /// 检查支付是否成功
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public async Task<bool> CheckPayIsSuccess(string orderId)
        {
            // Returns exactly the service's answer for the order id. An empty orderId is passed
            // through as it is.
            if (await UserService.ServiceInstance.GetOrderPayIsSuccess(orderId))
            {
                return true;
            }
            return false;
        }
        #region 内部方法定义
        /// <summary>
        /// 支付的定时检查
        /// </summary>
        /// <param name="isClose"></param>
        private void PayInfoTimer(bool isClose)
        {
            // With isClose, the timer stops and the field is cleared, so a later start creates a
            // new one. Otherwise a 3-second timer is created only if none is running.
            if (isClose)
            {
                payTimer?.Stop();
                payTimer = null;
                return;
            }
            if (payTimer == null)
            {
                payTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(3)
                };
                // Each tick asks the server about the current orderId. On success, a PayType of 4
                // marks the user as VIP, and CancelPay then stops this timer and closes the pay
                // view.
                payTimer.Tick += async (s, e) =>
                {
                    if (await CheckPayIsSuccess(orderId))
                    {
                        if (PayInfo?.PayType == 4)
                        {
                            AppConfigDataInfo.UserIsVIP = true;
                        }
                        await CancelPay();
                    }
                };
                payTimer.Start();
            }
        }
        /// <summary>
        /// 设置付款界面信息
        /// </summary>
        /// <param name="priceText">总价</param>
        /// <param name="paySource">来源 1-支付宝 2-微信</param>
        /// <param name="payUrl">链接或二维码图片</param>
        void SetPayShowInfo(string priceText, int paySource, string payUrl)
        {
            // Source 1 turns the returned URL into a 300×300 QR bitmap. Source 2 binds the
            // returned URL as an image link. IsQrCodeImageUrl tells the view which of the two to
            // show, and any other source only sets the price and visibility.
            IsShowPayment = true;
            PayPrice = priceText;
            switch (paySource)
            {
                case 1:
                    PayTitle = "支付宝";
                    //转成二维码图片
                    PayQrCodeImage = QrOrBarcodeHelper.GenerateQrCode(payUrl, 300, 300);
                    IsQrCodeImageUrl = false;
                    break;
                case 2:
                    PayTitle = "微信";
                    PayQrCodeUrl = payUrl;
                    IsQrCodeImageUrl = true;
                    break;
            }
        }
        /// <summary>
        /// 微信支付业务
        /// </summary>
        /// <param name="pId"></param>
        /// <param name="price"></param>
        /// <param name="type"></param>
        /// <param name="isVipPage"></param>
        /// <returns></returns>
        public async Task<string> WeixinPayOp(int pId, double price, int type, bool isVipPage = false)
        {
            // The QR view is shown only when the reply passes CheckIsHandleData and carries data.
            // Otherwise no payment view appears.
            var mDataInfo = await UserService.ServiceInstance.GetUserWeixinPayQrCode(type, pId, AppConfigDataInfo.UserId, true);
            if (CheckIsHandleData(mDataInfo) && mDataInfo.Data != null)
            {
                // The price is formatted with {price:C}, so the currency symbol and decimals
                // follow the current culture.
                SetPayShowInfo($"{price:C}", 2, mDataInfo.Data.PayQrCodeUrl);
                // An empty string is returned when the reply fails CheckIsHandleData or brings no
                // data, which leaves orderId empty for polling.
                return mDataInfo?.Data.OrderId;
            }
            return "";
        }
        /// <summary>
        /// 支付宝支付业务
        /// </summary>
        /// <param name="pId"></param>
        /// <param name="price"></param>
        /// <param name="type"></param>
        /// <param name="isVipPage"></param>
        /// <returns></returns>
        public async Task<string> AlipayOp(int pId, double price, int type, bool isVipPage = false)
        {
            string orderId = "";
            // The request carries the price, type and product id. The QR view opens only when the
            // reply holds data.
            var mDataInfo = await DataHandle(async () => await UserService.ServiceInstance.GetUserAlipayInfo(new UserPayInfoPara() { OrderPrice = price, OrderType = type, ProductId = pId }));
            // An empty orderId is returned when the order brings no data.
            if (mDataInfo?.Data != null)
            {
                orderId = mDataInfo.Data.OrderId;
                SetPayShowInfo($"{price:C}", 1, mDataInfo.Data.AliPayUrl);
            }
            return orderId;
        }
        /// <summary>
        /// 处理付款操作
        /// </summary>
        /// <param name="method"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task PayOperate(string method, PayContentInfo info)
        {
            // The info argument must not be null, because its fields are read for both methods. A
            // PayType of 4 is passed on as the VIP-page flag.
            await LoadingOperate(true, "");
            switch (method)
            {
                // Methods other than "ali" and "weixin", such as "solnoro", create no order here,
                // and orderId keeps its previous value.
                case "ali":
                    orderId = await AlipayOp(info.PayId, info.TotalPrice, info.PayType, info.PayType == 4);
                    break;
                case "weixin":
                    orderId = await WeixinPayOp(info.PayId, info.TotalPrice, info.PayType, info.PayType == 4);
                    break;
            }
            await LoadingOperate(false, "");
        }
        /// <summary>
        /// 处理付款方式信息
        /// </summary>
        /// <param name="method"></param>
        /// <param name="info"></param>
        void PayMethodOperate(string method, PayContentInfo info)
        {
            // With a null PayInfo, for example after CancelToPay, nothing is priced. "solnoro"
            // prices in beans, and every other method string prices in money.
            if (info == null) return;
            switch (method)
            {
                case "solnoro"://keke支付
                    info.IsShowSolnoroBeans = true;
                    // Type 5 keeps its own totals and shows a per-unit price. All other types take
                    // their price from the selected tier in PriceList.
                    if (info.PayType == 5)//书籍
                    {
                        info.TotalPriceText = $"{info.TotalBeans}豆";
                        // A negative bean total counts as 0 in the per-unit price, while the total
                        // text still shows the raw value. The result is passed to ChinaRound with
                        // 0 digits.
                        info.UnitPriceText = $"{((info.TotalBeans < 0 ? 0 : info.TotalBeans) / info.Num).ChinaRound(0)}豆";
                    }
                    else
                    {
                        // SelectedTypeIndex must be a valid index into PriceList. The tier's Id
                        // replaces PayId and its SolnoroCurrency replaces TotalPrice, so the order
                        // is placed for the selected tier.
                        info.PayId = info.PriceList[info.SelectedTypeIndex].Id;
                        info.TotalPrice = info.PriceList[info.SelectedTypeIndex].SolnoroCurrency;
                        info.TotalPriceText = $"{info.TotalPrice}豆";
                        info.PrivilegeText = string.IsNullOrEmpty(info.PriceList[info.SelectedTypeIndex].Summary) ? "" : $"({info.PriceList[info.SelectedTypeIndex].Summary})";
                        // The validity date is EndTime, converted from Unix time, plus the tier's
                        // Months. For example, a 12-month tier shows the date 12 months after the
                        // converted EndTime, as yyyy-MM-dd.
                        info.ValidityTime = $"有效期至：{info.EndTime.UnixTimeToDataTime(false).AddMonths(info.PriceList[info.SelectedTypeIndex].Months):yyyy-MM-dd}";
                    }
                    break;

                default:
                    info.IsShowSolnoroBeans = false;
                    if (info.PayType == 5)//书籍
                    {
                        // Money totals use {:C}. The per-unit price is TotalPrice divided by Num,
                        // passed to ChinaRound with 2 digits and shown as N2 with "元".
                        info.TotalPriceText = $"{info.TotalPrice:C}";
                        info.UnitPriceText = $"{(info.TotalPrice / info.Num).ChinaRound(2):N2}元";
                    }
                    else
                    {
                        // This mirrors the bean branch but uses the tier's Money. Switching
                        // methods therefore replaces TotalPrice each time.
                        info.PayId = info.PriceList[info.SelectedTypeIndex].Id;
                        info.TotalPrice = info.PriceList[info.SelectedTypeIndex].Money;
                        info.TotalPriceText = $"{info.TotalPrice:C}";
                        info.PrivilegeText = string.IsNullOrEmpty(info.PriceList[info.SelectedTypeIndex].Summary) ? "" : $"({info.PriceList[info.SelectedTypeIndex].Summary})";
                        info.ValidityTime = $"有效期至：{info.EndTime.UnixTimeToDataTime(false).AddMonths(info.PriceList[info.SelectedTypeIndex].Months):yyyy-MM-dd}";
                    }
                    break;
            }
        }
        /// <summary>
        /// 加载VIP支付信息
        /// </summary>
        /// <returns></returns>
        public async Task LoadVIPPayConditionList()
        {
            // Does nothing unless both the reply data and PayInfo exist. An empty end time is
            // stored as 0, and any other value is parsed with DateTime.Parse under the current
            // culture.
            var dataInfo = await DataHandle(async () => await UserService.ServiceInstance.GetVIPPayConditionList());
            if (dataInfo?.Data != null && PayInfo != null)
            {
                PayInfo.EndTime = string.IsNullOrEmpty(dataInfo.Data.UserInfo?.EndTime)
                    ? 0
                    : CommonExtension.DateTimeToUnixTime(DateTime.Parse(dataInfo.Data.UserInfo.EndTime), false);
                // The tier list is replaced as a whole. A null list in the reply leaves PriceList
                // null, and OpenVIP then skips selecting a tier.
                PayInfo.PriceList = dataInfo.Data.PriceList?.ToBindableCollection();
            }
        }
        /// <summary>
        /// 删除指定界面对象
        /// </summary>
        /// <param name="vm"></param>
        private void DeleteView(IScreen vm)
        {
            // Only ViewModelBase screens are unsubscribed and removed. Other screens are left in
            // Items.
            if (vm is ViewModelBase)
            {
                this.EventAggregator.Unsubscribe(vm);
                Items.Remove(vm);
            }
        }
        /// <summary>
        /// 关闭音频视图
        /// </summary>
        private void CloseAudioView()
        {
            // At most one media page is expected in Items. It is marked closed, unsubscribed and
            // removed, and when none exists nothing happens.
            if (Items.SingleOrDefault(p => p is CourseMediaViewModel) is CourseMediaViewModel mediaView)
            {
                mediaView.IsClose = true;
                this.EventAggregator.Unsubscribe(mediaView);
                Items.Remove(mediaView);
            }
        }
        /// <summary>
        /// 返回
        /// </summary>
        /// <returns></returns>
        private async Task ViewBack(bool bgAudio)
        {
            // When bgAudio is true, the current page stays in Items, so its audio can go on, and
            // the view just moves to the last non-media page.
            IScreen pageView = null;
            if (!bgAudio)
            {
                //退出全屏时还原窗口
                if (!IsShowWindowOperate)
                {
                    // When going back out of full screen, the buttons come back. The window
                    // toggles back to normal only if the user had not chosen maximized, and
                    // isAutoState keeps winState unchanged.
                    IsShowWindowOperate = true;
                    //非最大化  0  最大化
                    if (winState != System.Windows.WindowState.Maximized)
                    {
                        isAutoState = true;
                        WindowMaximum();
                    }
                }
                this.EventAggregator.Unsubscribe(ActiveItem);
                Items.Remove(ActiveItem);
            }
            // Media pages are skipped when choosing where to go back to. For example, with Items
            // [Home, Media, Comment], going back from Comment removes it and lands on Home.
            pageView = Items.Where(p => !(p is CourseMediaViewModel))?.LastOrDefault();
            // The settings button shows only when the page returned to is the home view.
            IsShowSetting = pageView is HomeViewModel;
            await NavigationToView(pageView);
        }
        /// <summary>
        /// 激活主页视图
        /// </summary>
        private async Task ActivateHomeView()
        {
            //初始化用户文件夹，创建库
            string userDir = Path.Combine(AppConfigDataInfo.BaseDirectory, $"{AppConfigDataInfo.UserId}");
            // Each user gets a folder named after UserId under BaseDirectory. It holds the user
            // database and is the default cache folder.
            if (!Directory.Exists(userDir))
            {
                Directory.CreateDirectory(userDir);
            }
            // The database must be created and the tables mapped, from every registered
            // IUserTableMapping, before any UserDBContext query, including those in the download
            // handlers.
            UserDBContext.Instance.CreateDataBase(Path.Combine(userDir, "OverlordUserData"));
            await UserDBContext.Instance.InitTableMapping(IoC.GetAll<IUserTableMapping>());
            //激活
            var user = await AppDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
            if (user != null)
            {
                AppConfigDataInfo.UserName = user.UserName;
                AppConfigDataInfo.UserHeadImage = user.UserHeadImage;
                // The token and key are decrypted with the same User type used to store them. They
                // are then passed to the service layer together with the user id.
                AppConfigDataInfo.DataToken = QuaroDor.Common.DecryptString(EncryptionType.User, user.UserToken, false);
                AppConfigDataInfo.DataDecryptKey = QuaroDor.Common.DecryptString(EncryptionType.User, user.UserKey, false);
                //3、设置服务层请求参数
                UserService.ServiceInstance.SetRequestCorrelationParamter(AppConfigDataInfo.UserId, AppConfigDataInfo.DataDecryptKey, AppConfigDataInfo.DataToken);
                await Task.Delay(100);
                // A grade below 1 means none is stored yet. If the lookup returns no data, the
                // method returns with no view. A missing level becomes -1 and opens
                // GradeViewModel. Otherwise the grade is saved.
                if (user.UserGradeId < 1)
                {
                    await LoadingOperate(true);
                    //1、获取这一年级段对应的
                    int gradeVal = 4;
                    var resLevel = await DataHandle(() => UserService.ServiceInstance.GetLevelDataInfo(gradeVal, false));
                    await LoadingOperate(false);
                    if (resLevel?.Data == null)
                    {
                        return;
                    }
                    //2、可以获取到最高级段
                    user.UserGradeId = resLevel.Data.UserLevelInfo?.LevelId ?? -1;
                    if (user.UserGradeId < 0)
                    {
                        await NavigationToView(new GradeViewModel());
                        return;
                    }
                    //3、更新
                    await AppDBContext.Instance.UpdateEntity(user);
                }
                //1、等级
                AppConfigDataInfo.UserGradeId = user.UserGradeId;
                //2、就是书籍
                AppConfigDataInfo.CourseId = user.PracticeBookId;
                // The user's practice book id, name and image become the current course in
                // AppConfigDataInfo.
                AppConfigDataInfo.CourseName = user.PracticeBookName;
                AppConfigDataInfo.CourseImage = user.PracticeBookImage;
                //3、应用配置
                var info = await AppDBContext.Instance.GetEntityByWhere<AppConfigTable>(p => p.UserId == AppConfigDataInfo.UserId);
                if (info != null)
                {
                    //默认或rebuild的缓存路径
                    AppConfigDataInfo.DownloadDirectory = CacheContentPath = string.IsNullOrEmpty(info.FileSavePath) ? userDir : info.FileSavePath;
                    //初始化就显示设置
                    IsShowSetting = true;
                    AutoLoginContent = info.IsAutoLogin ? "已开启" : "已关闭";
                }
            }

            // This is reached when no user row is found, and after a normal restore. The early
            // returns in the grade step skip it.
            await NavigationToView(new HomeViewModel());
        }
        #endregion

    }
}
