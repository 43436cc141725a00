// STAND-IN server (stubs/ApiServer): the server methods that RaldaVel.CourseService sends, answering
// in the shapes of the RenraVex classes that the client reads.
using Newtonsoft.Json.Linq;
using RenraVex;

namespace ApiServer;

public partial class Api
{
    void AddCourseMethods()
    {
        methods["xueba_getgradelist"] = (false, c => Ok(s.Seed.grades));
        methods["xueba_getpressbooklistnew"] = (false, PressBookList);
        methods["xueba_textlistenlist"] = (false, c => UnitList(c, "listen"));
        methods["xueba_textspokenlist"] = (false, c => UnitList(c, "speak"));
        methods["xueba_textunitlist"] = (false, c => UnitList(c, "text"));
        methods["xueba_sentenceunitlist"] = (false, c => UnitList(c, "sentence"));
        methods["xueba_getcaptionplayinfo"] = (false, CaptionPlayInfo);
        methods["xueba_gettextdetailinfo"] = (false, DictationList);
        methods["xueba_getsentencelistinfo"] = (false, DictationList);
        methods["xueba_textexamlog"] = (false, c => ReciteLog(c, "text"));
        methods["xueba_sentenceexamlog"] = (false, c => ReciteLog(c, "sentence"));
        methods["xueba_addtextrepeatlog"] = (false, SpeakLog);
        methods["xueba_textexamsort"] = (false, SpeakRank);
        methods["xueba_settextrecordpraise"] = (false, PraiseRecord);
        methods["xueba_gettextrecordinfo"] = (false, RecordDetail);
        methods["xueba_getmytextexamlist"] = (false, c => Paged(s.Records.Where(r => r.UserId == c.User.Id).OrderByDescending(r => r.Id).Select(r => new CourseMyWorkInfo
        {
            RecordId = r.Id, CourseName = r.Chapter.unit.book.name, ChapterName = r.Chapter.title, ChapterShortName = r.Chapter.sub,
            UnitName = r.Chapter.unit.name, UnitShortName = r.Chapter.unit.@short, Score = r.Point, DateLine = r.Time,
        }), c.P));
        methods["xueba_gettextdynamiclist"] = (false, c => Paged(Dynamics(c, 0), c.P));
        methods["v9_news_commentpraise"] = (false, PraiseNewsComment);
        methods["v9_news_categorycomment"] = (false, WriteNewsComment);
        methods["v9_news_categorycommentlist"] = (false, c => Paged(s.NewsComments.Where(n => n.CatId == c.I("catid")).OrderByDescending(n => n.Id).Select(n => NewsInfo(c, n)), c.P));
        methods["comment_commentlist"] = (false, c => Paged(s.Comments.Where(m => m.TargetId == c.I("from_id") && m.Type == c.I("type_flag")).OrderByDescending(m => m.Id).Select(m => CommentInfo(c, m, 3)), c.P));
        methods["comment_addcommentoss"] = (false, WriteComment);
        methods["course_getcommentmsg"] = (false, c => FindComment(c) is { } m ? Ok(CommentInfo(c, m, int.MaxValue)) : Fail("50001", "评论不存在"));
        methods["comment_replyhost"] = (false, ReplyComment);
        methods["comment_reply"] = (false, ReplyComment);
        methods["comment_commentpraise"] = (false, PraiseComment);
        methods["comment_deletecomment"] = (false, DeleteComment);
    }

    static string AudioUrl(Call c, SeedChapter chapter) => $"{c.Base}/media/chapter/{chapter.id}.mp3";
    static string CoverUrl(Call c, SeedBook book) => $"{c.Base}/media/cover/{book.id}.bmp";
    User U(int id) => s.Users[id];

