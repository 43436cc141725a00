/*
 * Wraps the remote course, recitation, speaking, listening and comment endpoints as async methods
 * on one shared instance. Each request method packs its arguments into a JObject, or passes a
 * typed parameter object, together with a server method name to ServiceBase.GetDataResult. That
 * call signs and posts the request and maps the reply into a DataResponse. Methods that return
 * bool, int or string reduce that reply to a test on Code "200", a single field or a message text.
 * A null reply therefore becomes false, 0 or null. No state is kept here beyond what ServiceBase
 * and ServiceReqInfo hold.
 */
using RenraVex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalletraControl.DataBase;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenraVex.Tables;

namespace RaldaVel
{
    public class CourseService:ServiceBase
    {
        /// <summary>
        /// The private constructor leaves ServiceInstance as the only instance, so callers always
        /// go through it.
        /// </summary>
        private CourseService()
        { }
        public static CourseService ServiceInstance { get; } = new CourseService();

        /// <summary>
        /// Posts the whole list as one JSON array under "log_list" in a single request. The result
        /// is true only when the reply's Code equals the string "200"; a null reply gives false.
        /// </summary>
        public async Task<bool> SubmitCourseReciteLessonLog(List<ReciteLessonLogInfo>list)
        {
            var para = new JObject();
            para["log_list"] = JArray.FromObject(list);
            var res = await GetDataResult<object, JObject>(para, "xueba_textexamlog");
            return res?.Code == "200";
        }

        public async Task<DataResponse<List<SentenDictateInfo>>> GetCourseReciteLessonInfoList(int chpId)
        {
            return await GetDataResult<List<SentenDictateInfo>, JObject>(new JObject { ["txt_id"] = chpId }, "xueba_gettextdetailinfo");
        }

        /// <summary>
        /// Unit lists default to a page size of 1000, against 20 for the feed lists below. The same
        /// three keys serve the sentence, speaking and listen unit lists, which differ only in
        /// server method.
        /// </summary>
        public async Task<DataResponse<CourseUnitDataInfo>> GetCourseReciteLessonUnitList(int bId, int pIndex, int pSize = 1000)
        {
            return await GetDataResult<CourseUnitDataInfo, JObject>(new JObject { ["book_id"] = bId, ["PageIndex"] = pIndex, ["PageSize"] = pSize }, "xueba_textunitlist");
        }

        /// <summary>
        /// Same shape as SubmitCourseReciteLessonLog; only the server method differs.
        /// </summary>
        public async Task<bool> SubmitCourseReciteSentenceLog(List<ReciteSentenceLogInfo> list)
        {
            var para = new JObject();
            para["log_list"] = JArray.FromObject(list);
            var res = await GetDataResult<object, JObject>(para, "xueba_sentenceexamlog");
            return res?.Code == "200";
        }

        public async Task<DataResponse<List<SentenDictateInfo>>> GetCourseReciteSentenceInfoList(int chpId)
        {
            return await GetDataResult<List<SentenDictateInfo>, JObject>(new JObject { ["txt_id"] = chpId }, "xueba_getsentencelistinfo");
        }

        public async Task<DataResponse<CourseUnitDataInfo>> GetCourseReciteSentenceUnitList(int bId, int pIndex, int pSize = 1000)
        {
            return await GetDataResult<CourseUnitDataInfo, JObject>(new JObject { ["book_id"] = bId, ["PageIndex"] = pIndex, ["PageSize"] = pSize }, "xueba_sentenceunitlist");
        }

        /// <summary>
        /// The typed request object is sent as Params as it is, instead of a hand-built JObject.
        /// </summary>
        public async Task<DataResponse<List<SpeakScoreUploadResponseInfo>>> GetSpeakTestScoreUploadResultInfo(SpeakScoreUploadInfo req)
        {
            return await GetDataResult<List<SpeakScoreUploadResponseInfo>, SpeakScoreUploadInfo>(req, "xueba_addtextrepeatlog");
        }

        public async Task<DataResponse<SpeakRankDetailInfo>> GetChapterSpeakingRankInfo(int bId, int chpId)
        {
            return await GetDataResult<SpeakRankDetailInfo, JObject>(new JObject { ["book_id"] = bId, ["txt_id"] = chpId }, "xueba_textexamsort");
        }

