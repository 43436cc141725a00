/*
 * Lets the user change their password through three fields: current, new and confirmation. Each
 * field's change handler recomputes FinishOpacity with the same rule. The rule needs a non-empty
 * current password, and a new password and confirmation of at least six characters each; the
 * button is then enabled (1), otherwise dimmed (0.5). SubmitInfo acts only when enabled and checks
 * that the new password and confirmation match. It then sends the change to UserService under a
 * loading indicator and reads the reply text to flag a wrong current password or to leave the
 * page.
 */
namespace ValdaTor.ViewModels
{
    using RenraVex;
    using RaldaVel;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using QuaroDor;
    using RalletraControl;
    using RalletraControl.Controls;

    /// <summary>
    /// 修改密码
    /// </summary>
    public class ModifyPasswordViewModel : ViewModelBase
    {
        #region attachPro

        /// <summary>
        /// 1 enables Finish and 0.5 dims it; SubmitInfo compares against 1, and only these two
        /// values are assigned here.
        /// </summary>
        private double finishOpacity;

        public double FinishOpacity
        {
            get { return finishOpacity; }
            set
            {
                this.Set(ref finishOpacity, value);
            }
        }

        private bool isShowVerifyPwdError;

        public bool IsShowVerifyPwdError
        {
            get { return isShowVerifyPwdError; }
            set
            {
                this.Set(ref isShowVerifyPwdError, value);
            }
        }

        private bool isShowNewPasswordError;

        public bool IsShowNewPasswordError
        {
            get { return isShowNewPasswordError; }
            set
            {
                this.Set(ref isShowNewPasswordError, value);
            }
        }

        private bool isShowPasswordError;

        public bool IsShowPasswordError
        {
            get { return isShowPasswordError; }
            set
            {
                this.Set(ref isShowPasswordError, value);
            }
        }

        private string verifyPassword;

        public string VerifyPassword
        {
            get { return verifyPassword; }
            set
            {
                this.Set(ref verifyPassword, value);
            }
        }

        private string newPassword;

        public string NewPassword
        {
            get { return newPassword; }
            set
            {
                this.Set(ref newPassword, value);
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

        #endregion attachPro

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <returns></returns>
        public async Task SubmitInfo()
        {
            if (this.FinishOpacity == 1)
            {
                // The match is checked only here, not in the change handlers. For example,
                // "abcdef" and "abcdeg" pass the length rule and enable Finish, but stop here with
                // the mismatch flag set.
                this.IsShowVerifyPwdError = this.NewPassword != this.VerifyPassword;
                if (!this.IsShowVerifyPwdError)
                {
                    // The indicator covers only the server call; it is hidden before the reply is
                    // inspected.
                    await this.LoadingOperate(true, "处理中...");
                    string res = await UserService.ServiceInstance.ModifyUserPassword(this.Password, this.NewPassword);
                    await this.LoadingOperate(false, "");

                    if (!string.IsNullOrEmpty(res))
                    {
                        // A wrong current password is recognised from the reply text and lights
                        // the current-password error, which PasswordChanged clears on the next
                        // edit.
                        if (res.Contains("密码错误"))
                        {
                            this.IsShowPasswordError = true;
                        }
                        else if (res.Contains("成功"))
                        {
                            await this.BackPage();
                        }
                    }
                    // Shown for every reply once a request was made, including success and the
                    // wrong-password case; an empty reply gives the fallback failure text.
                    this.NotifyInfo(string.IsNullOrEmpty(res) ? "修改密码失败" : res);
                }
            }
        }

        /// <summary>
        /// 确认密码改变
        /// </summary>
        public void VerifyPasswordChanged()
        {
            // Editing the confirmation clears the mismatch flag set by SubmitInfo.
            this.IsShowVerifyPwdError = false;
            this.FinishOpacity = (!string.IsNullOrEmpty(this.VerifyPassword)
                && this.VerifyPassword.Length >= 6
                && !string.IsNullOrEmpty(this.Password)
                && !string.IsNullOrEmpty(this.NewPassword) && this.NewPassword.Length >= 6) ? 1 : 0.5;
        }

        /// <summary>
        /// 新密码改变
        /// </summary>
        public void NewPasswordChanged()
        {
            // Unlike the other two handlers, which clear their flags, this one sets its error flag
            // live. Five characters shows the error, and six hides it.
            this.IsShowNewPasswordError = this.NewPassword.Length < 6;
            this.FinishOpacity = (!string.IsNullOrEmpty(this.NewPassword)
                && this.NewPassword.Length >= 6
                && !string.IsNullOrEmpty(this.Password)
                && !string.IsNullOrEmpty(this.VerifyPassword) && this.VerifyPassword.Length >= 6) ? 1 : 0.5;
        }

        /// <summary>
        /// 当前密码密码改变
        /// </summary>
        public void PasswordChanged()
        {
            this.IsShowPasswordError = false;
            // Example: current "abc", new "123456" and confirmation "12345" give 0.5, because the
            // confirmation is one character short.
            this.FinishOpacity = (!string.IsNullOrEmpty(this.Password)
                && !string.IsNullOrEmpty(this.NewPassword) && this.NewPassword.Length >= 6
                && !string.IsNullOrEmpty(this.VerifyPassword) && this.VerifyPassword.Length >= 6) ? 1 : 0.5;
        }

        protected override Task OnInitialize()
        {
            // Finish starts disabled.
            this.FinishOpacity = 0.5;
            return base.OnInitialize();
        }
    }
}