    Reply PressBookList(Call c) => Ok(s.Seed.presses.Where(p => p.books.Any(b => b.grade == c.I("grade"))).Select(p => new CourseDataInfo
    {
        PressId = p.id, PressName = p.name, PressShortName = p.@short, IsEnableTing = 1, IsEnableKouYu = 1,
        CourseList = p.books.Where(b => b.grade == c.I("grade")).Select(b => new CourseInfo
        {
            CourseId = b.id, CourseName = b.name, CourseImage = CoverUrl(c, b), PressName = p.name, PressShortName = p.@short, ProgramId = b.id,
            GradeId = b.grade, IsEnableTing = 1, IsEnableKouYu = 1, IsEnableReciteSentence = 1, Version = 1,
        }).ToList(),
    }).ToList());

    /// <summary>A book's units and chapters; a chapter's point is the user's best of this kind, -1 when untested.</summary>
    Reply UnitList(Call c, string kind)
    {
        if (!s.Books.TryGetValue(c.I("book_id"), out var book)) return Fail("50001", "书本不存在");
        var reply = Paged(book.units.Select(u => new CourseUnitInfo
        {
            CourseId = book.id, UnitId = u.id, UnitName = u.name, UnitShortName = u.@short,
            ChapterList = u.chapters.Select(ch => new CourseUnitChapterInfo
            {
                CourseId = book.id, UnitId = u.id, ChapterId = ch.id, ChapterName = ch.title, ChapterShortName = ch.sub,
                AudioUrl = AudioUrl(c, ch), Hits = s.Hits.GetValueOrDefault(ch.id), Score = BestScore(c.User, kind, ch),
            }).ToList(),
        }), c.P);
        reply.Data = new CourseUnitDataInfo
        {
            CourseId = book.id, CourseName = book.name, PressName = book.press.name, PressShortName = book.press.@short, CourseImage = CoverUrl(c, book),
            GradeId = book.grade, IsEnableTing = 1, IsEnableKouYu = 1, IsEnableReciteSentence = 1, ChapterTotal = book.units.Sum(u => u.chapters.Count),
            UnitList = (List<CourseUnitInfo>)reply.Data, DynamicList = kind == "speak" ? Dynamics(c, book.id).Take(5).ToList() : null,
        };
        return reply;
    }

    int BestScore(User user, string kind, SeedChapter chapter) => kind switch
    {
        "speak" => s.Records.Where(r => r.UserId == user.Id && r.Chapter == chapter).Select(r => r.Point).DefaultIfEmpty(-1).Max(),
        "listen" => -1,
        _ => s.Logs.Where(l => l.User == user.Id && l.Kind == kind && l.Chapter == chapter.id).Select(l => l.Point).DefaultIfEmpty(-1).Max(),
    };

    /// <summary>Flag 1: the listening chapter with its timed subtitles; flag 0: the sentences for speaking.</summary>
    Reply CaptionPlayInfo(Call c)
    {
        if (!s.Chapters.TryGetValue(c.I("txt_id"), out var ch)) return Fail("50001", "课文不存在");
        var audio = AudioUrl(c, ch);
        if (c.I("flag") == 0)
            return Ok(ch.sentences.Select(x => new ChapterSentenceInfo { ChapterId = ch.id, SentenceId = x.id, SentenceEnglish = x.en, SentenceChinese = x.cn, VoiceUrl = audio, StartTime = x.start, EndTime = x.end }).ToList());
        s.Hits[ch.id] = s.Hits.GetValueOrDefault(ch.id) + 1;
        return Ok(new ChapterDataInfo
        {
            ChapterTitle = ch.title, AudioPlayUrl = audio, DownloadUrl = audio, Type = 3, ChapterSwitch = 1, ProgramId = ch.unit.book.id,
            ProgramName = ch.unit.book.name, ProgramImage = CoverUrl(c, ch.unit.book), CommentCount = s.NewsComments.Count(n => n.CatId == ch.unit.book.id),
            ContentList = ch.sentences.Select(x => new ChapterContentInfo
            {
                ChapterId = ch.id, SentenceEnglish = x.en, SentenceChinese = x.cn,
                SentenceStartTime = TimeSpan.FromMilliseconds(x.start).ToString(@"mm\:ss\.fff"), SentenceStartPoint = x.start,
            }).ToList(),
        });
    }