        /// <summary>
        /// Shares its server method with GetChapterListenInfo. Flag 0 here and 1 there select the
        /// variant, and this reply is mapped to a list of ChapterSentenceInfo rather than one
        /// ChapterDataInfo.
        /// </summary>
        public async Task<DataResponse<List<ChapterSentenceInfo>>> GetChapterSpeakingInfo(int chpId)
        {
            return await GetDataResult<List<ChapterSentenceInfo>, JObject>(new JObject { ["txt_id"] = chpId, ["flag"] = 0 }, "xueba_getcaptionplayinfo");
        }

        /// <summary>
        /// Data is mapped as a JObject but not used; the result is only whether Code equals "200".
        /// </summary>
        public async Task<bool> PraiseRecordRequestSubmit(int rId)
        {
            var para = new JObject();
            para["record_id"] = rId;
            var res = await GetDataResult<JObject, JObject>(para, "xueba_settextrecordpraise");
            return res?.Code == "200";
        }

        public async Task<DataResponse<SpeakRecordDetailInfo>> GetRecordScoreDetailInfo(int rId) 
        {
            return await GetDataResult<SpeakRecordDetailInfo, JObject>(new JObject { ["record_id"] = rId }, "xueba_gettextrecordinfo");
        }

        /// <summary>
        /// Personal and dynamic feed pages default to 20 items each.
        /// </summary>
        public async Task<DataResponse<List<CourseMyWorkInfo>>> GetMyCourseWorkInfoList(int pIndex, int pSize = 20)
        {
            return await GetDataResult<List<CourseMyWorkInfo>, JObject>(new JObject { ["PageIndex"] = pIndex, ["PageSize"] = pSize }, "xueba_getmytextexamlist");
        }
        public async Task<DataResponse<List<CourseDynamicInfo>>> GetCourseDynamicInfoList(int pIndex, int pSize = 20)
        {
            return await GetDataResult<List<CourseDynamicInfo>, JObject>(new JObject { ["PageIndex"] = pIndex, ["PageSize"] = pSize }, "xueba_gettextdynamiclist");
        }

        public async Task<DataResponse<CourseUnitDataInfo>> GetCourseSpeakingUnitList(int bId, int pIndex, int pSize = 1000)
        {
            return await GetDataResult<CourseUnitDataInfo, JObject>(new JObject { ["book_id"] = bId, ["PageIndex"] = pIndex, ["PageSize"] = pSize }, "xueba_textspokenlist");
        }

        public async Task<DataResponse<ChapterDataInfo>> GetChapterListenInfo(int chpId)
        {
            return await GetDataResult<ChapterDataInfo, JObject>(new JObject { ["txt_id"] = chpId, ["flag"] = 1 }, "xueba_getcaptionplayinfo");
        }

        public async Task<DataResponse<CourseUnitDataInfo>> GetCourseListenUnitList(int bId, int pIndex, int pSize = 1000)
        {
            return await GetDataResult<CourseUnitDataInfo, JObject>(new JObject { ["book_id"] = bId, ["PageIndex"] = pIndex, ["PageSize"] = pSize  }, "xueba_textlistenlist");
        }

        public async Task<DataResponse<List<CourseDataInfo>>> GetCourseList(int gId, int flag = -1)
        {
            return await GetDataResult<List<CourseDataInfo>, JObject>(new JObject { ["grade"] = gId, ["flag"] = flag }, "xueba_getpressbooklistnew");
        }

        /// <summary>
        /// An empty JObject still passes the null check in GetDataResult, so the request goes out
        /// with no parameters.
        /// </summary>
        public async Task<DataResponse<List<GradeInfo>>> GetGradeList()
        {
            return await GetDataResult<List<GradeInfo>, JObject>(new JObject(), "xueba_getgradelist");
        }

        /// <summary>
        /// Returns the play host and the download host in that order, both already rewritten by
        /// ServerUrl when an override is set.
        /// </summary>
        public (string,string) GetRequestHost() => (ServiceReqInfo.PlayAudioHost, ServiceReqInfo.DownAudioHost);

