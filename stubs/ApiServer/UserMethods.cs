// STAND-IN server (stubs/ApiServer): the server methods that RaldaVel.UserService sends: users with
// passwords and SMS codes (the code goes to the log), grades, and a payment stand-in whose orders stay
// unpaid unless a test's own endpoint marks them paid.
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using RenraVex;

namespace ApiServer;

public partial class Api
{
    void AddUserMethods()
    {
        methods["user_sendcode"] = (true, SendCode);
        methods["user_register"] = (true, Register);
        methods["user_login"] = (true, Login);
        methods["user_resetpassword"] = (true, ResetPassword);
        methods["user_modifyname"] = (false, ModifyName);
        methods["user_modifypassword"] = (false, ModifyPassword);
        methods["user_bindmobile"] = (false, BindMobile);
        methods["user_isbindmobile"] = (false, c => Ok(new JObject { ["is_bind"] = c.User.Mobile == null ? 0 : 1 }));
        methods["user_logout"] = (false, c => { c.User.Token = null; return Ok(null, "退出成功"); });
        methods["user_setlevel"] = (false, SetLevel);
        methods["user_getlevel"] = (false, GetLevel);
        methods["user_checkvip"] = (false, c => Ok(new JObject { ["is_vip"] = IsVip(c.User) ? 1 : 0, ["end_time"] = IsVip(c.User) ? new DateTimeOffset(c.User.VipEnd).ToUnixTimeSeconds() : 0 }));
        methods["pay_vipcondition"] = (false, c => Ok(new UserVIPPayConditionInfo
        {
            PriceList = s.Seed.prices,
            UserInfo = new PayUserInfo { VipType = IsVip(c.User) ? "VIP会员" : "普通会员", EndTime = (IsVip(c.User) ? c.User.VipEnd : DateTime.UtcNow).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") },
        }));
        methods["pay_alipayinfo"] = (false, c => NewOrder(c, c.I("order_type"), c.I("from_id"), o => new UserAlipayDataInfo { OrderId = o.Id, AliPayUrl = PayText(c.Base, o, "alipay") }));
        methods["pay_weixinqrcode"] = (false, c => NewOrder(c, c.I("order_type"), c.I("from_id"), o => new WeixinQrCodeInfo { OrderId = o.Id, PayQrCodeUrl = $"{c.Base}/pay/qrcode/{o.Id}.bmp" }));
        methods["pay_orderstatus"] = (false, c => s.Orders.TryGetValue(c.S("order_id") ?? "", out var o) && o.UserId == c.User.Id
            ? Ok(new JObject { ["order_id"] = o.Id, ["status"] = o.Paid ? 1 : 0 })
            : Fail("50001", "订单不存在"));
    }

    static bool IsVip(User user) => user.VipEnd > DateTime.UtcNow;
    static bool ValidPassword(string password) => password?.Length is >= 6 and <= 20;
    User ByMobile(string mobile) => s.Users.Values.FirstOrDefault(u => mobile != null && u.Mobile == mobile);

    /// <summary>Flag 2 logs in or registers (code "50009" for an unknown number, code sent all the same), 3 resets the password, 4 binds a phone.</summary>
    Reply SendCode(Call c)
    {
        string mobile = c.S("mobile"), flag = c.S("flag");
        if (!Regex.IsMatch(mobile ?? "", @"^1\d{10}$")) return Fail("50008", "手机号码不正确");
        var owner = ByMobile(mobile);
        if (flag is not ("2" or "3" or "4")) return Fail("50002", "验证码类型错误");
        if (flag == "3" && owner == null) return Fail("50009", "该手机号码未注册");
        if (flag == "4" && owner != null) return Fail("50006", "该手机号码已被绑定");
        s.SendCode(mobile, flag);
        return flag == "2" && owner == null ? Fail("50009", "该手机号码未注册,验证码发送成功") : Ok(null, "验证码发送成功");
    }

    /// <summary>Logs the user in: a new key and token; Data holds the key, the reply's Token the token, both encrypted.</summary>
    Reply SignIn(User user, string msg)
    {
        s.NewKeys(user);
        var info = new UserLoginInfo { UID = user.Id, UserName = user.Name, Mobile = user.Mobile, IconUrl = user.Icon, IsPassword = "1", DecryptKey = Cipher.Encrypt(user.Key) };
        return new Reply { Data = info, Msg = msg, Token = user.Token };
    }

    Reply Register(Call c)
    {
        string mobile = c.S("mobile"), password = c.S("password");
        if (ByMobile(mobile) != null) return Fail("50006", "该手机号码已注册");
        if (!ValidPassword(password)) return Fail("50002", "密码长度为6-20位");
        if (!s.UseCode(mobile, "2", c.S("code"))) return Fail("50003", "验证码错误");
        var user = new User { Id = s.NextId(), Mobile = mobile, Password = password };
        user.Name = "学员" + user.Id;
        s.Users[user.Id] = user;
        return SignIn(user, "注册成功");
    }

    /// <summary>Type 3: mobile and SMS code; otherwise user name (or mobile) and password.</summary>
    Reply Login(Call c)
    {
        var para = c.P.ToObject<UserLoginPara>();
        if (para.Type == 3)
        {
            var byCode = ByMobile(para.Mobile);
            if (byCode == null) return Fail("50009", "该手机号码未注册");
            return s.UseCode(para.Mobile, "2", para.LoginCode) ? SignIn(byCode, "登录成功") : Fail("50003", "验证码错误");
        }
        var user = s.Users.Values.FirstOrDefault(u => para.UserName != null && (u.Name == para.UserName || u.Mobile == para.UserName));
        return user != null && user.Password == para.Password ? SignIn(user, "登录成功") : Fail("50005", "用户名或密码错误");
    }

    Reply ResetPassword(Call c)
    {
        var para = c.P.ToObject<RetrievePasswordPara>();
        var user = ByMobile(para.Mobile);
        if (user == null) return Fail("50009", "该手机号码未注册");
        if (!ValidPassword(para.Password)) return Fail("50002", "密码长度为6-20位");
        if (!s.UseCode(para.Mobile, "3", para.MobileCode)) return Fail("50003", "验证码错误");
        user.Password = para.Password;
        return Ok(null, "密码重置成功");
    }

    Reply ModifyName(Call c)
    {
        var name = c.S("username")?.Trim();
        if (name?.Length is not (>= 4 and <= 20)) return Fail("50002", "用户名长度为4-20位");
        if (s.Users.Values.Any(u => u != c.User && u.Name == name)) return Fail("50006", "该用户名已存在");
        c.User.Name = name;
        return Ok(null, "修改成功");
    }

    Reply ModifyPassword(Call c)
    {
        if (c.User.Password != c.S("oldpassword")) return Fail("50005", "原密码错误");
        if (!ValidPassword(c.S("password"))) return Fail("50002", "密码长度为6-20位");
        c.User.Password = c.S("password");
        return Ok(null, "修改成功");
    }

    /// <summary>Binds a phone with a flag-4 code: a change (ischange 1) checks the password, a first binding sets it.</summary>
    Reply BindMobile(Call c)
    {
        string mobile = c.S("mobile"), password = c.S("password");
        var change = c.I("ischange") == 1;
        if (ByMobile(mobile) is { } owner && owner != c.User) return Fail("50006", "该手机号码已被绑定");
        if (change ? password != c.User.Password : !ValidPassword(password)) return Fail("50005", change ? "密码错误" : "密码长度为6-20位");
        if (!s.UseCode(mobile, "4", c.S("code"))) return Fail("50003", "验证码错误");
        c.User.Mobile = mobile;
        if (!change) c.User.Password = password;
        return Ok(null, "绑定成功");
    }

    Reply SetLevel(Call c)
    {
        if (!s.Seed.grades.Any(g => g.GradeId == c.I("level"))) return Fail("50001", "年级不存在");
        c.User.Level = c.I("level");
        return Ok(null, "设置成功");
    }

    /// <summary>The user's level (null until one is set) and, with is_list 1, the levels to choose from.</summary>
    Reply GetLevel(Call c) => Ok(new StudyLevelDataInfo
    {
        UserLevelInfo = s.Seed.grades.Where(g => g.GradeId == c.User.Level).Select(g => new StudyLevelInfo { LevelId = g.GradeId, LevelName = g.GradeName }).FirstOrDefault(),
        LevelList = c.I("is_list") == 1 ? s.Seed.grades.Select(g => new StudyLevelInfo { LevelId = g.GradeId, LevelName = g.GradeName }).ToList() : null,
    });

    /// <summary>An unpaid order for a VIP price (order type 4) of the seed; the price is the seed's, not the client's.</summary>
    Reply NewOrder(Call c, int type, int productId, Func<Order, object> answer)
    {
        var price = s.Seed.prices.FirstOrDefault(p => p.Id == productId);
        if (type != 4 || price == null) return Fail("50001", "商品不存在");
        var order = new Order { Id = $"{DateTime.UtcNow:yyyyMMddHHmmss}{s.NextId()}", UserId = c.User.Id, Type = type, ProductId = productId, Money = price.Money, Months = price.Months };
        s.Orders[order.Id] = order;
        return Ok(answer(order));
    }

    /// <summary>The text to pay an order by (the Alipay link, the WeChat QR code's content), computed from the order.</summary>
    public static string PayText(string baseUrl, Order o, string channel)
    {
        var amount = o.Money.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        return $"{baseUrl}/pay/{channel}?order_id={o.Id}&amount={amount}&sign={Store.Md5($"{channel}|{o.Id}|{o.UserId}|{amount}")}";
    }
}
