/*
 * Resets a forgotten password with a phone number, an SMS code and a new password entered twice.
 * GetValidCode validates the number, shows a loading mask and requests a code. It reports an
 * unregistered number on the phone field and starts a countdown only when the reply reports
 * success. Each field's change handler clears its own error and recomputes FinishOpacity, which
 * SubmitInfo treats as its enable flag. SubmitInfo checks that both passwords match, sends the
 * reset and routes the reply by its text, going back to the previous page through the host
 * PrepareViewModel on success.
 */
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RaldaVel;
using RalletraControl.Common;
using RalletraControl.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading.Tasks;

namespace ValdaTor.ViewModels
{
    public class RetrievePasswordViewModel : ViewModelBase
    {
        /// <summary>
        /// Seconds left in the resend countdown, restored to 59 when the countdown ends.
        /// </summary>
        private int countDownSeconds = 59;
        /// <summary>
        /// Non-null only while a countdown runs; the last tick clears it.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// 宿主控制器
        /// </summary>
        public PrepareViewModel PrepVM { get; set; }

        /// <summary>
        /// Set only by SubmitInfo when the two passwords differ, and cleared whenever the
        /// confirmation field changes.
        /// </summary>
        private bool isShowVerifyPwdError;
        public bool IsShowVerifyPwdError
        {
            get { return isShowVerifyPwdError; }
            set { Set(ref isShowVerifyPwdError, value); }
        }

        private bool isShowPasswordError;
        /// <summary>
        /// 是否输入密码相关
        /// </summary>
        public bool IsShowPasswordError
        {
            get { return isShowPasswordError; }
            set { Set(ref isShowPasswordError, value); }
        }

        private bool isShowCodeError;
        /// <summary>
        /// 是否输入验证码错误
        /// </summary>
        public bool IsShowCodeError
        {
            get { return isShowCodeError; }
            set { Set(ref isShowCodeError, value); }
        }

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

        private string verifyPassword;
        /// <summary>
        /// 确认新密码
        /// </summary>
        public string VerifyPassword
        {
            get { return verifyPassword; }
            set { Set(ref verifyPassword, value); }
        }

        private string password;
        /// <summary>
        /// 新密码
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

        public async Task SubmitInfo()
        {
            // FinishOpacity is 1 only after the change handlers found the code, both passwords of
            // at least six characters and a phone of at least 11 characters, so this is the submit
            // gate.
            if (FinishOpacity == 1)
            {
                // The match is checked only here, on submit; a mismatch stops before any request
                // is sent.
                IsShowVerifyPwdError = Password != VerifyPassword;
                if (IsShowVerifyPwdError)
                    return;

                // The phone and code are sent as typed, without trimming.
                var result = await UserService.ServiceInstance.RetrievePasswordResetting(new RetrievePasswordPara
                {
                    Password = Password,
                    Mobile = Mobile,
                    MobileCode = ValidCode,
                    Flag = "2"
                });

                // The reply is sorted by its text: any mention of the code flags the code field,
                // a success reply returns to the last page, and any other reply is shown.
                if (result.Contains("验证码"))
                {
                    IsShowCodeError = true;
                }
                else if (result.Contains("成功"))
                {
                    NotifyInfo(result);
                    // One second passes after the notice before the host removes this page and
                    // shows the previous one.
                    await Task.Delay(1000);
                    await BackPrePage();
                }
                else
                {
                    // An empty reply falls back to a fixed failure message.
                    NotifyInfo(string.IsNullOrEmpty(result) ? "找回密码失败" : result);
                }
            }
        }