        /// <summary>
        /// Returns a message text rather than a status. On Code "200" it returns Msg if non-empty,
        /// else the text of Data; otherwise it returns Msg if non-empty, else Error.
        /// </summary>
        public async Task<string> PointPraiseInfo(int type, int id)
        {
            var res = await GetDataResult<object, JObject>(new JObject { ["type"] = type, ["id"] = id }, "v9_news_commentpraise");
            if (res?.Code == "200")
            {
                return string.IsNullOrEmpty(res.Msg) ? res.Data?.ToString() : res.Msg;
            }
            // A null reply also ends here: res?.Msg is null, so res?.Error is returned, which is
            // null too.
            return string.IsNullOrEmpty(res?.Msg) ? res?.Error : res.Msg;
        }

        public async Task<DataResponse<ProgramCommentInfo>> WriteCommentContent(ProgramCommentContentPara para)
        {
            return await GetDataResult<ProgramCommentInfo, ProgramCommentContentPara>(para, "v9_news_categorycomment");
        }

        public async Task<DataResponse<List<ProgramCommentInfo>>> GetProgramCommentList(int cId, int pIndex, int pSize = 20)
        {
            return await GetDataResult<List<ProgramCommentInfo>, JObject>(new JObject { ["catid"] = cId, ["PageIndex"] = pIndex, ["PageSize"] = pSize }, "v9_news_categorycommentlist");
        }

        public async Task<bool> DeleteCommentInfo(int cmtId)
        {
            var para = new JObject { ["comment_id"] = cmtId };
            var res = await GetDataResult<JObject, JObject>(para, "comment_deletecomment");
            // Success is judged by a reply with an empty Msg rather than by Code.
            return res != null && string.IsNullOrEmpty(res.Msg);
        }

        public async Task<int> PraiseCommentRequestSubmit(int cmtId)
        {
            var para = new JObject { ["comment_id"] = cmtId };
            var res = await GetDataResult<JObject, JObject>(para, "comment_commentpraise");
            // The praise status is the integer "status" member of Data. A null reply or null Data
            // yields 0.
            return res?.Data?["status"].ToObject<int>() ?? 0;
        }

        /// <summary>
        /// isTop chooses both the server method and whether upid is sent. With isTop true (the
        /// default) the call goes to comment_replyhost and rUid is ignored. With isTop false and
        /// rUid 42, upid 42 is added and comment_reply is called.
        /// </summary>
        public async Task<DataResponse<CommentReplyInfo>> ReplyCommentRequestSubmit(int cmtId, string nickName, string content, int rUid = 0, bool isTop = true)
        {
            var reqPara = new JObject
            {
                ["username"] = nickName,
                ["comment_id"] = cmtId,
                ["message"] = content,
                ["contentflag"] = 0,
            };
            if (!isTop)
            {
                reqPara["upid"] = rUid;
            }
            return await GetDataResult<CommentReplyInfo, JObject>(reqPara, isTop ? "comment_replyhost" : "comment_reply");
        }

        public async Task<DataResponse<CommentItemInfo>> WriteCommentRequestSubmit(CommentRequestInfo para)
        {
            return await GetDataResult<CommentItemInfo, CommentRequestInfo>(para, "comment_addcommentoss");
        }

        public async Task<DataResponse<CommentItemInfo>> GetCourseCommentDetailInfo(int cmtId)
        {
            return await GetDataResult<CommentItemInfo, JObject>(new JObject { ["comment_id"] = cmtId }, "course_getcommentmsg");
        }

        /// <summary>
        /// id and type go out as from_id and type_flag, paged 20 items by default.
        /// </summary>
        public async Task<DataResponse<List<CommentItemInfo>>> GetCourseCommentList(int id,int type,int pIndex,int pSize=20)
        {
            return await GetDataResult<List<CommentItemInfo>, JObject>(new JObject { ["from_id"] = id, ["type_flag"] = type, ["PageIndex"] = pIndex, ["PageSize"] = pSize }, "comment_commentlist");
        }


    }
}
