/*
 * Lets the user bind or change the account's mobile number using the new number, the account
 * password and an SMS code. GetValidCode asks UserService to send the code, then disables the send
 * button and starts a countdown driven by the DispatcherTimer in the timer field. Each tick counts
 * countDownSeconds down; at the end, the tick re-enables the button, resets the counter and drops
 * the timer. The change handlers set FinishOpacity to 1 only when the code, the password and a
 * number of at least 11 characters are present. SubmitInfo runs only at that value: it binds the
 * number, stores it encrypted in the local user row and publishes it to PersonalCenterViewModel.
 */
namespace ValdaTor.ViewModels
{
    using QuaroDor;
    using RenraVex;
    using RenraVex.Tables;
    using Caliburn.Micro;
    using RaldaVel;
    using RalletraControl;
    using RalletraControl.Common;
    using RalletraControl.Controls;
    using RalletraControl.DataBase;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public class ModifyPhoneViewModel : ViewModelBase
    {
        /// <summary>
        /// Exists only while a countdown runs; it is set to null at the end, so the next successful
        /// send creates a fresh one.
        /// </summary>
        private DispatcherTimer timer;

        #region attachPro

        /// <summary>
        /// Dims the send-code control to 0.5 during the countdown and restores it to 1 afterwards.
        /// </summary>
        private double keepTimeOpacity;

        public double KeepTimeOpacity
        {
            get { return keepTimeOpacity; }
            set
            {
                this.Set(ref keepTimeOpacity, value);
            }
        }

        private double finishOpacity;

        public double FinishOpacity
        {
            get { return finishOpacity; }
            set
            {
                this.Set(ref finishOpacity, value);
            }
        }

        /// <summary>
        /// Gates GetValidCode; it is false while a countdown runs, so no further code can be
        /// requested until the countdown ends.
        /// </summary>
        private bool isEnableMobile;

        public bool IsEnableMobile
        {
            get { return isEnableMobile; }
            set
            {
                this.Set(ref isEnableMobile, value);
            }
        }

        private string countDownText;

        public string CountDownText
        {
            get { return countDownText; }
            set
            {
                this.Set(ref countDownText, value);
            }
        }

        /// <summary>
        /// True once the number box holds at least 11 characters; it is part of the Finish rule,
        /// not a condition of GetValidCode.
        /// </summary>
        private bool isCanSendCode;

        public bool IsCanSendCode
        {
            get { return isCanSendCode; }
            set
            {
                this.Set(ref isCanSendCode, value);
            }
        }

        private string validCode;

        public string ValidCode
        {
            get { return validCode; }
            set
            {
                this.Set(ref validCode, value);
            }
        }

        private string password;

        public string Password
        {
            get { return password; }
            set
            {
                this.Set(ref password, value);
            }
        }

        private string newMobile;

        public string NewMobile
        {
            get { return newMobile; }
            set
            {
                this.Set(ref newMobile, value);
            }
        }

        private string mobile;

        public string Mobile
        {
            get { return mobile; }
            set
            {
                this.Set(ref mobile, value);
            }
        }

        #endregion attachPro

        /// <summary>
        /// 验证码倒计时秒数
        /// </summary>
        private int countDownSeconds = 59;

        /// <summary>
        /// 完成按钮事件
        /// </summary>
        /// <returns></returns>
        public async Task SubmitInfo()
        {
            if (this.FinishOpacity == 1)
            {
                // The last argument is false only when Mobile holds "未绑定", the text
                // PersonalCenterViewModel shows when no number is stored.
                string res = await UserService.ServiceInstance.BindUserInfo(this.NewMobile, this.Password, this.ValidCode, 2, this.Mobile != "未绑定");

                if (!string.IsNullOrEmpty(res) && res.Contains("成功"))
                {
                    var userInfo = await AppDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
                    if (userInfo != null)
                    {
                        // Encrypted with the same type and flag that
                        // PersonalCenterViewModel.LoadUserDetailInfo uses to decrypt it, while the
                        // published message carries the plain number.
                        userInfo.UserMobile = QuaroDor.Common.EncryptString(EncryptionType.User, this.NewMobile, false);
                        await AppDBContext.Instance.UpdateEntity(userInfo);
                        await this.EventAggregator.PublishOnUIThreadAsync(new ModifyUserInfoTran()
                        {
                            Mobile = this.NewMobile
                        });
                        await this.BackPage();
                    }
                }
                // Shown after every request, even after navigating back; an empty reply gives the
                // fallback text.
                this.NotifyInfo(string.IsNullOrEmpty(res) ? "绑定手机号失败" : res);
            }
        }

        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <returns></returns>
        public async Task GetValidCode()
        {
            if (this.IsEnableMobile)
            {
                // The format check happens only here, on send; the 11-character length rule in
                // PhoneChanged is separate.
                if (this.NewMobile.ValidateMobilePhone())
                {
                    await this.LoadingOperate(true, "发送中...");
                    var (Code, Message) = await UserService.ServiceInstance.SendValidateCode(this.NewMobile, 4);
                    await this.LoadingOperate(false, "");

                    this.NotifyInfo(Message);
                    // The countdown starts only when the reply text contains the success word; any
                    // other reply leaves the send control usable.
                    if (Message.Contains("成功"))
                    {
                        this.IsEnableMobile = false;
                        this.KeepTimeOpacity = 0.5;
                        // The first label shows the full count, 59s, before any tick.
                        this.CountDownText = $"{this.countDownSeconds}s";
                        if (this.timer == null)
                        {
                            this.timer = CommonHelper.CreateTimeKeeping(() =>
                            {
                                // Trace: ticks show 58s down to 1s. The tick that finds the count
                                // at 1 restores the control and label, resets the count to 59 and
                                // stops the timer, so the next send starts from 59 again.
                                if (this.countDownSeconds > 1)
                                {
                                    this.CountDownText = $"{--this.countDownSeconds}s";
                                }
                                else
                                {
                                    this.IsEnableMobile = true;
                                    this.KeepTimeOpacity = 1;
                                    this.CountDownText = "获取验证码";
                                    this.countDownSeconds = 59;
                                    this.timer?.Stop();
                                    this.timer = null;
                                }
                            }, 1, false);
                        }
                    }
                }
                else
                {
                    this.NotifyInfo("请输入正确的手机号");
                }
            }
        }

        /// <summary>
        /// 手机验证码改变
        /// </summary>
        /// <param name="e"></param>
        public void ValidCodeChanged(TextChangedEventArgs e)
        {
            if ((e?.Source is SCTextBox targetBox))
            {
                // Reads the code from the box's own text rather than ValidCode, and also needs
                // IsCanSendCode, so a short number keeps Finish disabled.
                this.FinishOpacity = (!string.IsNullOrEmpty(targetBox.Text)
                    && !string.IsNullOrEmpty(this.Password) && this.IsCanSendCode) ? 1 : 0.5;
            }
        }

        /// <summary>
        /// 手机号改变
        /// </summary>
        /// <param name="e"></param>
        public void PhoneChanged(TextChangedEventArgs e)
        {
            if ((e?.Source is SCTextBox targetBox))
            {
                // Only the length is checked here; for example, 10 characters leaves IsCanSendCode
                // false and Finish at 0.5.
                this.IsCanSendCode = targetBox.Text.Length >= 11;
                this.FinishOpacity = (!string.IsNullOrEmpty(this.ValidCode)
                    && !string.IsNullOrEmpty(this.Password) && this.IsCanSendCode) ? 1 : 0.5;
            }
        }

        /// <summary>
        /// 密码改变
        /// </summary>
        public void PasswordChanged()
        {
            // Also requires NewMobile to be non-empty, which the other two handlers do not check
            // directly.
            this.FinishOpacity = (!string.IsNullOrEmpty(this.Password)
                && !string.IsNullOrEmpty(this.ValidCode)
                && !string.IsNullOrEmpty(this.NewMobile) && this.IsCanSendCode) ? 1 : 0.5;
        }

        protected override Task OnInitialize()
        {
            // Initial state: the send control is active at full opacity, and Finish is disabled.
            this.CountDownText = "获取验证码";
            this.IsEnableMobile = true;
            this.FinishOpacity = 0.5;
            this.KeepTimeOpacity = 1;
            return base.OnInitialize();
        }
    }
}