        public async Task GetValidCode()
        {
            // Requests are blocked while a countdown holds IsEnableMobile false.
            if (IsEnableMobile)
            {
                // A previous phone error is hidden before validating again.
                IsShowMobileError = false;
                if (!CommonHelper.ValidateMobilePhone(Mobile))
                {
                    MobileErrorText = "该手机号码不正确";
                    IsShowMobileError = true;
                    return;
                }

                await LoadingOperate(true, "发送中...", true);

                var info = await UserService.ServiceInstance.SendValidateCode(Mobile, 3);

                await LoadingOperate(false, "", true);

                if (info.Item1 == "50009")//用户不存在
                {
                    // In this case the reply is not shown as a notice and no countdown starts.
                    MobileErrorText = "该手机号码未注册";
                    IsShowMobileError = true;
                    return;
                }

                // Every other reply is shown as a notice, whether it reports success or not.
                NotifyInfo(info.Item2);

                if (info.Item2.Contains("成功"))
                {
                    IsEnableMobile = false;
                    KeepTimeOpacity = 0.5;
                    CountDownText = $"{countDownSeconds}s";

                    // Countdown trace: "59s" is shown first. Each tick decrements and then shows
                    // the value, 58s down to 1s. The tick after 1s re-enables the phone field,
                    // restores the label and opacity, resets the counter to 59, and stops and
                    // drops the timer.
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

        public void VerifyPasswordChanged()
        {
            IsShowVerifyPwdError = false;
            // The confirmation field only clears the mismatch error; whether the two passwords
            // match is checked on submit. Example: a code entered, both passwords of six or more
            // characters and IsCanSendCode true give 1; anything else gives 0.5.
            FinishOpacity = (string.IsNullOrEmpty(ValidCode) || string.IsNullOrEmpty(Password) || (Password.Length < 6) || string.IsNullOrEmpty(VerifyPassword) || (VerifyPassword.Length < 6) || !IsCanSendCode) ? 0.5 : 1;
        }

        public void PasswordChanged()
        {
            // The password error shows for any password under six characters, so "abc12" (five
            // characters) shows it and dims the button.
            IsShowPasswordError = Password.Length < 6;

            // The rule is the same as in VerifyPasswordChanged, so whichever field changes last
            // decides the opacity.
            FinishOpacity = (string.IsNullOrEmpty(Password) || (Password.Length < 6) || string.IsNullOrEmpty(ValidCode) || string.IsNullOrEmpty(VerifyPassword) || (VerifyPassword.Length < 6) || !IsCanSendCode) ? 0.5 : 1;
        }

        public void ValidCodeChanged(TextChangedEventArgs e)
        {
            // The code is taken from the event's box, not from ValidCode. Editing it clears the
            // code error that a reply mentioning the code raised.
            if (e?.Source is SCTextBox targetBox)
            {
                IsShowCodeError = false;
                FinishOpacity = (string.IsNullOrEmpty(targetBox.Text) || string.IsNullOrEmpty(Password) || (Password.Length < 6) || string.IsNullOrEmpty(VerifyPassword) || (VerifyPassword.Length < 6) || !IsCanSendCode) ? 0.5 : 1;
            }
        }

        public void PhoneChanged(TextChangedEventArgs e)
        {
            if (e?.Source is SCTextBox targetBox)
            {
                IsShowMobileError = false;
                // Only the length is checked, so 11 characters give true; the full format check is
                // in GetValidCode, and IsCanSendCode only feeds the FinishOpacity rules.
                IsCanSendCode = targetBox.Text.Length >= 11;
            }
        }

        /// <summary>
        /// 返回上一页
        /// </summary>
        /// <returns></returns>
        public async Task BackPrePage()
        {
            // BackLastView unsubscribes and removes the host's active page and shows the one below
            // it.
            await PrepVM.BackLastView();
        }
        #endregion

        #region 其他方法
        protected override Task OnInitialize()
        {
            // Start state: the code button is labelled, the phone field is editable, the finish
            // button is dimmed and the countdown is at full opacity.
            CountDownText = "获取验证码";
            IsEnableMobile = true;
            FinishOpacity = 0.5;
            KeepTimeOpacity = 1;
            return base.OnInitialize();
        }

        #endregion
    }
}
