/*
 * Hosts the pages of the sign-in flow and the shell state they share: a loading mask, a text
 * prompt and a close-confirmation prompt. On initialization it sets the window margin and quit
 * text, then opens a LoginViewModel that holds a back-reference to this host. Through that
 * reference, child pages can set these properties directly or publish MainMessageTran messages,
 * which HandleAsync applies. BackLastView pops the active page, and closing the window goes
 * through WindowClose, then CloseShow or CloseApp.
 */
using Caliburn.Micro;
using RalletraControl.DataBase;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Threading.Tasks;
using RenraVex;

namespace ValdaTor.ViewModels
{
    public class PrepareViewModel : ViewModelBase, IHandle<MainMessageTran>
    {
        public PrepareViewModel()
        {
            // Subscribing in the constructor means loading and prompt messages are handled from
            // the moment the host exists, before the first page is opened.
            EventAggregator.SubscribeOnPublishedThread(this);
        }

        private string quitPromptText;
        /// <summary>
        /// 注册退出确认提示文本
        /// </summary>
        public string QuitPromptText
        {
            get { return quitPromptText; }
            set { Set(ref quitPromptText, value); }
        }

        private string promptText;
        /// <summary>
        /// 提示文本
        /// </summary>
        public string PromptText
        {
            get { return promptText; }
            set { Set(ref promptText, value); }
        }

        private bool isNotifyPrompt;
        /// <summary>
        /// 提示弹框
        /// </summary>
        public bool IsNotifyPrompt
        {
            get { return isNotifyPrompt; }
            set { Set(ref isNotifyPrompt, value); }
        }

        private string loadingText;
        /// <summary>
        /// 等待文本
        /// </summary>
        public string LoadingText
        {
            get { return loadingText; }
            set { Set(ref loadingText, value); }
        }

        private bool isShowLoadingMask;
        /// <summary>
        /// 是否显示等待遮罩
        /// </summary>
        public bool IsShowLoadingMask
        {
            get { return isShowLoadingMask; }
            set { Set(ref isShowLoadingMask, value); }
        }

        private bool isShowClosePrompt;
        /// <summary>
        /// 是否显示关闭提示
        /// </summary>
        public bool IsShowClosePrompt
        {
            get { return isShowClosePrompt; }
            set { Set(ref isShowClosePrompt, value); }
        }

        private string windowMargin;
        /// <summary>
        /// 窗体边距
        /// </summary>
        public string WindowMargin
        {
            get { return windowMargin; }
            set { Set(ref windowMargin, value); }
        }
        
        /// <summary>
        /// 激活登录view
        /// </summary>

        protected override Task OnInitialize()
        {
            WindowMargin = "10";//窗体边距
            QuitPromptText = "您确定退出可可学霸吗?";
            // Returning the navigation task makes initialization finish only after the login page
            // has been navigated to.
            return ActivateLoginView();
        }

        private async Task ActivateLoginView()
        {
            // PrepVM is set so the login page can reach this host's mask, prompt and navigation.
            var loginView = new LoginViewModel { PrepVM = this };
            await NavigationToView(loginView);
        }

        /// <summary>
        /// 登录流程各页的遮罩与文本提示(NotifyInfo, LoadingOperate)
        /// </summary>
        public Task HandleAsync(MainMessageTran message, CancellationToken cancellationToken)
        {
            switch (message.MessageType)
            {
                case MainMessageType.Loading:
                    // Only the Loading and TextPrompt cases do anything; any other message type is
                    // ignored and the completed task is returned at once.
                    IsShowLoadingMask = message.IsLoading;
                    LoadingText = message.LoadingText;
                    break;
                case MainMessageType.TextPrompt:
                    // Resetting to false first means that when another TextPrompt arrives while a
                    // prompt is showing, the property still goes from false to true instead of
                    // being set to the same value.
                    IsNotifyPrompt = false;
                    IsNotifyPrompt = message.IsShowTextPrompt;
                    PromptText = message.PromptText;
                    break;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 返回上一页
        /// </summary>
        /// <returns></returns>
        public async Task BackLastView()
        {
            // Only a ViewModelBase page is unsubscribed and removed, so the page below it becomes
            // the last item and is navigated to. If no page remains, LastOrDefault yields null,
            // and that null is what gets passed on.
            if (ActiveItem is ViewModelBase lastVM)
            {
                EventAggregator.Unsubscribe(lastVM);
                Items.Remove(lastVM);
            }

            await NavigationToView(Items.LastOrDefault());
        }

        public void CloseApp()
        {
            // The shared database connection is closed and disposed before Shutdown is called.
            var connection = AppDBContext.Instance.DbContext.GetConnection();
            connection.Close();
            connection.Dispose();

            Application.Current.Shutdown();
        }
        
        public void CloseShow()
        {
            IsShowClosePrompt = false;
        }

        public void WindowClose()
        {
            // Closing the window only raises the confirmation prompt; CloseShow dismisses it and
            // CloseApp ends the application.
            IsShowClosePrompt = true;
        }

        public void WindowMinimum()
        {
            CurrentWindow.WindowState = WindowState.Minimized;
        }
    }
}