    /// <summary>The recite topics of a chapter, made from its sentences.</summary>
    Reply DictationList(Call c) => s.Chapters.TryGetValue(c.I("txt_id"), out var ch)
        ? Ok(ch.sentences.Select(x => new SentenDictateInfo
        {
            BookId = ch.unit.book.id, UnitId = ch.unit.id, ChapterId = ch.id, SentenceId = x.id, VoiceUrl = AudioUrl(c, ch), StartTime = x.start, EndTime = x.end,
            FormSentenceEN = x.en, FormSentenceCN = x.cn, SpellSentenceEN = x.en, SpellSentenceCN = x.cn, NoJoinWordEN = "", NoJoinWordCN = "",
        }).ToList())
        : Fail("50001", "课文不存在");

    Reply ReciteLog(Call c, string kind)
    {
        var logs = c.P["log_list"] as JArray;
        if (logs == null || logs.Count == 0 || logs.Any(l => !s.Chapters.ContainsKey(l.Value<int>("txt_id")))) return Fail("50002", "记录无效");
        foreach (var l in logs) s.Logs.Add((c.User.Id, kind, l.Value<int>("txt_id"), l.Value<int>("point")));
        return Ok(null, "提交成功");
    }

    /// <summary>Each posted score becomes a work (record); the answer gives its id and the unit's tested share.</summary>
    Reply SpeakLog(Call c)
    {
        var list = c.P["log_list"]?.ToObject<List<SpeakScoreResultDataInfo>>();
        if (list == null || list.Count == 0 || list.Any(l => !s.Chapters.ContainsKey(l.ChapterId))) return Fail("50002", "成绩无效");
        return Ok(list.Select(l =>
        {
            var record = new Record
            {
                Id = s.NextId(), UserId = c.User.Id, Chapter = s.Chapters[l.ChapterId], Point = l.Point, Accuracy = l.Accuracy, Fluency = l.Fluency,
                Integrity = l.Integrity, FileCode = l.FileCode, UsedTime = l.UsedTime, Time = Store.Now, Sentences = l.SentenceList ?? new(),
            };
            s.Records.Add(record);
            var chapters = record.Chapter.unit.chapters;
            return new SpeakScoreUploadResponseInfo { RecordId = record.Id, Percent = chapters.Count(ch => s.Records.Any(r => r.UserId == c.User.Id && r.Chapter == ch)) * 100 / chapters.Count };
        }).ToList());
    }

    /// <summary>Each user's best work of the chapter, by point and then by used time.</summary>
    Reply SpeakRank(Call c)
    {
        if (!s.Chapters.TryGetValue(c.I("txt_id"), out var ch)) return Fail("50001", "课文不存在");
        var best = s.Records.Where(r => r.Chapter == ch).GroupBy(r => r.UserId).Select(g => g.OrderByDescending(r => r.Point).ThenBy(r => r.UsedTime).First())
            .OrderByDescending(r => r.Point).ThenBy(r => r.UsedTime).ToList();
        var list = best.Select((r, i) => new SpeakRankUserInfo
        {
            RecordId = r.Id, UserId = r.UserId, UserName = U(r.UserId).Name, UserIcon = U(r.UserId).Icon, Point = r.Point, Level = U(r.UserId).Level,
            PraiseNum = r.Praisers.Count, Rank = i + 1, IsTest = 1,
        }).ToList();
        return Ok(new SpeakRankDetailInfo
        {
            ChapterTitle = ch.title, PeopleNum = list.Count, UsedTime = best.Count == 0 ? 0 : (long)best.Average(r => r.UsedTime),
            // A user without a work of the chapter stands outside every rank.
            MyRank = list.FirstOrDefault(x => x.UserId == c.User.Id) ?? new SpeakRankUserInfo { UserId = c.User.Id, UserName = c.User.Name, UserIcon = c.User.Icon, Level = c.User.Level, Rank = int.MaxValue },
            RankList = list,
        });
    }

