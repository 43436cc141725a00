/*
 * Drives CourseService.ServiceInstance against the HTTP server of ApiServerFixture, covering grade
 * and book lists, listening, speaking and reciting units, logged scores, works, dynamics,
 * rankings, praises, comments and the sign and token failure paths. Each test begins with
 * fx.NewUser(), and the calls after it act for that user, as the per-user scores and praise checks
 * show; calling it again switches the acting user, which is how one test plays two people. The
 * class is in the "server" collection, so xUnit runs its tests one at a time with the other
 * members of that collection, which matters because the services are shared singletons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RaldaVel;
using RalletraControl.DataBase;
using RenraVex;
using RenraVex.Tables;
using Xunit;

namespace NorvoZa.Tests
{
    /// <summary>CourseService's jobs, through the stand-in server.</summary>
    [Collection("server")]
    public class CourseServiceTests
    {
        /// <summary>
        /// The server fixture that xUnit injects for the "server" collection; it supplies Url,
        /// Http, NewUser, LogIn and TestCall.
        /// </summary>
        private readonly ApiServerFixture fx;
        /// <summary>
        /// Expression-bodied, so each use reads the singleton afresh; the tests keep no copy of it.
        /// </summary>
        private static CourseService Course => CourseService.ServiceInstance;

        public CourseServiceTests(ApiServerFixture fx) => this.fx = fx;

        /// <summary>Milliseconds of a PCM WAV: data size over byte rate.</summary>
        private static int WavMs(byte[] wav) => (int)(BitConverter.ToInt32(wav, 40) * 1000L / BitConverter.ToInt32(wav, 28));

        [Fact]
        public async Task GradesBooksUnitsAndChaptersForListeningSpeakingAndReciting()
        {
            await fx.NewUser();
            // The same three grades are counted again at the end of the token test.
            Assert.Equal(new[] { 7, 8, 9 }, (await Course.GetGradeList()).Data.Select(g => g.GradeId));
            // Grade 7 has one group holding one book; Assert.Single checks each count and returns
            // the single item.
            var book = Assert.Single(Assert.Single((await Course.GetCourseList(7)).Data).CourseList);
            Assert.Empty((await Course.GetCourseList(9)).Data);

            // With arguments 2 and 1 the reply holds one unit and a PageCount of 2, so the book's
            // two units are split one per page.
            var page2 = await Course.GetCourseListenUnitList(book.CourseId, 2, 1);
            Assert.Equal(2, page2.PageCount);
            Assert.Equal("Unit 2 My family", Assert.Single(page2.Data.UnitList).UnitName);
            var chapter = (await Course.GetCourseListenUnitList(book.CourseId, 1)).Data.UnitList[0].ChapterList[0];
            var listen = (await Course.GetChapterListenInfo(chapter.ChapterId)).Data;
            // The start points are doubles, so the int literals 3000 and 6200 widen to match
            // 500.0.
            Assert.Equal(new[] { 500.0, 3000, 6200 }, listen.ContentList.Select(c => c.SentenceStartPoint));
            Assert.Equal("I'm fine, thanks.", listen.ContentList[2].SentenceEnglish);
            Assert.StartsWith(fx.Url, listen.AudioPlayUrl);
            // The audio is fetched over plain HTTP and its length taken from the WAV header; the
            // expected 8400 is written as 7900 + 500, the first sentence starting at 500.
            Assert.Equal(7900 + 500, WavMs(await fx.Http.GetByteArrayAsync(listen.AudioPlayUrl)));
            // Reading the chapter's listening info counts one hit, so the list fetched afterwards
            // shows Hits one higher than the first read.
            Assert.Equal(chapter.Hits + 1, (await Course.GetCourseListenUnitList(book.CourseId, 1)).Data.UnitList[0].ChapterList[0].Hits);

            var speakChapter = (await Course.GetCourseSpeakingUnitList(book.CourseId, 1)).Data.UnitList[0].ChapterList[0];
            // A new user's speaking chapter reports a Score of -1.
            Assert.Equal(-1, speakChapter.Score);
            var sentences = (await Course.GetChapterSpeakingInfo(speakChapter.ChapterId)).Data;
            // Sentence 2 spans 3000 to 5800, starting where the second listening sentence starts.
            Assert.Equal(new[] { (3000, 5800) }, sentences.Where(s => s.SentenceId == 2).Select(s => (s.StartTime, s.EndTime)));
            // Speaking sentences point at the same audio URL as the listening view.
            Assert.Equal(listen.AudioPlayUrl, sentences[0].VoiceUrl);

            Assert.NotEmpty((await Course.GetCourseReciteLessonUnitList(book.CourseId, 1)).Data.UnitList);
            Assert.NotEmpty((await Course.GetCourseReciteSentenceUnitList(book.CourseId, 1)).Data.UnitList);
            Assert.Equal("Good morning, Alice!", (await Course.GetCourseReciteLessonInfoList(chapter.ChapterId)).Data[0].FormSentenceEN);
            Assert.Equal("早上好，爱丽丝！", (await Course.GetCourseReciteSentenceInfoList(chapter.ChapterId)).Data[0].SpellSentenceCN);
            // An unknown chapter id comes back as a reply with null Data, not as an exception.
            Assert.Null((await Course.GetChapterListenInfo(99)).Data);
        }

        /// <summary>
        /// Builds one upload for book 101, unit 1011, chapter 10111 with a single sentence and a
        /// single word, every score field set to the given point.
        /// </summary>
        private static SpeakScoreUploadInfo Score(int point) => new SpeakScoreUploadInfo
        {
            ResultList = new List<SpeakScoreResultDataInfo>
            {
                new SpeakScoreResultDataInfo
                {
                    BookId = 101, UnitId = 1011, ChapterId = 10111, Point = point, Accuracy = point, Fluency = point, Integrity = point, UsedTime = 30,
                    SentenceList = new List<SpeakScoreResultInfo>
                    {
                        new SpeakScoreResultInfo { SentenceId = 1, SentenceEnglish = "Good morning, Alice!", Point = point, DetailList = new List<SpeakScoreResultDetailInfo> { new SpeakScoreResultDetailInfo { Word = "Good", Score = point } } },
                    },
                },
            },
        };

        [Fact]
        public async Task LogsAndScoresShowInUnitsWorksDynamicsAndRankAndAWorkIsPraisedOnce()
        {
            await fx.NewUser();
            // The first user uploads a 70 and keeps only its record id; the second NewUser makes a
            // new acting user, so otherRecord belongs to someone else and can be praised below.
            var otherRecord = (await Course.GetSpeakTestScoreUploadResultInfo(Score(70))).Data[0].RecordId;
            await fx.NewUser();

            Assert.True(await Course.SubmitCourseReciteLessonLog(new List<ReciteLessonLogInfo> { new ReciteLessonLogInfo { BookId = 101, UnitId = 1011, ChapterId = 10111, Score = 85 } }));
            Assert.True(await Course.SubmitCourseReciteSentenceLog(new List<ReciteSentenceLogInfo> { new ReciteSentenceLogInfo { BookId = 101, UnitId = 1011, ChapterId = 10111, Score = 60 } }));
            // A log for chapter 99 with no book or unit is refused, and the submit method reports
            // that as false instead of throwing.
            Assert.False(await Course.SubmitCourseReciteLessonLog(new List<ReciteLessonLogInfo> { new ReciteLessonLogInfo { ChapterId = 99 } }));
            Assert.Equal(85, (await Course.GetCourseReciteLessonUnitList(101, 1)).Data.UnitList[0].ChapterList[0].Score);
            Assert.Equal(60, (await Course.GetCourseReciteSentenceUnitList(101, 1)).Data.UnitList[0].ChapterList[0].Score);

            var upload = Assert.Single((await Course.GetSpeakTestScoreUploadResultInfo(Score(90))).Data);
            // With two uploads on the chapter, the other user's 70 and this 90, Percent comes back
            // as 50.
            Assert.Equal(50, upload.Percent);
            var spoken = (await Course.GetCourseSpeakingUnitList(101, 1)).Data;
            Assert.Equal(90, spoken.UnitList[0].ChapterList[0].Score);
            // This upload heads the unit list's DynamicList.
            Assert.Equal(upload.RecordId, spoken.DynamicList[0].RecordId);

            var work = Assert.Single((await Course.GetMyCourseWorkInfoList(1)).Data);
            Assert.Equal((upload.RecordId, 90, "Section A Greetings"), (work.RecordId, work.Score, work.ChapterName));
            // Dynamics list this user's newer record before the other user's earlier one.
            Assert.Equal(new[] { upload.RecordId, otherRecord }, (await Course.GetCourseDynamicInfoList(1)).Data.Take(2).Select(d => d.RecordId));
            var rank = (await Course.GetChapterSpeakingRankInfo(101, 10111)).Data;
            // The rank list puts the 90 before the 70, and MyRank gives the acting user rank 1.
            Assert.Equal(new[] { upload.RecordId, otherRecord }, rank.RankList.Take(2).Select(r => r.RecordId));
            Assert.Equal(1, rank.MyRank.Rank);

            // A record is praised once per user: the same user's second praise returns false.
            Assert.True(await Course.PraiseRecordRequestSubmit(otherRecord));
            Assert.False(await Course.PraiseRecordRequestSubmit(otherRecord));
            var detail = (await Course.GetRecordScoreDetailInfo(otherRecord)).Data;
            // Point 70, one praise, and IsPraised 1 because the acting user gave that praise.
            Assert.Equal((70, 1, 1), (detail.Point, detail.PraiseNum, detail.IsPraised));
            // The word sent in Score(70) comes back as EnglishWord in the record detail.
            Assert.Equal("Good", detail.TestResult[0].Detail[0].EnglishWord);
        }

        [Fact]
        public async Task CommentsAreWrittenListedRepliedPraisedAndDeleted()
        {
            var (_, writer) = await fx.NewUser();
            // The value returned by the upload is used as the attachment's FilePath and is read
            // back unchanged as FileUrl in the list.
            var image = await FileService.ServiceInstance.FileUpload(1, "comment/2024/05/1_10111_1_abcd.jpg", new MemoryStream(new byte[] { 1, 2, 3 }));
            var written = (await Course.WriteCommentRequestSubmit(new CommentRequestInfo
            {
                CommentTarget = 10111, CommentType = 1, Content = "A nice lesson",
                AttachmentList = new List<CommentRequestAttachInfo> { new CommentRequestAttachInfo { FilePath = image, ContentFlag = 2, Extension = "jpg" } },
            })).Data;
            var listed = Assert.Single((await Course.GetCourseCommentList(10111, 1, 1)).Data);
            Assert.Equal((written.CommentId, "A nice lesson", image), (listed.CommentId, listed.Content, listed.Attachments[0].FileUrl));

            // A reply to the comment itself, with an empty second argument and no reply id,
            // carries no TouserName.
            var hostReply = (await Course.ReplyCommentRequestSubmit(written.CommentId, "", "Thank you")).Data;
            Assert.Null(hostReply.TouserName);
            await fx.NewUser();
            // A second user answering the host reply's id gets TouserName set to the nickname on
            // that host reply.
            var reply = (await Course.ReplyCommentRequestSubmit(written.CommentId, "", "Me too", hostReply.ReplyId, false)).Data;
            Assert.Equal(hostReply.NickName, reply.TouserName);
            // The method returns an int: 1 on the first call and 2 on a repeat by the same user,
            // while the detail below still shows one praise.
            Assert.Equal(1, await Course.PraiseCommentRequestSubmit(written.CommentId));
            Assert.Equal(2, await Course.PraiseCommentRequestSubmit(written.CommentId));
            var detail = (await Course.GetCourseCommentDetailInfo(written.CommentId)).Data;
            // Two replies, one praise, and IsPraise 1 for the acting user.
            Assert.Equal((2, 1, 1), (detail.ReplyList.Count, detail.PraiseCount, detail.IsPraise));

            // The second user did not write the comment, so deleting it returns false.
            Assert.False(await Course.DeleteCommentInfo(written.CommentId));
            // Logs back in as the writer, with the password NewUser gave that account.
            await fx.LogIn(writer, "secret1");
            // A gateway's HTML page in place of the reply deletes nothing.
            await fx.TestCall("/test/gateway-page");
            // Only this delete meets the HTML page; the next one gets a normal reply and removes
            // the comment, after which neither the list nor the detail finds it.
            Assert.False(await Course.DeleteCommentInfo(written.CommentId));
            Assert.True(await Course.DeleteCommentInfo(written.CommentId));
            Assert.Empty((await Course.GetCourseCommentList(10111, 1, 1)).Data);
            Assert.Null((await Course.GetCourseCommentDetailInfo(written.CommentId)).Data);

            // ProgramId links the chapter to the separate program comment calls used below.
            var programId = (await Course.GetChapterListenInfo(10111)).Data.ProgramId;
            var programComment = (await Course.WriteCommentContent(new ProgramCommentContentPara { ProgramId = programId, CommentContent = "Clear voice" })).Data;
            Assert.Equal(programComment.CommentId, Assert.Single((await Course.GetProgramCommentList(programId, 1)).Data).CommentId);
            // PointPraiseInfo returns the server's message text: success on the first praise,
            // already praised on a repeat.
            Assert.Equal("点赞成功", await Course.PointPraiseInfo(1, programComment.CommentId));
            Assert.Equal("已经赞过了", await Course.PointPraiseInfo(1, programComment.CommentId));
            // CommentCount is read after the lesson comment was deleted and the one program
            // comment was written.
            Assert.Equal(1, (await Course.GetChapterListenInfo(10111)).Data.CommentCount);
        }

        [Fact]
        public async Task AWrongSignOrTokenTakesThe401PathAndAnExpiredTokenIsRenewed()
        {
            var (uid, _) = await fx.NewUser();
            // Reads the user's key and token from the app database and decrypts them with the User
            // encryption type.
            async Task<(string Key, string Token)> Stored()
            {
                var user = await AppDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == uid);
                return (QuaroDor.Common.DecryptString(QuaroDor.EncryptionType.User, user.UserKey, false), QuaroDor.Common.DecryptString(QuaroDor.EncryptionType.User, user.UserToken, false));
            }
            var (key, token) = await Stored();

            // A wrong key with a valid token makes calls answer "401", returned as a reply with
            // null Data rather than an exception.
            UserService.ServiceInstance.SetRequestCorrelationParamter(uid, "wrong-key", token);
            var res = await Course.GetGradeList();
            Assert.Equal(("401", null), (res.Code, res.Data));
            // Bool-returning calls report the 401 as false, and PraiseCommentRequestSubmit as 0.
            Assert.False(await Course.SubmitCourseReciteLessonLog(new List<ReciteLessonLogInfo> { new ReciteLessonLogInfo { ChapterId = 10111 } }));
            UserService.ServiceInstance.SetRequestCorrelationParamter(uid, key, "wrong-token");
            Assert.Equal("401", (await Course.GetMyCourseWorkInfoList(1)).Code);
            Assert.Equal(0, await Course.PraiseCommentRequestSubmit(1));
            // Setting the stored key and token again makes calls succeed once more.
            UserService.ServiceInstance.SetRequestCorrelationParamter(uid, key, token);
            Assert.Equal("200", (await Course.GetGradeList()).Code);

            // The server marks the token expired: the next call answers 50004 with null Data,
            // after which the stored key and token both differ from before and the following call
            // returns the grades again.
            await fx.TestCall($"/test/users/{uid}/expire-token");
            res = await Course.GetGradeList();
            Assert.Equal(("50004", null), (res.Code, res.Data));
            var renewed = await Stored();
            Assert.NotEqual(key, renewed.Key);
            Assert.NotEqual(token, renewed.Token);
            Assert.Equal(3, (await Course.GetGradeList()).Data.Count);
        }
    }
}
