/*
 * Signs a user in, or registers them, with a phone number, an SMS code and, for new users, a
 * password. GetValidCode checks the number, shows a loading mask, asks UserService for a code and
 * starts a countdown that locks the phone field until it ends; the reply also decides
 * IsNewCustomer. The text-change handlers recompute FinishOpacity, which doubles as the enable
 * flag that RegisterUser checks. RegisterOperate then either opens the main window and closes the
 * host window, or shows the failure on the host PrepareViewModel.
 */
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RalletraControl.Common;
using RalletraControl.Controls;
using RalletraControl.DataBase;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading.Tasks;

namespace ValdaTor.ViewModels
{
    public class RegisterLoginViewModel : ViewModelBase
    {
        /// <summary>
        /// Seconds left in the code countdown; it is put back to 59 when the countdown ends, so the
        /// next send starts from the same value.
        /// </summary>
        private int countDownSeconds = 59;
        /// <summary>
        /// Non-null only while a countdown runs; the final tick sets it back to null.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// 宿主控制器
        /// </summary>
        public PrepareViewModel PrepVM { get; set; }

        private string mobileErrorText;
        /// <summary>
        /// 提示文本
        /// </summary>
        public string MobileErrorText
        {
            get { return mobileErrorText; }
            set { Set(ref mobileErrorText, value); }
        }

        private bool isShowMobileError;
        /// <summary>
        /// 是否输入手机号码错误
        /// </summary>
        public bool IsShowMobileError
        {
            get { return isShowMobileError; }
            set { Set(ref isShowMobileError, value); }
        }

        private double keepTimeOpacity;
        /// <summary>
        /// 倒计时的透明度
        /// </summary>
        public double KeepTimeOpacity
        {
            get { return keepTimeOpacity; }
            set { Set(ref keepTimeOpacity, value); }
        }

        private double finishOpacity;
        /// <summary>
        /// 完成按钮的透明度
        /// </summary>
        public double FinishOpacity
        {
            get { return finishOpacity; }
            set { Set(ref finishOpacity, value); }
        }

        private bool isEnableMobile;
        /// <summary>
        /// 是否允许输入手机号码
        /// </summary>
        public bool IsEnableMobile
        {
            get { return isEnableMobile; }
            set { Set(ref isEnableMobile, value); }
        }

        private string countDownText;
        /// <summary>
        /// 倒计时文本
        /// </summary>
        public string CountDownText
        {
            get { return countDownText; }
            set { Set(ref countDownText, value); }
        }

        private bool isCanSendCode;
        /// <summary>
        /// 是否允许发送验证码
        /// </summary>
        public bool IsCanSendCode
        {
            get { return isCanSendCode; }
            set { Set(ref isCanSendCode, value); }
        }

        private bool isNewCustomer;
        /// <summary>
        /// 是否是新用户
        /// </summary>
        public bool IsNewCustomer
        {
            get { return isNewCustomer; }
            set { Set(ref isNewCustomer, value); }
        }

