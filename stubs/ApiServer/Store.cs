// STAND-IN server (stubs/ApiServer): its state, kept in memory, and its catalogue read from seed.json.
using System.Security.Cryptography;
using Newtonsoft.Json;
using RenraVex;

namespace ApiServer;

public class Seed
{
    public List<GradeInfo> grades;
    public List<SeedPress> presses;
    public List<PayPriceInfo> prices;
}

public class SeedPress { public int id; public string name, @short; public List<SeedBook> books; }
public class SeedBook { public int id, grade; public string name; public List<SeedUnit> units; [JsonIgnore] public SeedPress press; }
public class SeedUnit { public int id; public string name, @short; public List<SeedChapter> chapters; [JsonIgnore] public SeedBook book; }
public class SeedChapter { public int id; public string title, sub; public List<SeedSentence> sentences; [JsonIgnore] public SeedUnit unit; }
public class SeedSentence { public int id, start, end; public string en, cn; }

public class User
{
    public int Id, Level;
    public string Name, Mobile, Password, Icon, Key, Token;
    public DateTime TokenTime, VipEnd;
}

public class Record
{
    public int Id, UserId, Point, Accuracy, Fluency, Integrity, FileCode, UsedTime, PlayNum;
    public long Time;
    public SeedChapter Chapter;
    public List<SpeakScoreResultInfo> Sentences;
    public HashSet<int> Praisers = new();
}

public class Comment
{
    public int Id, UserId, TargetId, Type;
    public string Message, Location;
    public long Time;
    public List<CommentAttachInfo> Attachments;
    public List<CommentReplyInfo> Replies = new();
    public HashSet<int> Praisers = new();
}

public class NewsComment
{
    public int Id, UserId, CatId, ReplyId;
    public string Content, Type;
    public long Time;
    public HashSet<int> Praisers = new();
}

public class Order
{
    public string Id;
    public int UserId, Type, ProductId, Months;
    public double Money;
    public bool Paid;
}

public class Store
{
    public readonly Seed Seed;
    public readonly Dictionary<int, SeedBook> Books = new();
    public readonly Dictionary<int, SeedChapter> Chapters = new();
    /// <summary>Each chapter's audio, made at start from its sentence timings.</summary>
    public readonly Dictionary<int, byte[]> ChapterAudio = new();
    public readonly Dictionary<int, User> Users = new();
    public readonly Dictionary<(string Mobile, string Flag), string> Codes = new();
    public readonly List<Record> Records = new();
    public readonly List<(int User, string Kind, int Chapter, int Point)> Logs = new();
    public readonly List<Comment> Comments = new();
    public readonly List<NewsComment> NewsComments = new();
    public readonly Dictionary<string, Order> Orders = new();
    public readonly Dictionary<string, byte[]> Files = new();
    public readonly Dictionary<int, int> Hits = new();
    public readonly TimeSpan TokenLife;
    readonly ILogger log;
    int nextId = 1000;

    public Store(string seedFile, TimeSpan tokenLife, ILogger log)
    {
        Seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedFile));
        TokenLife = tokenLife;
        this.log = log;
        foreach (var press in Seed.presses)
            foreach (var book in press.books)
            {
                book.press = press;
                Books[book.id] = book;
                foreach (var unit in book.units)
                {
                    unit.book = book;
                    foreach (var chapter in unit.chapters)
                    {
                        chapter.unit = unit;
                        Chapters[chapter.id] = chapter;
                        ChapterAudio[chapter.id] = Media.ChapterWav(chapter);
                    }
                }
            }
    }

    public int NextId() => ++nextId;

    public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public static string Md5(string text) => Convert.ToHexStringLower(MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text)));

    /// <summary>A new key and token, as at login or when an expired token is renewed.</summary>
    public void NewKeys(User user)
    {
        user.Key = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
        user.Token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
        user.TokenTime = DateTime.UtcNow;
    }

    /// <summary>The SMS stand-in: the code goes to the log and is kept for one check.</summary>
    public void SendCode(string mobile, string flag)
    {
        var code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
        Codes[(mobile, flag)] = code;
        log.LogInformation("SMS code {Code} for {Mobile} (flag {Flag})", code, mobile, flag);
    }

    public bool UseCode(string mobile, string flag, string code) =>
        !string.IsNullOrEmpty(code) && Codes.TryGetValue((mobile, flag), out var kept) && kept == code && Codes.Remove((mobile, flag));

    /// <summary>Only the tests' own endpoint calls this: the order is paid and a VIP order extends the VIP time.</summary>
    public bool MarkPaid(string orderId)
    {
        if (!Orders.TryGetValue(orderId, out var order) || order.Paid) return false;
        order.Paid = true;
        var user = Users[order.UserId];
        user.VipEnd = (user.VipEnd > DateTime.UtcNow ? user.VipEnd : DateTime.UtcNow).AddMonths(order.Months);
        return true;
    }
}
