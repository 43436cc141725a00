/*
 * Shows a chapter's speaking ranking: the ranked works, the user's own rank, the time used and the
 * number of participants, all loaded on initialize. Praise state is kept per work in stored
 * content under the key SpeakRankPraiseTime_{UserId}_{RecordId}. WorksPraise writes the current
 * Unix time there, and LoadRankDetailInfo reads it back to decide whether each entry can be
 * praised again. The view actions publish messages that open a work's detail page.
 */
using Caliburn.Micro;
using ValdaTor;
using RenraVex;
using NorvoZa.Models;
using RaldaVel;
using RalletraControl.Common;
using System;
using System.Threading.Tasks;

namespace NorvoZa.ViewModels
{
    public class SpeakingTestRankViewModel : ViewModelBase
    {
        public int ChapterId { get; set; }

        BindableCollection<SpeakRankUserInfoEx> rankList;

        public BindableCollection<SpeakRankUserInfoEx> RankList
        {
            get { return rankList; }
            set { Set(ref rankList, value); }
        }

        /// <summary>
        /// 我的排行
        /// </summary>
        SpeakRankUserInfoEx myRankInfo;

        public SpeakRankUserInfoEx MyRankInfo
        {
            get { return myRankInfo; }
            set { Set(ref myRankInfo, value); }
        }

        /// <summary>
        /// 完成时间
        /// </summary>
        string useTimeText;

        public string UseTimeText
        {
            get { return useTimeText; }
            set { Set(ref useTimeText, value); }
        }

        /// <summary>
        /// 答题人数
        /// </summary>
        int answerTopicNum;

        public int AnswerTopicNum
        {
            get { return answerTopicNum; }
            set { Set(ref answerTopicNum, value); }
        }

        /// <summary>
        /// 章节名称
        /// </summary>
        string chapterName;

        public string ChapterName
        {
            get { return chapterName; }
            set { Set(ref chapterName, value); }
        }

        /// <summary>
        /// 作品点赞
        /// </summary>
        public async Task WorksPraise(SpeakRankUserInfoEx info)
        {
            if (info != null)
            {
                // Only a successful submit raises the count locally, clears IsPraise and saves the
                // praise time; a failure changes nothing except the notice shown.
                var isPraised = await CourseService.ServiceInstance.PraiseRecordRequestSubmit(info.RankInfo.RecordId);
                if (isPraised)
                {
                    info.PraiseNum += 1;
                    info.IsPraise = false;
                    await SaveContentInfo(CommonExtension.DateTimeToUnixTime(DateTime.Now), $"SpeakRankPraiseTime_{info.RankInfo.UserId}_{info.RankInfo.RecordId}");
                    NotifyInfo("点赞成功");
                }
                else
                    NotifyInfo("点赞失败,请重试");
            }
        }

        /// <summary>
        ///查看用户作品
        /// </summary>
        public async Task ViewUserWork(SpeakRankUserInfoEx info)
        {
            if (info != null)
            {
                await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran()
                {
                    MessageType = MainMessageType.WorkDetail,
                    Title = info.RankInfo.UserName,
                    Id = info.RankInfo.RecordId
                });
            }
        }

        public async Task ViewMyWork()
        {
            if (MyRankInfo != null)
            {
                // Unlike ViewUserWork, the user's own work is opened with IsFinished set.
                await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran()
                {
                    MessageType = MainMessageType.WorkDetail,
                    IsFinished = true,
                    Title = MyRankInfo.RankInfo.UserName,
                    Id = MyRankInfo.RankInfo.RecordId
                });
            }
        }

        protected override Task OnInitialize()
        {
            return LoadingDataOperateInfo(LoadRankDetailInfo());
        }

        async Task LoadRankDetailInfo()
        {
            var dataInfo = await DataHandle(async () =>
              {
                  return await CourseService.ServiceInstance.GetChapterSpeakingRankInfo(AppConfigDataInfo.CourseId, ChapterId);
              });

            if (dataInfo.Data != null)
            {
                // UsedTime is in seconds, and hours are shown only when non-zero. Example: 3725
                // gives 01时02分05秒, and 125 gives 02分05秒.
                var ts = TimeSpan.FromSeconds(dataInfo.Data.UsedTime);
                ChapterName = dataInfo.Data.ChapterTitle;
                AnswerTopicNum = dataInfo.Data.PeopleNum;
                UseTimeText = ts.Hours > 0 ? string.Format("{0:D2}时{1:D2}分{2:D2}秒", ts.Hours, ts.Minutes, ts.Seconds)
                    : string.Format("{0:D2}分{1:D2}秒", ts.Minutes, ts.Seconds);

                // Ranks up to 50 are shown as the number; above that, the text "未上榜" is shown
                // instead.
                MyRankInfo = new SpeakRankUserInfoEx()
                {
                    RankInfo = dataInfo.Data.MyRank,
                    RankNo = dataInfo.Data.MyRank.Rank <= 50 ? dataInfo.Data.MyRank.Rank.ToString() : "未上榜",
                };

                // The list is created once, and entries are then appended to it.
                if (RankList == null)
                    RankList = new BindableCollection<SpeakRankUserInfoEx>();

                // i numbers the entries from 1 in the order the server returns them; the first
                // three also get the rank1 to rank3 images.
                int i = 1;
                foreach (var item in dataInfo.Data.RankList)
                {
                    // A stored time of 0 means praise is allowed; otherwise it is allowed again
                    // only once more than one day has passed. Example: a praise 30 hours ago gives
                    // 1.25 days, so IsPraise is true; a praise 20 hours ago gives false.
                    var times = await GetContentInfo<long>($"SpeakRankPraiseTime_{item.UserId}_{item.RecordId}");
                    RankList.Add(new SpeakRankUserInfoEx()
                    {
                        RankInfo = item,
                        PraiseNum = item.PraiseNum,
                        IsPraise = times == 0 ? true : (DateTime.Now - times.UnixTimeToDataTime()).TotalDays > 1,
                        RankNo = i.ToString(),
                        IsShowRankImg = i < 4,
                        RankImg = i < 4 ? $"/NorvoZa;component/Images/rank{i}.png" : null
                    });
                    i++;
                }
            }
        }
    }
}
