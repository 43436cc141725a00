/*
 * Lets the user change their nickname. The view sends text edits to AccountChanged, which turns
 * the Finish button on by setting FinishOpacity to 1, and SubmitInfo acts only at that value.
 * SubmitInfo trims and length-checks the name, then asks UserService to rename the account. On a
 * success reply it writes the name into the local UserInfoTable row, publishes a
 * ModifyUserInfoTran that PersonalCenterViewModel handles, and returns to the previous page.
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

    public class ModifyAccountViewModel : ViewModelBase
    {
        #region attachPro

        /// <summary>
        /// Doubles as the Finish button's enabled state: 1 means enabled, 0.5 means dimmed and
        /// inert.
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

        private bool isShowNickNameError;

        public bool IsShowNickNameError
        {
            get { return isShowNickNameError; }
            set
            {
                this.Set(ref isShowNickNameError, value);
            }
        }

        private string newNickName;

        public string NewNickName
        {
            get { return newNickName; }
            set
            {
                this.Set(ref newNickName, value);
            }
        }

        private string nickName;

        public string NickName
        {
            get { return nickName; }
            set
            {
                this.Set(ref nickName, value);
            }
        }

        #endregion attachPro

        /// <summary>
        /// 修改用户名
        /// </summary>
        /// <returns></returns>
        public async Task SubmitInfo()
        {
            // Exact comparison works because this class only ever assigns the literals 1 and 0.5.
            if (this.FinishOpacity == 1)
            {
                this.NewNickName = this.NewNickName.Trim();
                // Accepted lengths are 4 to 20 after trimming. For example, "  abc  " becomes
                // "abc" with length 3, so the error shows and no request is sent.
                this.IsShowNickNameError = this.NewNickName.Length < 4 || this.NewNickName.Length > 20;
                if (!this.isShowNickNameError)
                {
                    string res = await UserService.ServiceInstance.ModifyUserName(this.NewNickName);

                    // Success is recognised only by the reply text containing the success word. If
                    // the user row is missing, the publish and navigation are skipped, but the
                    // reply is still shown.
                    if (!string.IsNullOrEmpty(res) && res.Contains("成功"))
                    {
                        var userInfo = await AppDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == AppConfigDataInfo.UserId);
                        if (userInfo != null)
                        {
                            userInfo.UserName = this.NewNickName;
                            await AppDBContext.Instance.UpdateEntity(userInfo);

                            await this.EventAggregator.PublishOnUIThreadAsync(new ModifyUserInfoTran()
                            {
                                NickName = this.NewNickName
                            });

                            await this.BackPage();
                        }
                    }
                    // Runs after every request, so the server's reply or the fallback failure text
                    // is shown even when the page has just been left.
                    this.NotifyInfo(string.IsNullOrEmpty(res) ? "修改用户名失败" : res);
                }
            }
        }

        /// <summary>
        /// 用户名输入文本改变
        /// </summary>
        /// <param name="e"></param>
        public void AccountChanged(TextChangedEventArgs e)
        {
            // Clears any earlier length error as soon as the user edits, and enables Finish for
            // any non-empty text; the length is checked only on submit.
            if ((e?.Source is SCTextBox txtStudentAccount))
            {
                this.IsShowNickNameError = false;
                this.FinishOpacity = !string.IsNullOrEmpty(txtStudentAccount.Text) ? 1 : 0.5;
            }
        }

        protected override Task OnInitialize()
        {
            // Finish starts disabled until the first edit.
            this.FinishOpacity = 0.5;
            return base.OnInitialize();
        }
    }
}
