/*
 * Drives a download manager screen with two tabs: articles that are still downloading, and
 * programs whose articles have finished downloading. Each user action updates three layers in
 * turn: the shared DownloadFileManager.Manager queue, the article and program rows in
 * UserDBContext, and the bound collections, flags and texts the view reads. On initialize it
 * builds both lists from the database and then starts the downloads that are not paused. Progress
 * and completion overrides move finished articles out of ArticleList and rebuild ProgramList.
 * Clearing a whole list is a two-step action: ClearArticle or ClearProgram arm a flag and show a
 * prompt, and OkOperate or CancelOperate act on it and reset it.
 */
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using RenraVex.Tables;
using RaldaVel;
using RaldaVel.Background;
using RalletraControl.DataBase;
using RalletraControl.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ValdaTor.ViewModels
{
    public class DownloadManagerViewModel : ViewModelBase
    {

        /// <summary>
        /// Pending-confirmation flags set by ClearProgram and ClearArticle. OkOperate checks
        /// isDelProgram before isDelArticle, and CancelOperate clears both.
        /// </summary>
        bool isDelProgram;
        bool isDelArticle;
        /// <summary>
        /// 是否显示确认提示
        /// </summary>
        bool isShowDelPrompt;
        public bool IsShowDelPrompt
        {
            get { return isShowDelPrompt; }
            set
            {
                Set(ref isShowDelPrompt, value);
            }
        }

        string startStopText;
        /// <summary>
        /// Label of the start-all/pause-all toggle. AllStartStop reads this label to choose a
        /// direction, so it must contain 开始 exactly when the next press should start downloads.
        /// </summary>
        public string StartStopText
        {
            get { return startStopText; }
            set { Set(ref startStopText, value); }
        }

        /// <summary>
        /// Set only through SelectedContentOp: true on the downloading tab while
        /// IsExistsDownloadArticle is true.
        /// </summary>
        bool isShowDownloadingOp;
        public bool IsShowDownloadingOp
        {
            get { return isShowDownloadingOp; }
            set
            {
                Set(ref isShowDownloadingOp, value);
            }
        }

        /// <summary>
        /// Set by SelectedContentOp on the downloaded tab from IsExistsDownloadProgram.
        /// DownloadProgramClick also sets it false while a program is open.
        /// </summary>
        bool isShowDownloadedOp;
        public bool IsShowDownloadedOp
        {
            get { return isShowDownloadedOp; }
            set
            {
                Set(ref isShowDownloadedOp, value);
            }
        }
        /// <summary>
        /// 节目名称
        /// </summary>
        string programName;
        public string ProgramName
        {
            get { return programName; }
            set
            {
                Set(ref programName, value);
            }
        }
        /// <summary>
        /// 是否进入节目中的文章
        /// </summary>
        bool isEnterProgram;
        /// <summary>
        /// True while one program's article list is shown. BackPageOperate uses it to return to the
        /// program list instead of leaving the page.
        /// </summary>
        public bool IsEnterProgram
        {
            get { return isEnterProgram; }
            set
            {
                Set(ref isEnterProgram, value);
            }
        }

        /// <summary>
        /// Recomputed from ArticleList.Count after loads, deletes and completions.
        /// SelectedContentOp copies it into IsShowDownloadingOp.
        /// </summary>
        bool isExistsDownloadArticle;
        /// <summary>
        /// 是否存在正在下载文章
        /// </summary>
        public bool IsExistsDownloadArticle
        {
            get { return isExistsDownloadArticle; }
            set
            {
                Set(ref isExistsDownloadArticle, value);
            }
        }
        /// <summary>
        /// Recomputed from ProgramList.Count after loads and deletes. SelectedContentOp copies it
        /// into IsShowDownloadedOp.
        /// </summary>
        bool isExistsDownloadProgram;
        /// <summary>
        /// 是否存在已下载节目
        /// </summary>
        public bool IsExistsDownloadProgram
        {
            get { return isExistsDownloadProgram; }
            set
            {
                Set(ref isExistsDownloadProgram, value);
            }
        }

        string downloadingText;
        /// <summary>
        /// 正在下载文本
        /// </summary>
        public string DownloadingText
        {
            get { return downloadingText; }
            set
            {
                Set(ref downloadingText, value);
            }
        }

        string downloadedText;
        /// <summary>
        /// 已下载文本
        /// </summary>
        public string DownloadedText
        {
            get { return downloadedText; }
            set { Set(ref downloadedText, value); }
        }

        /// <summary>
        /// DownloadProgramClick assigns the program's own ArticleList collection here. Because it
        /// is the same object, removing an article here also removes it from that
        /// ProgramDownloadItemInfo.
        /// </summary>
        BindableCollection<ArticleDownloadItemInfo> programArticleList;
        public BindableCollection<ArticleDownloadItemInfo> ProgramArticleList
        {
            get { return programArticleList; }
            set
            {
                Set(ref programArticleList, value);
            }
        }

        /// <summary>
        /// 正在下载文章列表
        /// </summary>
        BindableCollection<ArticleDownloadItemInfo> articleList;
        /// <summary>
        /// 正在下载文章列表
        /// </summary>
        public BindableCollection<ArticleDownloadItemInfo> ArticleList
        {
            get { return articleList; }
            set
            {
                Set(ref articleList, value);
            }
        }
        /// <summary>
        /// 已下载节目列表
        /// </summary>
        BindableCollection<ProgramDownloadItemInfo> programList;
        /// <summary>
        /// 已下载节目列表
        /// </summary>
        public BindableCollection<ProgramDownloadItemInfo> ProgramList
        {
            get { return programList; }
            set
            {
                Set(ref programList, value);
            }
        }

        /// <summary>
        /// 删除下载文章
        /// </summary>
        /// <returns></returns>
        public async Task DeleteDownloadArticleClick(ArticleDownloadItemInfo info)
        {
            // Deletes the manager's download under a loading overlay and drops the item from the
            // view. It then resets the row's status and percent to 0, so
            // LoadDownloadingArticleList no longer selects it. Finally it recomputes the toggle
            // label, the flag, the tab operations and the header count.
            if (info != null)
            {
                //停止下载
                await LoadingDataOperateInfo(DownloadFileManager.Manager.DeleteDownload(info.ArticleId.ToString()), "正在删除");
                info.IsPauseDownload = false;
                info.DownloadStatus = 0;
                ArticleList.Remove(info);

                //数据库
                UserAritcleTable article = await DBExtension.GetEntityByWhere<UserAritcleTable>(UserDBContext.Instance, p => p.ArticleId == info.ArticleId);
                if (article != null)
                {
                    article.DownloadStatus = 0;
                    article.DownloadPercent = 0;
                    await DBExtension.UpdateEntity(UserDBContext.Instance, article);
                }

                //设置全部开始或全部结束状态
                SetDownloadingOpText();
                // Example: removing the only remaining article gives Count 0, so the
                // downloading-tab operations are hidden by SelectedContentOp(1).
                IsExistsDownloadArticle = ArticleList.Count > 0;

                //下载文章操作
                SelectedContentOp(1);
                //更新正在下载文本
                SetDownloadingText(ArticleList.Count);
            }
        }
        /// <summary>
        /// 开始下载
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task DownloadStart(ArticleDownloadItemInfo info)
        {
            // Queues one new BackgroundFileItem keyed by the article id as a string. Types 1 to 4
            // get DownloadType 1 and the Audio folder; any other type gets DownloadType 2 and the
            // Video folder.
            if (info != null)
            {
                DownloadFileManager.Manager.DownloadList.Add(new BackgroundFileItem()
                {
                    FileId = info.ArticleId.ToString(),
                    DownloadUrl = info.ArticleDownloadUrl,
                    DownloadType = new int[] { 1, 2, 3, 4 }.Contains(info.ArticleType) ? 1 : 2,
                    DownloadDirectory = Path.Combine(AppConfigDataInfo.DownloadDirectory, new int[] { 1, 2, 3, 4 }.Contains(info.ArticleType) ? "Audio" : "Video"),

                });
                // If the manager is already running, the item is only appended to DownloadList and
                // PlayDownload is not called again.
                if (!DownloadFileManager.Manager.IsStarted)
                {
                    DownloadFileManager.Manager.PlayDownload("");
                }
                UserAritcleTable article = await DBExtension.GetEntityByWhere<UserAritcleTable>(UserDBContext.Instance, p => p.ArticleId == info.ArticleId);
                if (article != null)
                {
                    article.DownloadStatus = 1;
                    await DBExtension.UpdateEntity(UserDBContext.Instance, article);
                }

                info.IsPauseDownload = false;
                info.DownloadStatus = 1;

                // At least this article is now running, so the toggle offers pause-all.
                StartStopText = "全部暂停";
            }
        }
        /// <summary>
        /// 暂停下载
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task DownloadStop(ArticleDownloadItemInfo info)
        {
            if (info != null)
            {
                // Pauses one download by id and stores the current progress as DownloadPercent.
                // LoadDownloadingArticleList reads that value back on the next load.
                DownloadFileManager.Manager.PauseDownload(info.ArticleId.ToString());
                UserAritcleTable article = await DBExtension.GetEntityByWhere<UserAritcleTable>(UserDBContext.Instance, p => p.ArticleId == info.ArticleId);
                if (article != null)
                {
                    article.DownloadStatus = 2;
                    article.DownloadPercent = info.DownloadProgress;
                    await DBExtension.UpdateEntity(UserDBContext.Instance, article);
                }

                info.IsPauseDownload = true;
                info.DownloadStatus = 2;
                // The toggle becomes start-all only when no article is left in status 1. Example:
                // pausing the second of two running articles leaves zero running, so the label
                // becomes 全部开始.
                StartStopText = ArticleList.Count(p => p.DownloadStatus == 1) > 0 ? "全部暂停" : "全部开始";
            }
        }
        /// <summary>
        /// 删除节目下的文章
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task DeleteProgramArticleClick(ArticleDownloadItemInfo info)
        {
            // Deletes one finished article inside an opened program. It refuses if the media view
            // marks this article as playing. Otherwise it resets the row, removes the item and its
            // file, and decrements the program's article count.
            if (info != null)
            {
                //当前正在播放文章，不能删除
                MainViewModel parent = (this.Parent as HomeViewModel)?.Parent as MainViewModel;
                // The playing check walks Parent to HomeViewModel and then to its MainViewModel to
                // find the CourseMediaViewModel. If any link is missing, the check is skipped and
                // deletion proceeds.
                if (parent != null)
                {
                    CourseMediaViewModel courseMedia = parent.Items.SingleOrDefault(p => p is CourseMediaViewModel) as CourseMediaViewModel;
                    if (courseMedia != null && courseMedia.PlayList.SingleOrDefault(p => p.MediaId == info.ArticleId && p.IsPlaying) != null)
                    {
                        NotifyInfo("当前文章正在播放，不能删除");
                        return;
                    }
                }

                //停止下载
                info.IsPauseDownload = false;
                // The UI item is reset before the database row so its state matches the row's
                // status 0.
                info.DownloadStatus = 0;
                //数据库
                UserAritcleTable article = await DBExtension.GetEntityByWhere<UserAritcleTable>(UserDBContext.Instance, p => p.ArticleId == info.ArticleId);
                if (article != null)
                {
                    article.DownloadStatus = 0;
                    article.DownloadPercent = 0;
                    await DBExtension.UpdateEntity(UserDBContext.Instance, article);
                }
                ProgramArticleList.Remove(info);
                //文件
                string path = Path.Combine(AppConfigDataInfo.DownloadDirectory, new int[] { 1, 2, 3, 4 }.Contains(info.ArticleType) ? "Audio" : "Video", string.Format("{0}{1}", info.ArticleId, new int[] { 1, 2, 3, 4 }.Contains(info.ArticleType) ? ".mp3" : ".mp4"));
                // Any exception from the delete is swallowed, so the database and list changes
                // already made stand.
                try
                {
                    await Task.Run(() =>
                    {
                        File.Delete(path);
                    });
                }
                catch (Exception)
                {
                }
                // The program row is looked up by the displayed ProgramName, not by id.
                UserProgramTable pro = await DBExtension.GetEntityByWhere<UserProgramTable>(UserDBContext.Instance, p => p.ProgramName == ProgramName);
                if (pro != null)
                {
                    pro.ArticleNum -= 1;
                    await DBExtension.UpdateEntity(UserDBContext.Instance, pro);
                    var programInfo = ProgramList.SingleOrDefault(p => p.ProgramId == pro.ProgramId);
                    if (programInfo != null)
                    {
                        programInfo.ArticleDownloadNum -= 1;
                        // Example: a program showing 3 articles drops to 2, and its size is
                        // re-summed from the remaining ProgramArticleList. At 0 the program is
                        // removed from the list and the page goes back.
                        if (programInfo.ArticleDownloadNum > 0)
                        {
                            programInfo.DownloadTotalSize = GetFormatSize(ProgramArticleList.Sum(p => p.ArticleTotalBytes));
                        }
                        else
                        {
                            ProgramList.Remove(programInfo);
                            IsExistsDownloadProgram = ProgramList.Count > 0;
                            //更新已下载文本
                            SetDownloadedText(ProgramList.Count);
                            await BackPage();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 下载节目中文章
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task DownloadProgramArticleClick(ArticleDownloadItemInfo info)
        {
            if (info != null)
            {
                // Publishes a MediaDetailPlay message on the UI thread with a one-item playlist
                // built from this article, tagged with the current ProgramName.
                await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran()
                {
                    MessageType = MainMessageType.MediaDetailPlay,
                    Id = info.ArticleId,
                    Title = info.ArticleName,
                    ResourceType = 1,
                    PlayList = new List<PlayerListContentInfo>() {
                        new PlayerListContentInfo(){
                            MediaId = info.ArticleId,
                            MediaName = info.ArticleName,
                            MediaPlayUrl = info.ArticleDownloadUrl,
                            PlayNum=info.StudyNum
                        }
                    },
                    ProgramName = ProgramName
                });
            }
        }

        /// <summary>
        /// 打开已下载节目
        /// </summary>
        /// <param name="info"></param>
        public void DownloadProgramClick(ProgramDownloadItemInfo info)
        {

            if (info != null)
            {
                // ProgramIsPay was set at load time from a price above 0. Such programs open only
                // for VIP users; otherwise a notice is shown and nothing changes.
                if (info.ProgramIsPay && !AppConfigDataInfo.UserIsVIP)
                {
                    NotifyInfo("请购买课程或者VIP继续观看");
                    return;
                }
                // Hides the downloaded-tab operations while inside the program. BackPageOperate
                // restores them through SelectedContentOp(0).
                IsShowDownloadedOp = false;
                IsEnterProgram = true;
                //显示节目详情
                ProgramName = info.ProgramName;
                ProgramArticleList = info.ArticleList;
            }
        }
        /// <summary>
        /// 全部开始 或全部暂停
        /// </summary>
        /// <returns></returns>
        public async Task AllStartStop()
        {

            // The label is flipped before the loop. If it contained 开始, every article is started;
            // otherwise every article is paused. Each item and its database row are updated one
            // after another, and the current progress is saved.
            bool isStart = StartStopText.Contains("开始");
            StartStopText = "全部" + (isStart ? "暂停" : "开始");

            //文章列表状态
            foreach (var item in ArticleList)
            {
                item.IsPauseDownload = !isStart;
                item.DownloadStatus = isStart ? 1 : 2;

                UserAritcleTable article = await DBExtension.GetEntityByWhere<UserAritcleTable>(UserDBContext.Instance, p => p.ArticleId == item.ArticleId);
                if (article != null)
                {
                    article.DownloadStatus = isStart ? 1 : 2;
                    article.DownloadPercent = item.DownloadProgress;
                    await DBExtension.UpdateEntity(UserDBContext.Instance, article);
                }
            }
            //队列操作
            if (isStart)
            {
                // isAll true means paused (2) and failed (4) articles are queued too.
                // SetDownloadOperate does nothing if the manager is already running.
                SetDownloadOperate(true);
            }
            else
            {
                // Pausing stops the manager's downloads with one call rather than one per article.
                DownloadFileManager.Manager.PauseAllDownload();
            }
        }

        /// <summary>
        /// 取消操作
        /// </summary>
        public void CancelOperate()
        {
            // OkOperate also ends here, so a later confirmation cannot repeat the previous action.
            IsShowDelPrompt = false;
            isDelArticle = false;
            isDelProgram = false;
        }
        /// <summary>
        /// 确认操作
        /// </summary>
        public async Task OkOperate()
        {
            // For a program clear, first find the media id of the playlist item marked playing. It
            // stays -1 when nothing is playing or no media view is found.
            if (isDelProgram)
            {
                int playingId = -1;
                MainViewModel parent = (this.Parent as HomeViewModel)?.Parent as MainViewModel;
                if (parent != null)
                {
                    CourseMediaViewModel courseMedia = parent.Items.SingleOrDefault(p => p is CourseMediaViewModel) as CourseMediaViewModel;
                    if (courseMedia != null)
                    {
                        playingId = courseMedia.PlayList.SingleOrDefault(p => p.IsPlaying)?.MediaId ?? -1;
                    }
                }
                await LoadingOperate(true, "正在删除");
                // Iterates backwards because DeleteProgramClick removes the program from
                // ProgramList. Walking forward would skip the entry after each removal.
                for (int i = ProgramList.Count - 1; i >= 0; i--)
                {
                    var list = ProgramList[i].ArticleList.Select(p => p.ArticleId).ToList();
                    if (list.Contains(playingId))
                    {
                        continue;
                    }
                    // Passing null args skips the per-program playing check, which was already
                    // done above with playingId.
                    await DeleteProgramClick(ProgramList[i], null);
                }
                await LoadingOperate(false);
                // Programs still in the list are the ones skipped for holding the playing lesson,
                // so the user is told, and the prompt state is cleared before the early return.
                if (ProgramList?.Count > 0)
                {
                    NotifyInfo("部分节目有文章正在播放，不能删除");
                    CancelOperate();
                    return;
                }
                // Every program was removed, so the downloaded tab's operations are refreshed
                // (hidden).
                SelectedContentOp(0);
            }
            else if (isDelArticle)//清空正在下载文章列表
            {
                // For an article clear, the manager drops all downloads first, under the loading
                // overlay. Then each row is reset to status 0 so none of them is reloaded as
                // downloading.
                await LoadingOperate(true, "正在删除");
                //停止下载
                await DownloadFileManager.Manager.DeleteAllDownload();
                await LoadingOperate(false);

                foreach (var item in ArticleList)
                {
                    item.IsPauseDownload = false;
                    item.DownloadStatus = 0;

                    UserAritcleTable article = await DBExtension.GetEntityByWhere<UserAritcleTable>(UserDBContext.Instance, p => p.ArticleId == item.ArticleId);
                    if (article != null)
                    {
                        article.DownloadStatus = 0;
                        await DBExtension.UpdateEntity(UserDBContext.Instance, article);
                    }
                }
                // Cleared only after the loop, because the loop enumerates ArticleList and
                // changing it mid-enumeration would throw.
                ArticleList.Clear();
                IsExistsDownloadArticle = false;
                //下载文章操作
                SelectedContentOp(1);
                //更新正在下载文本
                SetDownloadingText(0);
            }
            CancelOperate();
        }
        /// <summary>
        /// 清空正在下载文章
        /// </summary>
        public void ClearArticle()
        {
            // Only arms the confirmation; nothing is deleted until OkOperate runs.
            IsShowDelPrompt = true;
            isDelArticle = true;
        }

        /// <summary>
        /// 清空已下载节目
        /// </summary>
        public void ClearProgram()
        {
            // Only arms the confirmation; OkOperate later skips programs holding the playing
            // article.
            IsShowDelPrompt = true;
            isDelProgram = true;
        }

        /// <summary>
        /// 删除已下载节目
        /// </summary>
        /// <param name="info"></param>
        public async Task DeleteProgramClick(ProgramDownloadItemInfo info, MouseButtonEventArgs args)
        {
            // args is non-null when this is raised from the view. Marking it handled stops the
            // routed mouse event from bubbling further, and only then is the playing check done.
            if (args != null)
            {
                args.Handled = true;
            }
            if (info != null)
            {
                if (args != null)
                {
                    MainViewModel parent = (this.Parent as HomeViewModel)?.Parent as MainViewModel;
                    if (parent != null)
                    {
                        CourseMediaViewModel courseMedia = parent.Items.SingleOrDefault(p => p is CourseMediaViewModel) as CourseMediaViewModel;
                        if (courseMedia != null)
                        {
                            PlayerListContentInfo playing = courseMedia.PlayList.SingleOrDefault(p => p.IsPlaying);
                            // With nothing playing, -1 is compared against this program's article
                            // ids.
                            if (info.ArticleList.Select(p => p.ArticleId).ToList().Contains(playing?.MediaId ?? -1))
                            {
                                NotifyInfo("当前节目有文章正在播放，不能删除");
                                return;
                            }
                        }
                    }
                }
                // Each article row is reset to status 0 and percent 0, and its file is removed. A
                // failing delete is ignored and the loop continues.
                foreach (var item in info.ArticleList)
                {
                    //数据库
                    UserAritcleTable article = await DBExtension.GetEntityByWhere<UserAritcleTable>(UserDBContext.Instance, p => p.ArticleId == item.ArticleId);
                    if (article != null)
                    {
                        article.DownloadStatus = 0;
                        article.DownloadPercent = 0;
                        await DBExtension.UpdateEntity(UserDBContext.Instance, article);
                    }
                    //文件
                    string path = Path.Combine(AppConfigDataInfo.DownloadDirectory, new int[] { 1, 2, 3, 4 }.Contains(item.ArticleType) ? "Audio" : "Video", string.Format("{0}{1}", item.ArticleId, new int[] { 1, 2, 3, 4 }.Contains(item.ArticleType) ? ".mp3" : ".mp4"));
                    try
                    {
                        await Task.Run(() =>
                        {
                            File.Delete(path);
                        });
                    }
                    catch (Exception)
                    {
                    }
                }
                // Matched by id here. Setting ArticleNum to 0 keeps the program out of
                // LoadDownloadProgramList's ArticleNum > 0 query. If the row is missing, the
                // program stays in ProgramList.
                UserProgramTable pro = await DBExtension.GetEntityByWhere<UserProgramTable>(UserDBContext.Instance, p => p.ProgramId == info.ProgramId);
                if (pro != null)
                {
                    pro.ArticleNum = 0;
                    await DBExtension.UpdateEntity(UserDBContext.Instance, pro);
                    ProgramList.Remove(info);
                    IsExistsDownloadProgram = ProgramList.Count > 0;
                    //已下载节目操作
                    SelectedContentOp(0);
                    //更新已下载文本
                    SetDownloadedText(ProgramList.Count);
                }
            }
        }

        /// <summary>
        /// 选中下载内容操作
        /// </summary>
        /// <param name="index"></param>
        public void SelectedContentOp(int index)
        {
            // Index 0 is the downloaded tab and 1 the downloading tab. Each index shows its own
            // operations only when its list has entries and hides the other tab's operations; any
            // other index changes nothing.
            switch (index)
            {
                case 0://已下载
                    IsShowDownloadingOp = false;
                    IsShowDownloadedOp = IsExistsDownloadProgram;
                    break;
                case 1://正在下载
                    IsShowDownloadedOp = false;
                    IsShowDownloadingOp = IsExistsDownloadArticle;
                    break;
            }
        }

        protected override Task BackPageOperate()
        {
            // Inside a program, back only returns to the program list and restores the
            // downloaded-tab operations, without calling the base navigation.
            if (IsEnterProgram)
            {
                IsEnterProgram = false;
                SelectedContentOp(0);
                return Task.Delay(1);
            }
            return base.BackPageOperate();
        }

        /// <summary>
        /// Matches the article by comparing its id, as a string, with FileId. At 100 percent or
        /// more, the article leaves the downloading list and ProgramList is rebuilt from the
        /// database. A lower percentage marks the article failed (status 4) after a 500 ms delay.
        /// </summary>
        public override async void DownloadCompleted(BackgroundFileItem item, UpDownProgressEventArgs e)
        {
            var art = ArticleList?.SingleOrDefault(p => p.ArticleId.ToString() == item.FileId);
            if (art != null)
            {
                if (e.ProgressPercentage >= 100)
                {
                    //从正在下载中移除
                    ArticleList.Remove(art);
                    //更新正在下载文本
                    SetDownloadingText(ArticleList.Count);
                    // ArticleList?.Count > 0 is false for a null list, so a missing list is
                    // treated as empty here too.
                    if (!(ArticleList?.Count > 0))
                    {
                        IsExistsDownloadArticle = false;
                    }
                    //加载节目
                    await LoadDownloadProgramList();
                }
                else
                {
                    await Task.Delay(500);
                    //下载失败，重置下载状态
                    art.DownloadStatus = 4;
                }
            }
        }

        /// <summary>
        /// Each report marks the article running and stores the percentage cast to int, so 42.7
        /// becomes 42.
        /// </summary>
        public override void DownloadProgressed(BackgroundFileItem item, UpDownProgressEventArgs e)
        {
            var art = ArticleList?.SingleOrDefault(p => p.ArticleId.ToString() == item.FileId);
            if (art != null)
            {
                art.DownloadStatus = 1;
                art.DownloadProgress = (int)e.ProgressPercentage;
            }
        }


        /// <summary>
        /// Header counts start at 0 before loading. Programs load before the downloading list, and
        /// SelectedContentOp(0) opens the downloaded tab using the flags both loads set.
        /// </summary>
        protected override async Task OnInitialize()
        {
            SetDownloadedText(0);
            SetDownloadingText(0);

            await LoadingOperate(true);
            await LoadDownloadProgramList();
            await LoadDownloadingArticleList();
            SelectedContentOp(0);
            await LoadingOperate(false);
        }


        /// <summary>
        /// Builds a batch from ArticleList only when the manager is idle. With isAll false,
        /// articles in status 2 or 4 are left out, so paused and failed downloads stay paused at
        /// startup. The folder and DownloadType follow the same type 1 to 4 rule as DownloadStart.
        /// </summary>
        private void SetDownloadOperate(bool isAll = false)
        {
            if (!DownloadFileManager.Manager.IsStarted)
            {
                DownloadFileManager.Manager.PlayDownload(ArticleList?.Where(p => isAll || !new int[] { 2, 4 }.Contains(p.DownloadStatus)).Select(p => new BackgroundFileItem()
                {
                    FileId = p.ArticleId.ToString(),
                    DownloadUrl = p.ArticleDownloadUrl,
                    DownloadType = new int[] { 1, 2, 3, 4 }.Contains(p.ArticleType) ? 1 : 2,
                    DownloadDirectory = Path.Combine(AppConfigDataInfo.DownloadDirectory, new int[] { 1, 2, 3, 4 }.Contains(p.ArticleType) ? "Audio" : "Video")
                })?.ToList());
            }
        }

        /// <summary>
        /// 加载下载文章列表
        /// </summary>
        /// <returns></returns>
        private async Task LoadDownloadingArticleList()
        {
            // A fresh collection each load. Rows in any status other than 0 (reset by deletes) and
            // 5 (selected as downloaded) count as downloading, paused or failed.
            ArticleList = new BindableCollection<ArticleDownloadItemInfo>();
            IEnumerable<UserAritcleTable> result = await DBExtension.GetEntityListByWhere<UserAritcleTable>(UserDBContext.Instance, p => p.DownloadStatus != 0 && p.DownloadStatus != 5);
            foreach (var item in result)
            {
                // The URL and type come from the article content parsed as ChapterDataInfo. If
                // that yields null, the URL is null and the type is 0, which the type 1 to 4 rule
                // sends to Video.
                var chapter = ConvertToObject<ChapterDataInfo>(item.AritcleContent, true, true);
                ArticleList.Add(new ArticleDownloadItemInfo()
                {
                    ArticleId = item.ArticleId,
                    ArticleName = item.AritcleName,
                    ArticleDownloadUrl = chapter?.AudioPlayUrl,
                    ArticleType = chapter?.Type ?? 0,
                    DownloadStatus = item.DownloadStatus,
                    DownloadProgress = item.DownloadPercent,
                    IsPauseDownload = new int[] { 2, 4 }.Contains(item.DownloadStatus),//下载失败的也需要重新开始
                });
            }
            //更新正在下载文本
            SetDownloadingText(ArticleList.Count);
            IsExistsDownloadArticle = ArticleList.Count > 0;
            // The toggle label is set before SetDownloadOperate queues the articles that are not
            // paused.
            SetDownloadingOpText();
            SetDownloadOperate();
        }
        /// <summary>
        /// 已下载的节目的文章列表
        /// </summary>
        /// <param name="proId"></param>
        /// <returns></returns>
        private async Task<List<ArticleDownloadItemInfo>> GetProgramArticleList(int proId)
        {
            // Returns only this program's rows in status 5, each sized from its local file, with a
            // missing file counting as 0 bytes. When nothing matches, it returns an empty list
            // rather than null.
            List<ArticleDownloadItemInfo> artlist = new List<ArticleDownloadItemInfo>();
            IEnumerable<UserAritcleTable> result = await DBExtension.GetEntityListByWhere<UserAritcleTable>(UserDBContext.Instance, p => p.ProgramId == proId && p.DownloadStatus == 5);
            if (result != null && result.Count() > 0)
            {
                foreach (var item in result)
                {
                    var chapter = ConvertToObject<ChapterDataInfo>(item.AritcleContent, true, true);
                    // Same id-and-type file rule used by the delete paths, with a null chapter
                    // treated as type 0.
                    string path = Path.Combine(AppConfigDataInfo.DownloadDirectory, new int[] { 1, 2, 3, 4 }.Contains(chapter?.Type ?? 0) ? "Audio" : "Video", string.Format("{0}{1}", item.ArticleId, new int[] { 1, 2, 3, 4 }.Contains(chapter?.Type ?? 0) ? ".mp3" : ".mp4"));
                    artlist.Add(new ArticleDownloadItemInfo()
                    {
                        ArticleId = item.ArticleId,
                        ArticleName = item.AritcleName,
                        ArticleDownloadUrl = chapter?.AudioPlayUrl,
                        ArticleType = chapter?.Type ?? 0,
                        StudyNum = item.StudyPerson,
                        ArticleTotalBytes = File.Exists(path) ? new FileInfo(path).Length : 0,
                        DownloadStatus = item.DownloadStatus
                    });
                }
            }
            return artlist;
        }

        /// <summary>
        /// 加载下载节目列表
        /// </summary>
        /// <returns></returns>
        private async Task LoadDownloadProgramList()
        {
            // Replaces ProgramList with a new collection. A program with a positive ArticleNum is
            // kept only if it has at least one finished article. Its ArticleDownloadNum comes from
            // the stored ArticleNum, not from the number of articles loaded.
            ProgramList = new BindableCollection<ProgramDownloadItemInfo>();
            IEnumerable<UserProgramTable> result = await DBExtension.GetEntityListByWhere<UserProgramTable>(UserDBContext.Instance, p => p.ArticleNum > 0);
            foreach (var item in result)
            {
                List<ArticleDownloadItemInfo> artlist = await GetProgramArticleList(item.ProgramId);
                if (artlist != null)
                {
                    // GetProgramArticleList already filters to status 5, so downCount equals
                    // artlist.Count.
                    int downCount = artlist.Count(p => p.DownloadStatus == 5);
                    if (downCount > 0)
                    {
                        ProgramList.Add(new ProgramDownloadItemInfo()
                        {
                            ProgramId = item.ProgramId,
                            ProgramName = item.ProgramName,
                            ProgramImageUrl = item.ProgramImage,
                            ProgramIsPay = item.ProgramPrice > 0,
                            ArticleDownloadNum = item.ArticleNum,
                            ArticleList = artlist?.ToBindableCollection(),
                            DownloadTotalSize = GetFormatSize(artlist.Sum(p => p.ArticleTotalBytes))
                        });
                    }
                }
            }
            //更新已下载文本
            SetDownloadedText(ProgramList.Count);
            IsExistsDownloadProgram = ProgramList.Count > 0;
        }

        /// <summary>
        /// 设置下载操作状态文本
        /// </summary>
        private void SetDownloadingOpText()
        {
            // Example: statuses 1, 2 and 4 leave one article that is neither paused nor failed,
            // giving 全部暂停. Statuses 2 and 4 give 全部开始, as does a null list.
            StartStopText = ArticleList?.Count(p => !new int[] { 2, 4 }.Contains(p.DownloadStatus)) > 0 ? "全部暂停" : "全部开始";
        }

        private void SetDownloadingText(int num)
        {
            // Downloading tab header. Example: 3 gives 下载中(3).
            DownloadingText = string.Format("下载中({0})", num);
        }

        private void SetDownloadedText(int num)
        {
            // Downloaded tab header. Example: 2 programs gives 已下载(2).
            DownloadedText = string.Format("已下载({0})", num);
        }
    }
}