    Reply PraiseRecord(Call c)
    {
        var record = s.Records.FirstOrDefault(r => r.Id == c.I("record_id"));
        if (record == null) return Fail("50001", "作品不存在");
        if (!record.Praisers.Add(c.User.Id)) return Fail("50010", "已经赞过了");
        return Ok(new JObject { ["praise_num"] = record.Praisers.Count }, "点赞成功");
    }

    Reply RecordDetail(Call c)
    {
        var r = s.Records.FirstOrDefault(x => x.Id == c.I("record_id"));
        if (r == null) return Fail("50001", "作品不存在");
        r.PlayNum++;
        var book = r.Chapter.unit.book;
        return Ok(new SpeakRecordDetailInfo
        {
            RecordId = r.Id, UserId = r.UserId, UserName = U(r.UserId).Name, UserIcon = U(r.UserId).Icon, BookId = book.id, BookName = book.name,
            BookIcon = CoverUrl(c, book), UnitId = r.Chapter.unit.id, ChapterId = r.Chapter.id, ChapterName = r.Chapter.title, ChapterShortName = r.Chapter.sub,
            Point = r.Point, DateLine = r.Time, FileCode = r.FileCode, Accuracy = r.Accuracy, Fluency = r.Fluency, Integrity = r.Integrity,
            IsPraised = r.Praisers.Contains(c.User.Id) ? 1 : 0, PlayNum = r.PlayNum, PraiseNum = r.Praisers.Count,
            TestResult = r.Sentences.Select(x => new SpeakRecordTestResult
            {
                SentenceId = x.SentenceId, Voice = x.VoiceUrl, English = x.SentenceEnglish, Chinese = x.SentenceChinese, Point = x.Point,
                Detail = x.DetailList?.Select(d => new SpeakRecordTestResultDetail { EnglishWord = d.Word, Score = d.Score }).ToList(),
            }).ToList(),
        });
    }

    /// <summary>Everyone's works, newest first; bookId 0 for all books.</summary>
    IEnumerable<CourseDynamicInfo> Dynamics(Call c, int bookId) => s.Records.Where(r => bookId == 0 || r.Chapter.unit.book.id == bookId).OrderByDescending(r => r.Id)
        .Select(r => new CourseDynamicInfo
        {
            UserId = r.UserId, UserName = U(r.UserId).Name, UserIcon = U(r.UserId).Icon, RecordId = r.Id, CourseName = r.Chapter.unit.book.name,
            CourseImage = CoverUrl(c, r.Chapter.unit.book), ChapterName = r.Chapter.title, ChapterShortName = r.Chapter.sub, Score = r.Point, PlayNum = r.PlayNum, DateLine = r.Time,
        });

    // Comments on a course target (comment_*, course_*).

    Comment FindComment(Call c) => s.Comments.FirstOrDefault(m => m.Id == c.I("comment_id"));

    CommentItemInfo CommentInfo(Call c, Comment m, int replies) => new()
    {
        CommentId = m.Id, Uid = m.UserId, NickName = U(m.UserId).Name, UserHead = U(m.UserId).Icon, Level = U(m.UserId).Level, Content = m.Message,
        LocationCity = m.Location, DateLine = m.Time, Attachments = m.Attachments, IsPraise = m.Praisers.Contains(c.User.Id) ? 1 : 0,
        PraiseCount = m.Praisers.Count, PraiseList = m.Praisers.Select(id => new CommentPraiseInfo { Uid = id, NickName = U(id).Name, Icon = U(id).Icon }).ToList(),
        ReplyNum = m.Replies.Count, ReplyList = m.Replies.Take(replies).ToList(),
    };

    Reply WriteComment(Call c)
    {
        var para = c.P.ToObject<CommentRequestInfo>();
        if (string.IsNullOrWhiteSpace(para.Content)) return Fail("50002", "评论内容不能为空");
        var m = new Comment
        {
            Id = s.NextId(), UserId = c.User.Id, TargetId = para.CommentTarget, Type = para.CommentType, Message = para.Content, Location = para.LocationCity, Time = Store.Now,
            Attachments = para.AttachmentList?.Select(a => new CommentAttachInfo { FileUrl = a.FilePath, ContentFlag = a.ContentFlag, SortNum = a.SortNum }).ToList() ?? new(),
        };
        s.Comments.Add(m);
        return Ok(CommentInfo(c, m, 0), "发表成功");
    }

