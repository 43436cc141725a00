/*
 * Login form view model hosted inside a PrepareViewModel, which supplies navigation to password
 * recovery and registration, the loading mask and prompt messages. Login checks that both fields
 * are filled, then calls the user service login on a worker thread with trimmed credentials and
 * the auto-login flag. On success it sets the current user id from the active config row, opens
 * the main window and closes the prepare window. On failure it shows the service message or a
 * default network hint. Leaving either text box clears that box's error flag and text.
 */
using RenraVex;
using RenraVex.Tables;
using static RaldaVel.UserService;
using System.Threading.Tasks;
using System.Windows.Input;
using DataBase = RalletraControl.DataBase;

namespace ValdaTor.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        #region 成员变量

   
        /// <summary>
        /// 密码错误原因
        /// </summary>
        private string passwordError;

        /// <summary>
        /// 存在密码错误
        /// </summary>
        private bool isPasswordError;

        /// <summary>
        /// 文本错误原因
        /// </summary>
        private string textError;

        /// <summary>
        /// 存在文本错误
        /// </summary>
        private bool isTextError;

        /// <summary>
        /// 是否自动登录
        /// </summary>
        private bool isAutoLogin;

        /// <summary>
        /// 登录密码
        /// </summary>
        private string loginPassword;

        /// <summary>
        /// 登录名称
        /// </summary>
        private string loginName;

   
        /// <summary>
        /// 登录标题
        /// </summary>
        private string loginTitle;
        #endregion

        #region 成员属性


        /// <summary>
        /// 前部分登录的ViewModel
        /// </summary>
        public PrepareViewModel PrepVM { get; set; }

        /// <summary>
        /// 密码错误原因
        /// </summary>
        public string PasswordError
        {
            get { return passwordError; }
            set
            {
                Set(ref passwordError, value);
            }
        }

        /// <summary>
        /// 存在密码错误
        /// </summary>
        public bool IsPasswordError
        {
            get { return isPasswordError; }
            set
            {
                Set(ref isPasswordError, value);

            }
        }

        /// <summary>
        /// 文本错误原因
        /// </summary>
        public string TextError
        {
            get { return textError; }
            set
            {
                Set(ref textError, value);
            }
        }

        /// <summary>
        /// 存在文本错误
        /// </summary>
        public bool IsTextError
        {
            get { return isTextError; }
            set
            {
                Set(ref isTextError, value);

            }
        }

        /// <summary>
        /// 是否自动登录
        /// </summary>
        public bool IsAutoLogin
        {
            get { return isAutoLogin; }
            set
            {
                Set(ref isAutoLogin, value);
            }
        }

        /// <summary>
        /// 登录密码
        /// </summary>
        public string LoginPassword
        {
            get { return loginPassword; }
            set
            {
                Set(ref loginPassword, value);
            }
        }

        /// <summary>
        /// 登录名称
        /// </summary>
        public string LoginName
        {
            get { return loginName; }
            set
            {
                Set(ref loginName, value);
            }
        }

     
        /// <summary>
        /// 登录标题
        /// </summary>
        public string LoginTitle
        {
            get { return loginTitle; }
            set
            {
                Set(ref loginTitle, value);

            }
        }
        #endregion

        #region 成员方法

        /// <summary>
        /// 找回密码点击
        /// </summary>
        public async Task RetrievePassword()
        {
            // PrepVM must be set before these navigation methods run; the new screen gets the same
            // PrepVM so it can navigate in turn.
            await PrepVM.NavigationToView(new RetrievePasswordViewModel { PrepVM = this.PrepVM });

        }

        /// <summary>
        /// 注册登录点击
        /// </summary>
        public async Task RegisterNewUser()
        {
            await PrepVM.NavigationToView(new RegisterLoginViewModel { PrepVM = this.PrepVM });
        }

        /// <summary>
        /// 直接输入登录
        /// </summary>
        /// <param name="e">回车Key</param>
        /// <returns></returns>
        public async Task EnterLogin(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Marks the Enter key as handled so it goes no further before the login starts.
                e.Handled = true;
                await Login();
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        public async Task Login()
        {
            // The mask is shown before validation and cleared at the end either way, so a failed
            // validation only shows it briefly.
            PrepVM.LoadingText = "登录中...";
            PrepVM.IsShowLoadingMask = true;
            if (CheckUserInfo())
            {
                bool IsSuccess = false;
                string Msg = "";
                // Task.Run moves the service call to a thread-pool thread; the tuple locals are
                // written there and read after the await. Trimming can still leave empty strings
                // for whitespace-only input, since validation only rejects null or empty text.
                await Task.Run(async () =>
                {
                    (IsSuccess, Msg) = await ServiceInstance.UserLogin(new UserLoginPara { UserName = LoginName.Trim(), Password = LoginPassword.Trim() }, IsAutoLogin);
                });

                // The user id comes from the config row marked active, falling back to 0 when no
                // such row exists.
                if (IsSuccess)
                {
                    //登录成功
                   AppConfigDataInfo.UserId = (await DataBase.DBExtension.GetEntityByWhere<AppConfigTable>(DataBase.AppDBContext.Instance,p=>p.IsActivate))?.UserId ?? 0;

                   // The main window is opened first, and the prepare window closes only after
                   // that.
                   await  WindowManager.ShowWindowAsync(new MainViewModel());
                    PrepVM.CurrentWindow.Close();
                }
                else
                {
                    // Resetting the flag to false before setting it true makes the property change
                    // again, so a repeated failure raises the prompt anew.
                    if (PrepVM.IsNotifyPrompt)
                    {
                        PrepVM.IsNotifyPrompt = false;
                    }
                    // An empty service message is replaced with a hint to check the network or
                    // proxy.
                    PrepVM.PromptText = string.IsNullOrEmpty(Msg) ? "请检查网络,或者是否使用代理" : Msg;
                    PrepVM.IsNotifyPrompt = true;
                }
            }

            PrepVM.IsShowLoadingMask = false;
            PrepVM.LoadingText = "";
        }

        /// <summary>
        /// 密码文本框失去鼠标焦点处理
        /// </summary>
        public void PasswordLeaveOperate()
        {
            IsPasswordError = false;
            PasswordError = "";
        }

        /// <summary>
        /// 账号文本框失去鼠标焦点处理
        /// </summary>
        public void TextLeaveOperate()
        {
            IsTextError = false;
            TextError = "";
        }
        protected override Task OnInitialize()
        {
            LoginTitle = "学霸";
            // Auto-login starts enabled, and its value is passed to the service at login.
            IsAutoLogin = true;
            return base.OnInitialize();
        }
        #endregion

        #region 验证操作
        /// <summary>
        /// 检查用户信息
        /// </summary>
        /// <returns></returns>
        bool CheckUserInfo()
        {
            // The name is checked first and validation stops at the first failure, so an empty
            // password is reported only once a name is present.
            if (string.IsNullOrEmpty(LoginName))
            {
                IsTextError = true;
                TextError = "请输入用户名";
                return false;
            }

            if (string.IsNullOrEmpty(LoginPassword))
            {
                IsPasswordError = true;
                PasswordError = "请输入密码";
                return false;
            }

            return true;
        }
        #endregion
    }
}