        private string password;
        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return password; }
            set { Set(ref password, value); }
        }

        private string validCode;
        /// <summary>
        /// 验证码
        /// </summary>
        public string ValidCode
        {
            get { return validCode; }
            set { Set(ref validCode, value); }
        }

        private string mobile;
        /// <summary>
        /// 手机号码
        /// </summary>
        public string Mobile
        {
            get { return mobile; }
            set { Set(ref mobile, value); }
        }

        #region 按钮方法

        public async Task RegisterUser()
        {
            // FinishOpacity is 1 only when the change handlers found every required field filled,
            // so this check is the gate for submitting.
            if (FinishOpacity == 1)
            {
                PrepVM.LoadingText = IsNewCustomer ? "注册中..." : "登录中...";
                PrepVM.IsShowLoadingMask = true;
                
                // New users register with the raw field values; existing users log in with the
                // phone and code trimmed and no password.
                var result = IsNewCustomer ? 
                    await UserService.ServiceInstance.UserRegister(Mobile, ValidCode, Password) : 
                    await UserService.ServiceInstance.UserLogin(new UserLoginPara { Mobile = Mobile.Trim(), LoginCode = ValidCode.Trim(), Type = 3 }, true);
                
                await RegisterOperate(result);

                // The mask is cleared after RegisterOperate finishes, including after a success
                // that has already opened the main window.
                PrepVM.IsShowLoadingMask = false;
                PrepVM.LoadingText = "";
            }
        }

        public async Task GetValidCode()
        {
            // IsEnableMobile is false during a countdown, so another code cannot be requested
            // until the countdown ends.
            if (IsEnableMobile)
            {
                if (!CommonHelper.ValidateMobilePhone(Mobile))
                {
                    MobileErrorText = "手机号码不正确";
                    IsShowMobileError = true;
                    return;
                }

                await LoadingOperate(true, "发送中...", true);

                var info = await UserService.ServiceInstance.SendValidateCode(Mobile, 2);

                await LoadingOperate(false, "", true);

                // A first item of "50009" marks the user as new, and in that case the countdown
                // starts even when the reply text does not contain the success text.
                IsNewCustomer = info.Item1 == "50009";

                if (IsNewCustomer || info.Item2.Contains("成功"))
                {
                    IsEnableMobile = false;
                    KeepTimeOpacity = 0.5;
                    CountDownText = $"{countDownSeconds}s";

                    // Countdown trace: the label starts at 59s. Each tick decrements first and
                    // then shows the new value, 58s down to 1s. The tick after 1s restores the
                    // button, resets the counter to 59, and stops and drops the timer, so 59 ticks
                    // pass in all.
                    if (timer == null)
                    {
                        timer = CommonHelper.CreateTimeKeeping(() =>
                        {
                            if (countDownSeconds <= 1)
                            {
                                IsEnableMobile = true;
                                KeepTimeOpacity = 1;
                                CountDownText = "获取验证码";

                                countDownSeconds = 59;
                                timer?.Stop();
                                timer = null;
                            }
                            else
                            {
                                CountDownText = $"{--countDownSeconds}s";
                            }

                        }, 1, false);
                    }
                }
            }
        }

        public void PasswordChanged()
        {
            // Example: a code entered, password "abc123" (six characters) and IsCanSendCode true
            // give 1, while a five-character password or a phone shorter than 11 characters gives
            // 0.5. This rule checks the password even for an existing user.
            FinishOpacity = (string.IsNullOrEmpty(ValidCode) || string.IsNullOrEmpty(Password) || (Password.Length < 6) || !IsCanSendCode) ? 0.5 : 1;
        }

        public void ValidCodeChanged(TextChangedEventArgs e)
        {
            if (e?.Source is SCTextBox targetBox)
            {
                // The code is read from the event's box rather than from ValidCode. Only a new
                // customer needs a password of at least six characters; an existing user needs
                // just the code and a phone of at least 11 characters.
                if(IsNewCustomer)
                {
                    FinishOpacity = (string.IsNullOrEmpty(targetBox.Text) || string.IsNullOrEmpty(Password) || (Password.Length < 6) || !IsCanSendCode) ? 0.5 : 1;
                }
                else
                {
                    FinishOpacity = (string.IsNullOrEmpty(targetBox.Text) || !IsCanSendCode) ? 0.5 : 1;
                }
            }
        }

        public void PhoneChanged(TextChangedEventArgs e)
        {
            // The phone error is hidden on every edit, even when the source is not an SCTextBox.
            IsShowMobileError = false;
            if (e?.Source is SCTextBox targetBox)
            {
                // Only the length is checked here, so 10 digits give false; the full number check
                // happens in GetValidCode. IsCanSendCode feeds the FinishOpacity rules, not
                // GetValidCode.
                IsCanSendCode = targetBox.Text.Length >= 11;
            }
        }

        /// <summary>
        /// 返回上一页
        /// </summary>
        /// <returns></returns>
        public async Task BackPrePage()
        {
            await PrepVM.BackLastView();
        }
        #endregion

        #region 其他方法
        protected override Task OnInitialize()
        {
            // Start state: the code button is labelled, the phone field is editable, the finish
            // button is dimmed and the countdown text is at full opacity.
            CountDownText = "获取验证码";
            IsEnableMobile = true;
            FinishOpacity = 0.5;
            KeepTimeOpacity = 1;
            return base.OnInitialize();
        }

        private async Task RegisterOperate((bool, string) result)
        {
            if (result.Item1)
            {
                // A true first item without the success text does nothing, and the page stays as
                // it is.
                if (result.Item2.Contains("成功"))
                {
                    // The signed-in user id comes from the first config row marked active, or is 0
                    // when there is none.
                    AppConfigDataInfo.UserId = (await AppDBContext.Instance.GetEntityByWhere<AppConfigTable>(p => p.IsActivate))?.UserId ?? 0;

                    // The main window is shown before the host window is closed.
                    await WindowManager.ShowWindowAsync(new MainViewModel());
                    PrepVM.CurrentWindow.Close();
                }
            }
            else
            {
                // A failure shows the service's text in the host prompt, falling back to a fixed
                // message through NotifyInfo when that text is empty.
                if (!string.IsNullOrEmpty(result.Item2))
                {
                    PrepVM.PromptText = result.Item2;
                    PrepVM.IsNotifyPrompt = true;
                }
                else
                {
                    NotifyInfo("注册失败");
                }
            }
        }

        #endregion
    }
}
