// STAND-IN server (stubs/ApiServer): the index.php protocol as the client's RaldaVel.ServiceBase
// speaks it, and the upload that RaldaVel.FileService sends.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServer;

/// <summary>What a server method answers; Key and Token are sent encrypted when set.</summary>
public class Reply
{
    public object Data;
    public string Msg, Code = "200", Key, Token;
    public int PageIndex, PageSize, PageCount;
}

/// <summary>One request: the signed-in user (null before login), its Params and the server's own URL.</summary>
public record Call(User User, JObject P, string Base)
{
    public int I(string name) => P.Value<int?>(name) ?? 0;
    public string S(string name) => P.Value<string>(name);
}

public partial class Api
{
    readonly Store s;
    readonly ILogger log;
    /// <summary>Server methods; the public ones run without a signed-in user and answer Data unencrypted.</summary>
    readonly Dictionary<string, (bool Public, Func<Call, Reply> Run)> methods = new();

    public Api(Store store, ILogger log)
    {
        s = store;
        this.log = log;
        AddCourseMethods();
        AddUserMethods();
    }

    static Reply Ok(object data, string msg = "") => new() { Data = data, Msg = msg };
    static Reply Fail(string code, string msg) => new() { Code = code, Msg = msg };
    static Reply Unauthorized() => Fail("401", "登录已失效,请重新登录");

    /// <summary>One page of the items, by the PageIndex and PageSize of the request.</summary>
    static Reply Paged<T>(IEnumerable<T> items, JObject p)
    {
        int index = Math.Max(1, p.Value<int?>("PageIndex") ?? 1), size = Math.Max(1, p.Value<int?>("PageSize") ?? 20);
        var all = items.ToList();
        return new() { Data = all.Skip((index - 1) * size).Take(size).ToList(), PageIndex = index, PageSize = size, PageCount = (all.Count + size - 1) / size };
    }

    /// <summary>
    /// For the methods of a signed-in user, checks the Sign (MD5 of UID, the user's key, Version, ApTime
    /// and Terminal) and the Token ("401" when either is wrong; "50004" with a renewed key and token when
    /// the token has expired). The public methods (login, register, codes) need neither, as a client
    /// may still hold a stale UID and key then. Decrypts Params when they came encrypted, and runs the Method.
    /// </summary>
    public JObject Handle(JObject req, string baseUrl)
    {
        var uid = req.Value<int?>("UID") ?? 0;
        s.Users.TryGetValue(uid, out var user);
        var sign = Store.Md5($"{uid}{user?.Key}{req["Version"]}{req["ApTime"]}{req["Terminal"]}");
        var method = req.Value<string>("Method") ?? "";
        Reply reply;
        string dataKey = null;
        if (!methods.TryGetValue(method, out var m))
            reply = Fail("404", "没有这个方法");
        else if (!m.Public && (user == null || sign != req.Value<string>("Sign")))
            reply = Fail("401", "签名错误");
        else if (!m.Public && (user.Token == null || user.Token != req.Value<string>("Token")))
            reply = Unauthorized();
        else if (!m.Public && DateTime.UtcNow - user.TokenTime > s.TokenLife)
        {
            s.NewKeys(user);
            reply = new Reply { Code = "50004", Msg = "令牌已过期,已更新", Key = user.Key, Token = user.Token };
        }
        else
        {
            try
            {
                var p = req["Params"] is JValue { Type: JTokenType.String } v ? JObject.Parse(Cipher.Decrypt((string)v)) : req["Params"] as JObject ?? new JObject();
                reply = m.Run(new Call(user, p, baseUrl));
            }
            catch (Exception e)
            {
                log.LogWarning(e, "{Method} failed", method);
                reply = Fail("50002", "参数错误");
            }
            dataKey = m.Public ? null : user.Key;
        }
        log.LogInformation("{Method} uid {Uid}: {Code} {Msg}", method, uid, reply.Code, reply.Msg);
        return Answer(reply, dataKey);
    }

    /// <summary>The DataResponse JSON; Data is AES-encrypted with dataKey (IsDecode 1) when a key is given.</summary>
    static JObject Answer(Reply r, string dataKey)
    {
        var data = r.Data == null ? null : JToken.FromObject(r.Data);
        var encrypt = dataKey != null && data != null;
        return new JObject
        {
            ["Code"] = r.Code,
            ["Msg"] = r.Msg ?? "",
            ["Error"] = r.Code == "200" ? "" : r.Msg,
            ["Key"] = r.Key == null ? "" : Cipher.Encrypt(r.Key),
            ["Token"] = r.Token == null ? "" : Cipher.Encrypt(r.Token),
            ["ApTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            ["IsDecode"] = encrypt ? 1 : 0,
            ["PageIndex"] = r.PageIndex,
            ["PageSize"] = r.PageSize,
            ["PageCount"] = r.PageCount,
            ["Data"] = encrypt ? Cipher.AesEncrypt(dataKey, data.ToString(Formatting.None)) : data,
        };
    }

    /// <summary>
    /// Multipart upload (fields UID, Token, type; each file named by its remote path): stores the
    /// files and answers their URLs in order. The user's own avatar path also becomes the user's icon.
    /// </summary>
    public JObject Upload(string uid, string token, List<(string Path, byte[] Bytes)> files, string baseUrl)
    {
        if (!s.Users.TryGetValue(int.TryParse(uid, out var id) ? id : 0, out var user) || user.Token == null || user.Token != token)
            return Answer(Unauthorized(), null);
        if (files.Count == 0 || files.Any(f => string.IsNullOrEmpty(f.Path) || f.Path.Contains('\\') || f.Path.Split('/').Any(x => x is "" or "." or "..")))
            return Answer(Fail("50002", "文件无效"), null);
        var urls = files.Select(f =>
        {
            s.Files[f.Path] = f.Bytes;
            var url = $"{baseUrl}/files/{f.Path}";
            if (f.Path == AvatarPath(user.Id)) user.Icon = url;
            return url;
        }).ToList();
        return Answer(Ok(urls), null);
    }

    /// <summary>The avatar path that the personal centre uploads to, e.g. data/avatar/000/01/23/45_avatar_big.jpg.</summary>
    static string AvatarPath(int uid)
    {
        var d = $"{uid:d9}";
        return $"data/avatar/{d[..3]}/{d[3..5]}/{d[5..7]}/{d[7..]}_avatar_big.jpg";
    }
}
