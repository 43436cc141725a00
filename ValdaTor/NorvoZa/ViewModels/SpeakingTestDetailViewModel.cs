/*
 * Runs a speaking test for one chapter, sentence by sentence. Each sentence is played from a
 * shared audio source, then recorded, scored by the review engine and unlocked in order; when all
 * are scored, the recordings are uploaded and one combined result is submitted. Scoring results
 * and time spent are kept in local storage under keys built from book, unit, chapter and sentence
 * ids, so reopening the page restores earlier progress. Playback is driven by setting
 * MediaPlayUrl, MediaPosition, IsPlay, IsPause and IsClose in a fixed order with short delays.
 * OnInitialize fills the list, RecordingHandle and RecordFinished bracket each recording, and
 * GenerationWork submits, clears stored data and leaves the page.
 */
using Caliburn.Micro;
using QuaroDor;
using QuaroDor.ReviewInfo;
using ValdaTor;
using RenraVex;
using NorvoZa.Models;
using RaldaVel;
using ReviewInfo;
using RalletraControl.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NorvoZa.ViewModels
{
    /// <summary>
    /// 课文跟读详情ViewModel
    /// </summary>
    public class SpeakingTestDetailViewModel:ViewModelBase
    {
        /// <summary>
        /// Seconds already spent on this chapter, read from storage in SetSentenceList;
        /// GenerationWork adds the time since createdTime to it.
        /// </summary>
        int usedTime = 0;
        /// <summary>
        /// Captured when the view model is built; the seconds since then are added to usedTime both
        /// when submitting and when saving time on leaving.
        /// </summary>
        readonly DateTime createdTime = DateTime.Now;

        /// <summary>
        /// 是否将用时保存在数据库
        /// </summary>
        bool isSaveTime = true;

        /// <summary>
        /// 单元Id
        /// </summary>
        public int ChapterId { set; get; }

        /// <summary>
        /// 课次Id
        /// </summary>
        public int UnitId { set; get; }

        /// <summary>
        /// 课本Id
        /// </summary>
        public int BookId { set; get; }

        /// <summary>
        /// 测试课次句子
        /// </summary>
        public List<SentenceInfo> TestSentenceList { set; get; }

        /// <summary>
        /// 是否可以生成作品
        /// </summary>
        bool isCanGenerationWork;
        /// <summary>
        /// 是否可以生成作品
        /// </summary>
        public bool IsCanGenerationWork
        {
            // True only when no sentence lacks a score; RecordingHandle sets it false while a
            // recording is in progress, and RecordFinished and SetSentenceList recompute it.
            get => isCanGenerationWork;
            set => Set(ref isCanGenerationWork, value);
        }

        /// <summary>
        /// 生成作品
        /// </summary>
        public async Task GenerationWork()
        {
            //先停止声音来源
            CloseAudio();

            //记录作品唯一码
            var fileCode = (int)DateTime.Now.DateTimeToUnixTime(false);

            // Paired with LoadingOperate(false) at the end, which both the success and the failure
            // branch reach.
            await LoadingOperate(true, "生成中...");

            //上传句子录音
            var voiceUrlList = await FileService.ServiceInstance.ListFileUpload(
                  2,
                  SentenceList.Select(p =>
                  {
                      // Each sentence's WAV recording is converted to MP3 in memory, and the
                      // stream is rewound so the upload reads from the start. Sentence ids must be
                      // unique, because ToDictionary throws on a duplicate upload path.
                      var mp3Stream = new System.IO.MemoryStream();
                      MediaOperate.OperateInstance.WavToMp3Stream(p.RecordPath + ".wav", mp3Stream);
                      mp3Stream.Seek(0, System.IO.SeekOrigin.Begin);
                      return new KeyValuePair<string, System.IO.Stream>(
                               $"book/zx/{DateTime.Now.Year}/{BookId}/{AppConfigDataInfo.UserId}_{p.SentenceId}_{fileCode}.mp3", mp3Stream);
                  })
                  .ToDictionary(x => x.Key, x => x.Value)
                  );

            //录音文件保存成功
            if (voiceUrlList?.Count == SentenceList.Count)
            {
                //上传成绩情况
                var sentenceResults = new List<SpeakScoreResultInfo>();
                // Totals are summed only over sentences that have a stored result under the same
                // key RecordFinished writes.
                double tAccuracy = 0, tFluency = 0, tIntegrity = 0, tScore = 0;
                // i pairs each sentence with the URL at the same position in voiceUrlList. It
                // advances even when a sentence is skipped, so later sentences keep their own URL.
                var i = 0; foreach (var item in SentenceList)
                {
                    var info = await GetContentInfo<ReviewResultDataInfo>($"Result_Spoken{BookId}{UnitId}{ChapterId}{item.SentenceId}");
                    // A sentence with no stored result adds nothing to the totals and gets no
                    // entry in sentenceResults.
                    if (info != null)
                    {
                        tScore += info.ResultInfo.TotalScore;
                        tAccuracy += info.ResultInfo.Pronunciation;
                        tFluency += info.ResultInfo.Fluency;
                        tIntegrity += info.ResultInfo.Integrity;
                        sentenceResults.Add(new SpeakScoreResultInfo
                        {
                            SentenceId = item.SentenceId,
                            SentenceEnglish = item.SentenceEnglish,
                            SentenceChinese = item.SentenceChinese,
                            Point = item.SentenceScore,
                            VoiceUrl = voiceUrlList[i],
                            DetailList = info.ResultInfo.WordList
                                       .Select(w =>
                                       {
                                           // Each scored word becomes a detail entry, with its
                                           // text normalized the same way GetTextOperateList
                                           // normalizes words for matching.
                                           return new SpeakScoreResultDetailInfo
                                           {
                                               Word = CommonHelper.ReplaceAssignFormatString(w.Word).Trim(),
                                               Score = (int)w.ScoreInfo.Overall.ChinaRound(),
                                           };
                                       })?.ToList(),
                        });
                    }
                    i++;
                }
                // Averages divide by the whole list, not by the number of results found, so a
                // missing result counts as zero. For example, 80 and 90 with a third missing gives
                // 170 / 3 = 56.67 before rounding.
                tScore /= SentenceList.Count;
                tAccuracy /= SentenceList.Count;
                tFluency /= SentenceList.Count;
                tIntegrity /= SentenceList.Count;
                var backData = await DataHandle<List<SpeakScoreUploadResponseInfo>>(() =>
                {
                    return CourseService.ServiceInstance.GetSpeakTestScoreUploadResultInfo(
                        new SpeakScoreUploadInfo
                        {
                            ResultList = new List<SpeakScoreResultDataInfo>
                            {
                                new SpeakScoreResultDataInfo
                                {
                                    // UsedTime is the stored time plus the time on this page. For
                                    // example, 120 seconds stored plus 45 spent now gives 165.
                                    BookId = BookId,
                                    UnitId = UnitId,
                                    ChapterId = ChapterId,
                                    UsedTime =usedTime +(int)(DateTime.Now-createdTime).TotalSeconds,
                                    Point=(int)tScore.ChinaRound(),
                                    Accuracy=(int)tAccuracy.ChinaRound(),
                                    Fluency=(int)tFluency.ChinaRound(),
                                    Integrity=(int)tIntegrity.ChinaRound(),
                                    FileCode=fileCode,
                                    Time=DateTime.Now.DateTimeToUnixTime(true),
                                    SentenceList=sentenceResults,
                                },
                            },
                        }
                        );
                }
                );
                // The list refresh, data clearing and navigation happen only when the server
                // returns at least one response. Otherwise the loading state just closes, with no
                // message.
                if (backData.Data?.Count > 0)
                {
                    // Only the first response supplies RecordId and Percent. isSaveTime is cleared
                    // after ClearData and before BackPage because BackPageOperate checks it; this
                    // keeps the time key that was just deleted from being written again when the
                    // page is left.
                    var info = backData.Data[0];

                    //刷新跟读列表页
                    await EventAggregator.PublishOnUIThreadAsync(new SpeakingTestTran
                    {
                        UnitId = UnitId,
                        ChapterId = ChapterId,
                        ChapterScore = (int)tScore.ChinaRound()
                    });

                    //清除数据
                    await ClearData();

                    //停止保存跟读时间
                    isSaveTime = false;

                    //返回上一页
                    await BackPage();

                    //刷新作品
                    await EventAggregator.PublishOnUIThreadAsync(new MainMessageTran
                    {
                        MessageType = MainMessageType.WorkDetail,
                        IsFinished = true,
                        Title = AppConfigDataInfo.UserName,
                        Id = info.RecordId,
                        WorkPercent=info.Percent,
                    });
                }
            }
            else
            {
                // Reached when the upload returns null or a different number of URLs than there
                // are sentences.
                NotifyInfo("生成作品失败,请稍后重试");
            }

            // Closes the loading state opened above.
            await LoadingOperate(false);
        }

        /// <summary>
        /// 是否显示描述提示
        /// </summary>
        bool isShowDescPrompt;
        /// <summary>
        /// 是否显示描述提示
        /// </summary>
        public bool IsShowDescPrompt
        {
            get => isShowDescPrompt;
            set => Set(ref isShowDescPrompt, value);
        }

        /// <summary>
        /// 是否是播放录音
        /// </summary>
        bool isPlayMyVoice=false;

        /// <summary>
        /// 播放或停止录音
        /// </summary>
        public async Task PlayRecordVoice(SentenceInfo info, SolnoroBaseEventArgs args)
        {
            // A null sentence is ignored. args.BoolValue picks between starting and stopping
            // playback of the user's own recording.
            if (info != null)
            {
                if (args.BoolValue)
                {
                    // Tells MediaPositionHandle to skip its end-point check, since positions now
                    // refer to the recording and not to the text audio.
                    isPlayMyVoice = true;

                    // Clearing the URL first makes the URL property change even when the same
                    // recording is played again.
                    MediaPlayUrl = null;

                    MediaPlayUrl = info.RecordPath + ".wav";

                    MediaPosition = 0;

                    // Gives the player time to load the new source before playback is requested.
                    await Task.Delay(250);

                    IsPlay = true;
                }
                else
                {
                    // Stopping uses the pause-style CloseAudio, which keeps the source loaded.
                    CloseAudio();
                }
            }
        }

        /// <summary>
        /// 录音完成
        /// </summary>
        /// <returns></returns>
        public async Task RecordFinished(SentenceInfo info)
        {
            // Only runs for a non-null sentence. It unmasks all sentences, scores the recording,
            // stores the result, unlocks the next sentence and recomputes whether a work can be
            // made.
            if (info != null)
            {
                //遮罩取消
                SentenceList.ForEach(p => p.IsMask = false);

                await LoadingOperate(true, "计算分值中...");

                var data = await ReviewManager.ReviewDataResult(ReviewType.Sentence, AppConfigDataInfo.ReviewEngine, AppConfigDataInfo.UserId.ToString(), CommonHelper.ReplaceAssignFormatString(info.SentenceEnglish), $"{info.RecordPath}.wav");

                // A missing engine result scores 0, which stays below the 60 threshold used for
                // auto-advance.
                info.SentenceScore = (int)(data?.ResultInfo?.TotalScore ?? 0);

                info.IsShowScore = true;
                info.PromptAudioType = info.SentenceScore >= 60 ? 1 : 2;
                info.PromptAudioType = 0;

                // Word colours come from the engine's per-word scores; a null word list leaves
                // every word uncoloured.
                info.OperateList = GetTextOperateList(info.SentenceEnglish, data?.ResultInfo?.WordList);

                // Stored under the key that SetSentenceList and GenerationWork read and ClearData
                // deletes.
                await SaveContentInfo<ReviewResultDataInfo>(data
                    , $"Result_Spoken{BookId}{UnitId}{ChapterId}{info.SentenceId}");

                await LoadingOperate(false);

                //启用下一个句子
                var nextSentence = SentenceList.FirstOrDefault(p => !p.IsEnableTest || !p.IsShowScore);
                if (nextSentence != null)
                {
                    nextSentence.IsEnableTest = true;
                }

                // Auto-advance happens only at 60 points or more. A lower score leaves the same
                // sentence selected so it can be recorded again.
                if (info.SentenceScore >= 60)
                {
                    //自动选择下一个句子
                    var nextIndex = SentenceList.FindIndex(p => p.SentenceId == info.SentenceId);
                    // Never advances from the last sentence or from a sentence no longer in the
                    // list.
                    if (nextIndex > -1 && nextIndex < SentenceList.Count - 1)
                    {
                        await SelectedSentence(SentenceList[nextIndex + 1]);
                    }
                }

                //检测是否可以生成作品
                IsCanGenerationWork = SentenceList.FirstOrDefault(p => !p.IsEnableTest || !p.IsShowScore) == null;
            }
        }

        /// <summary>
        /// 录音中
        /// </summary>
        /// <returns></returns>
        public void RecordingHandle(SentenceInfo info)
        {
            //关掉播放录音
            CloseAudio(true);

            // Masks every sentence except the one being recorded. SelectedSentence refuses masked
            // sentences, and RecordFinished lifts the mask.
            if (info != null)
            {
                //遮罩
                SentenceList.ForEach(p => p.IsMask = p.SentenceId == info.SentenceId ? false : true);

                // Generation stays off until RecordFinished recomputes it after scoring.
                IsCanGenerationWork = false;
            }
        }

        /// <summary>
        /// 播放或停止句子
        /// </summary>
        public async Task PlayVoice(SentenceInfo info, SolnoroBaseEventArgs args)
        {
            if (info != null)
            {
                // Starting stops any current audio, then selects the sentence, which seeks to its
                // start and plays. Stopping only pauses.
                if (args.BoolValue)
                {
                    CloseAudio();

                    await SelectedSentence(info);
                }
                else
                {
                    IsPause = true;
                }
            }
        }

        /// <summary>
        /// 选择句子
        /// </summary>
        public async Task SelectedSentence(SentenceInfo info)
        {
            // Any selection returns to text-audio mode, so MediaPositionHandle checks sentence end
            // points again.
            isPlayMyVoice = false;
            // Only an enabled, unmasked sentence can be selected; null, disabled or masked input
            // leaves the selection unchanged.
            if (info?.IsEnableTest == true)
            {
                if (info?.IsMask != true)
                {
                    // Clears the highlight and play flag on every sentence, so only the chosen one
                    // stays highlighted.
                    SentenceList.ForEach(p =>
                    {
                        p.IsPlay = false;
                        p.IsSelectedSentence = false;
                        p.SelectedBackground = "Transparent";
                    });
                    info.IsPlay = true;
                    info.IsSelectedSentence = true;
                    info.SelectedBackground = "#0B0088FF";

                    //播放状态
                    if (IsPlay)//正在播放中
                    {
                        // While already playing, the position jumps only when a different sentence
                        // is chosen; choosing the playing sentence leaves it running.
                        if (info.SentenceId != CurrentPlaySentence?.SentenceId)
                        {
                            MediaPosition = info.SentenceStartPoint;
                        }
                    }
                    else if (IsPause)//暂停中
                    {
                        // Setting -1 first makes the position change even if it already equals the
                        // start point.
                        MediaPosition = -1;
                        MediaPosition = info.SentenceStartPoint;
                        await Task.Delay(250);
                        IsPlay = true;
                    }
                    else//没有播放，属于第一次播放
                    {
                        // On the first play the source is loaded, then there is a 300 ms wait
                        // before seeking and another 250 ms before playing.
                        MediaPlayUrl = info.SentencePlayUrl;

                        await Task.Delay(300);

                        MediaPosition = -1;
                        MediaPosition = info.SentenceStartPoint;

                        await Task.Delay(250);
                        IsPlay = true;
                    }

                    // Stored so MediaPositionHandle can tell whether the last sentence is playing.
                    CurrentSentenceSelectedIndex = SentenceList.FindIndex(p => p.SentenceId == info.SentenceId);

                    CurrentPlaySentence = info;
                }
            }
        }

        /// <summary>
        /// 改变当前课文位置,
        /// args.DoubleValue=-1:表示不处理媒体播放位置
        /// </summary>
        public void MediaPositionHandle(SolnoroBaseEventArgs args)
        {
            // BoolValue true signals that playback ended or closed, and resets the audio state.
            // Otherwise DoubleValue carries the current position.
            if (args != null)
            {
                //是否关闭事件产生
                if (args.BoolValue)
                {
                    CloseAudio();
                }
                else
                {
                    // Skipped while the user's own recording plays, because its positions don't
                    // match the sentence end points.
                    if (!isPlayMyVoice)
                    {
                        //控制停止播放
                        if (args.DoubleValue >= CurrentPlaySentence?.SentenceEndPoint && IsPlay)
                        {
                            // Pauses at a sentence's end point except on the last sentence, which
                            // this handler doesn't pause. With three sentences, index 2 is not
                            // below 2, so nothing happens.
                            if(CurrentSentenceSelectedIndex < SentenceList.Count - 1)
                            {
                                IsPause = true;
                                CurrentPlaySentence.IsPlay = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Leaving the page fully closes the player and clears the source, rather than only
        /// pausing, and keeps the time spent unless the work was made.
        /// </summary>
        protected override async Task BackPageOperate()
        {
            //停止播放
            CloseAudio(true);

            // Saves stored plus elapsed seconds. For example, 30 stored and 90 on the page gives
            // 120, which SetSentenceList reads back next time.
            if (isSaveTime)
                await SaveContentInfo(usedTime + (int)(DateTime.Now - createdTime).TotalSeconds, $"SpokenTime{BookId}{UnitId}{ChapterId}");

            await base.BackPageOperate();
        }

        /// <summary>
        /// 打开描述提示
        /// </summary>
        public void SpeaktingTestDesc() => IsShowDescPrompt = true;

        /// <summary>
        /// 关闭描述提示
        /// </summary>
        public void ClosePrompt() => IsShowDescPrompt = false;

        protected override Task OnInitialize()
        {
            // SetSentenceList is async void, so initialization doesn't wait for it; the list fills
            // after base initialization returns.
            SetSentenceList();
            return base.OnInitialize();
        }

        /// <summary>
        /// 清除数据
        /// </summary>
        /// <returns></returns>
        async Task ClearData()
        {
            // Removes the time key, each sentence's stored result and each WAV recording, so a
            // later visit starts with nothing scored.
            await DeleteContentData($"SpokenTime{BookId}{UnitId}{ChapterId}");

            foreach (var item in SentenceList)
            {
                await DeleteContentData($"Result_Spoken{BookId}{UnitId}{ChapterId}{item.SentenceId}");

                // A recording that can't be deleted doesn't stop the rest from being cleared.
                try
                {
                    System.IO.File.Delete(item.RecordPath + ".wav");
                }
                catch (Exception)
                {
                }
            }
        }


        /// <summary>
        /// 媒体播放url
        /// </summary>
        string mediaPlayUrl;
        /// <summary>
        /// 媒体播放url
        /// </summary>
        public string MediaPlayUrl
        {
            get => mediaPlayUrl;
            set => Set(ref mediaPlayUrl, value);
        }

        /// <summary>
        /// 媒体播放位置
        /// </summary>
        double mediaPosition;
        /// <summary>
        /// 媒体播放位置
        /// </summary>
        public double MediaPosition
        {
            get => mediaPosition;
            set => Set(ref mediaPosition, value);
        }

        /// <summary>
        /// 关闭播放
        /// </summary>
        /// <param name="isClose">是否关闭音频</param>
        public void CloseAudio(bool isClose = false)
        {
            // With isClose, the player is told to close and its source is emptied. Otherwise
            // IsPause is set to true and then back to false below.
            if (isClose)
            {
                IsClose = true;
                MediaPlayUrl = "";
            }
            else
            {
                IsPause = true;
            }

            // Both flags end false, so the next SelectedSentence takes its first-play branch and
            // reloads the source.
            IsPause = false;
            IsPlay = false;

            // Setting IsPlayRecordFinished to true then back to false sends a one-time signal that
            // playback of the recording ended, and leaves the flag ready for the next time.
            if (CurrentPlaySentence != null)
            {
                //如果在播放中，关闭它
                CurrentPlaySentence.IsPlay = false;

                //通知跟读录音回放结束
                CurrentPlaySentence.IsPlayRecordFinished = true;
                CurrentPlaySentence.IsPlayRecordFinished = false;
            }
        }

        /// <summary>
        /// 是否关闭播放，通知页面
        /// </summary>
        bool isClose;
        /// <summary>
        /// 是否关闭播放，通知页面
        /// </summary>
        public bool IsClose
        {
            get => isClose;
            set => Set(ref isClose, value);
        }

        /// <summary>
        /// 获取句子操作信息列表
        /// </summary>
        /// <param name="sen"></param>
        /// <returns></returns>
        List<TextOperateInfo> GetTextOperateList(string sen, List<ReviewWordInfo> wordList)
        {
            // Splits a sentence into display tokens, colouring each word by its engine score; an
            // empty sentence gives null.
            if (String.IsNullOrEmpty(sen))
            {
                return null;
            }

            var matchedWords = new List<string>();

            // Splitting on single spaces keeps empty entries, which are filtered out below.
            var arr = CommonHelper.ReplaceAssignFormatString(sen, suportHyphen: true).Split(new string[] { " " }, StringSplitOptions.None);
            if (arr == null)
            {
                return null;
            }

            // matchedWords counts how many times each word has already been matched, so a
            // repeated word takes the next matching scored entry. In "the cat and the dog", the
            // second "the" uses the second scored "the".
            var operateList = arr.Where(p=>!String.IsNullOrEmpty(p)).Select((p, index) =>
            {
                //判断是否是单词
                var isLetter = CommonHelper.ValidateEnglishLetter(p);

                //出现次数
                var count = matchedWords.Count(w => w == p.Trim().ToLower());

                // Matches tokens to scored words case-insensitively, after the same normalization
                // on both sides.
                var scoredWords = wordList?.Where(w => CommonHelper.ReplaceAssignFormatString(w.Word).Trim().ToLower() == p.Trim().ToLower());
                // A token is counted only when at least one scored word matches it, so unmatched
                // words don't shift the count.
                if (scoredWords != null && scoredWords.Count() > 0)
                {
                    matchedWords.Add(p.Trim().ToLower());
                }

                // The colour is green when the matching scored occurrence has an overall score of
                // 60 or more, and red when it is lower or has no match. It is empty when there are
                // no word scores or the token isn't a word. For example, a word scored 45 is red.
                return new TextOperateInfo
                {
                    Text = p,
                    TextColor = wordList != null && isLetter ? scoredWords?.ElementAtOrDefault(count)?.ScoreInfo?.Overall >= 60 ? "#FF0BA95C" : "#FFFF3300" : "",
                };
            })?.ToList();
            if (operateList == null)
            {
                return null;
            }

            return operateList.ToList();
        }


        /// <summary>
        /// 初始化句子数据
        /// </summary>
        async void SetSentenceList()
        {
            // Runs only when TestSentenceList has items. After building the list, it allows
            // generation if every sentence has a stored result, reads the saved time, and selects
            // the last enabled sentence, which starts playback.
            if (TestSentenceList?.Count > 0)
            {
                // An existing collection is reused and the items are appended to it.
                if (SentenceList == null)
                {
                    SentenceList = new BindableCollection<SentenceInfo>();
                }

                //等待其他初始化操作
                await Task.Delay(200);

                // Items are added in order, so SentenceList[i - 1] is always the sentence before
                // the current one.
                var i = 0; foreach (var item in TestSentenceList)
                {
                    var info = await GetContentInfo<ReviewResultDataInfo>($"Result_Spoken{BookId}{UnitId}{ChapterId}{item.SentenceId}");
                    item.IsPlay = false;
                    item.SelectedBackground = "Transparent";
                    // The path has no extension; ".wav" is added wherever the recording is read,
                    // scored, uploaded or deleted.
                    item.RecordPath = $@"{AppConfigDataInfo.GetSpokenTestRecordPath()}\Spoken{BookId}{UnitId}{ChapterId}{item.SentenceId}";
                    // A sentence counts as scored when a stored engine result exists for it.
                    item.IsShowScore = info?.ResultInfo != null;
                    item.SentenceScore = (int)(info?.ResultInfo?.TotalScore ?? 0);
                    // A sentence is enabled only if it is first or the one before it is scored.
                    // With A scored and B not, A and B are enabled and C is not.
                    item.IsEnableTest = i == 0 || SentenceList[i - 1].IsShowScore;
                    item.OperateList = GetTextOperateList(item.SentenceEnglish, info?.ResultInfo?.WordList);

                    SentenceList.Add(item);

                    i++;
                }

                //检测是否可以生成作品
                IsCanGenerationWork = SentenceList.FirstOrDefault(p => !p.IsShowScore) == null;

                //获取花费时间
                usedTime = await GetContentInfo<int>($"SpokenTime{BookId}{UnitId}{ChapterId}");

                //默认选择最后一个句子
                await SelectedSentence(SentenceList.LastOrDefault(p => p.IsEnableTest));
            }
        }


        /// <summary>
        /// 当前播放句子
        /// </summary>
        SentenceInfo currentPlaySentence;
        /// <summary>
        /// 当前播放句子
        /// </summary>
        public SentenceInfo CurrentPlaySentence
        {
            get => currentPlaySentence;
            set => Set(ref currentPlaySentence, value);
        }

        /// <summary>
        /// 是否是暂停
        /// </summary>
        bool isPause;
        /// <summary>
        /// 是否是暂停
        /// </summary>
        public bool IsPause
        {
            // IsPause and IsPlay are both reset to false by CloseAudio. SelectedSentence uses them
            // to choose between seeking, resuming and a first load.
            get => isPause;
            set => Set(ref isPause, value);
        }

        /// <summary>
        /// 是否是播放
        /// </summary>
        bool isPlay;
        /// <summary>
        /// 是否是播放
        /// </summary>
        public bool IsPlay
        {
            get => isPlay;
            set => Set(ref isPlay, value);
        }

        /// <summary>
        /// 当前选择句子位置
        /// </summary>
        int currentSentenceSelectedIndex;
        /// <summary>
        /// 当前选择句子位置
        /// </summary>
        public int CurrentSentenceSelectedIndex
        {
            // Index of the selected sentence, or -1 if it is no longer in the list.
            get => currentSentenceSelectedIndex;
            set => Set(ref currentSentenceSelectedIndex, value);
        }

        /// <summary>
        /// 句子列表
        /// </summary>
        BindableCollection<SentenceInfo> sentenceList;
        /// <summary>
        /// 句子列表
        /// </summary>
        public BindableCollection<SentenceInfo> SentenceList
        {
            get => sentenceList;
            set => Set(ref sentenceList, value);
        }
    }
}