    /// <summary>comment_replyhost answers the comment; comment_reply answers the reply given by upid.</summary>
    Reply ReplyComment(Call c)
    {
        var m = FindComment(c);
        if (m == null) return Fail("50001", "评论不存在");
        if (string.IsNullOrWhiteSpace(c.S("message"))) return Fail("50002", "回复内容不能为空");
        var to = c.P["upid"] == null ? null : m.Replies.FirstOrDefault(r => r.ReplyId == c.I("upid"));
        if (c.P["upid"] != null && to == null) return Fail("50001", "回复不存在");
        var reply = new CommentReplyInfo
        {
            ReplyId = s.NextId(), Content = c.S("message"), Uid = c.User.Id, NickName = c.User.Name, UserHead = c.User.Icon, Level = c.User.Level,
            ContentFlag = c.I("contentflag"), TouId = to?.Uid ?? 0, TouserName = to?.NickName, ToIcon = to?.UserHead,
        };
        m.Replies.Add(reply);
        return Ok(reply, "回复成功");
    }

    /// <summary>Data.status: 1 praised now, 2 praised before.</summary>
    Reply PraiseComment(Call c) => FindComment(c) is { } m
        ? Ok(new JObject { ["status"] = m.Praisers.Add(c.User.Id) ? 1 : 2, ["praisecount"] = m.Praisers.Count })
        : Fail("50001", "评论不存在");

    /// <summary>Success is an empty Msg, as CourseService reads it; only the writer may delete.</summary>
    Reply DeleteComment(Call c)
    {
        var m = FindComment(c);
        if (m == null) return Fail("50001", "评论不存在");
        if (m.UserId != c.User.Id) return Fail("50003", "只能删除自己的评论");
        s.Comments.Remove(m);
        return Ok(null);
    }

    // Comments on a programme (v9_news_*).

    ProgramCommentInfo NewsInfo(Call c, NewsComment n) => new()
    {
        CommentId = n.Id, PraiseCount = n.Praisers.Count, CatId = n.CatId, UserId = n.UserId, UserName = U(n.UserId).Name, UserHead = U(n.UserId).Icon,
        CommentContent = n.Content, CommentTime = n.Time, CommentType = n.Type, ReplyId = n.ReplyId, IsPraise = n.Praisers.Contains(c.User.Id) ? 1 : 0,
        ReplyCount = s.NewsComments.Count(x => x.ReplyId == n.Id),
        CommentReply = s.NewsComments.FirstOrDefault(x => n.ReplyId != 0 && x.Id == n.ReplyId) is { } up ? NewsInfo(c, up) : null,
    };

    Reply WriteNewsComment(Call c)
    {
        var para = c.P.ToObject<ProgramCommentContentPara>();
        if (string.IsNullOrWhiteSpace(para.CommentContent)) return Fail("50002", "评论内容不能为空");
        var n = new NewsComment { Id = s.NextId(), UserId = c.User.Id, CatId = para.ProgramId, Content = para.CommentContent, Type = para.CommentType.ToString(), Time = Store.Now };
        n.ReplyId = int.TryParse(para.ReplyId, out var up) && s.NewsComments.Any(x => x.Id == up) ? up : 0;
        s.NewsComments.Add(n);
        return Ok(NewsInfo(c, n), "评论成功");
    }

    Reply PraiseNewsComment(Call c)
    {
        var n = s.NewsComments.FirstOrDefault(x => x.Id == c.I("id"));
        if (n == null) return Fail("50001", "评论不存在");
        return n.Praisers.Add(c.User.Id) ? Ok(new JObject { ["praisecount"] = n.Praisers.Count }, "点赞成功") : Fail("50010", "已经赞过了");
    }
}
