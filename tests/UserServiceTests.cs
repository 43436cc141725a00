/*
 * Exercises UserService.ServiceInstance and FileService.ServiceInstance through ApiServerFixture's
 * server: registration, login, name and password changes, password reset, SMS login and logout,
 * grade level, phone change, VIP prices and orders, uploads and word audio. Results are checked
 * both in the service replies and in the app database, where the active AppConfigTable row names
 * the current user and UserInfoTable holds that user's fields, several of them encrypted and read
 * through Decrypt. fx.SendCode obtains a code of a given type for a phone, which the tests then
 * pass to the service calls.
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
    /// <summary>UserService's and FileService's jobs, through the stand-in server.</summary>
    [Collection("server")]
    public class UserServiceTests
    {
        private readonly ApiServerFixture fx;
        private static UserService User => UserService.ServiceInstance;

        public UserServiceTests(ApiServerFixture fx) => this.fx = fx;

        /// <summary>
        /// The active row is the one with IsActivate set; its UserId leads StoredUser to the user's
        /// row.
        /// </summary>
        private static Task<AppConfigTable> ActiveConfig() => AppDBContext.Instance.GetEntityByWhere<AppConfigTable>(p => p.IsActivate);

        private static async Task<UserInfoTable> StoredUser() { var uid = (await ActiveConfig()).UserId; return await AppDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == uid); }

        private static string Decrypt(string text) => QuaroDor.Common.DecryptString(QuaroDor.EncryptionType.User, text, false);

        /// <summary>
        /// Passes false and keeps only the success flag of the tuple reply.
        /// </summary>
        private static async Task<bool> LogIn(string name, string password) => (await User.UserLogin(new UserLoginPara { UserName = name, Password = password }, false)).Item1;

        [Fact]
        public async Task RegisterLogInChangeNameAndPasswordResetItAndLogOut()
        {
            var mobile = fx.NewMobile();
            // SendValidateCode with type 2 on a new phone answers "50009"; the code used below
            // comes from fx.SendCode.
            Assert.Equal("50009", (await User.SendValidateCode(mobile, 2)).Item1);
            var code = await fx.SendCode(mobile, 2);
            // A wrong code fails registration with a message containing "验证码".
            Assert.Contains("验证码", (await User.UserRegister(mobile, "wrong", "secret1")).Item2);
            Assert.Equal((true, "注册成功"), await User.UserRegister(mobile, code, "secret1"));
            var config = await ActiveConfig();
            var user = await StoredUser();
            Assert.True(config.IsAutoLogin);
            Assert.Equal(mobile, Decrypt(user.UserMobile));
            var firstKey = Decrypt(user.UserKey);
            // The decrypted key is 32 characters long.
            Assert.Equal(32, firstKey.Length);

            Assert.Contains("成功", await User.ModifyUserName("Learner01"));
            Assert.Contains("密码错误", await User.ModifyUserPassword("wrong1", "secret2"));
            Assert.Contains("成功", await User.ModifyUserPassword("secret1", "secret2"));
            // Login now works by the new name; the old password fails and the new one passes.
            Assert.False(await LogIn("Learner01", "secret1"));
            Assert.True(await LogIn("Learner01", "secret2"));
            user = await StoredUser();
            // After that login the same config row is still active, but IsAutoLogin, true after
            // registration, is now false.
            Assert.Equal(("Learner01", config.Id, false), (user.UserName, (await ActiveConfig()).Id, (await ActiveConfig()).IsAutoLogin));
            // The login stored a key different from the one set at registration.
            Assert.NotEqual(firstKey, Decrypt(user.UserKey));
            Assert.Equal("200", (await User.GetLevelDataInfo(4, false)).Code);

            var resetCode = await fx.SendCode(mobile, 3);
            Assert.Contains("验证码", await User.RetrievePasswordResetting(new RetrievePasswordPara { Mobile = mobile, MobileCode = "wrong", Password = "secret3", Flag = "2" }));
            Assert.Contains("成功", await User.RetrievePasswordResetting(new RetrievePasswordPara { Mobile = mobile, MobileCode = resetCode, Password = "secret3", Flag = "2" }));
            Assert.False(await LogIn(mobile, "secret2"));
            Assert.True(await LogIn(mobile, "secret3"));
            // A reset code for a phone with no account is also answered with "50009".
            Assert.Equal("50009", (await User.SendValidateCode(fx.NewMobile(), 3)).Item1);
            var loginCode = await fx.SendCode(mobile, 2);
            // Type 3 logs in by phone and code, passing true as the second argument.
            Assert.True((await User.UserLogin(new UserLoginPara { Mobile = mobile, LoginCode = loginCode, Type = 3 }, true)).Item1);

            // After logout, calls answer "401".
            Assert.True(await User.QuitLogoutLogin());
            Assert.Equal("401", (await User.GetLevelDataInfo(4, false)).Code);
        }

        [Fact]
        public async Task GradeLevelIsSetAndThePhoneIsChanged()
        {
            var (_, mobile) = await fx.NewUser();
            // A new user has no level yet, and the list offers levels 7, 8 and 9.
            var levels = (await User.GetLevelDataInfo(4, true)).Data;
            Assert.Null(levels.UserLevelInfo);
            Assert.Equal(new[] { 7, 8, 9 }, levels.LevelList.Select(l => l.LevelId));
            // Level 99 is not offered and is refused.
            Assert.False(await User.SetUserLevelInfo(99, 4));
            Assert.True(await User.SetUserLevelInfo(8, 4));
            Assert.Equal(8, (await User.GetLevelDataInfo(4, false)).Data.UserLevelInfo?.LevelId);

            Assert.True(await User.IsBindUserMobile());
            var newMobile = fx.NewMobile();
            var code = await fx.SendCode(newMobile, 4);
            // BindUserInfo checks the password before changing the phone; after success only the
            // new phone logs in, and the stored mobile follows it.
            Assert.Contains("密码错误", await User.BindUserInfo(newMobile, "wrong1", code, 2, true));
            Assert.Contains("成功", await User.BindUserInfo(newMobile, "secret1", code, 2, true));
            Assert.False(await LogIn(mobile, "secret1"));
            Assert.True(await LogIn(newMobile, "secret1"));
            Assert.Equal(newMobile, Decrypt((await StoredUser()).UserMobile));
        }

        [Fact]
        public async Task VipConditionsLoadAndAnOrderStaysUnpaidUntilTheTestMarksItPaid()
        {
            var (uid, _) = await fx.NewUser();
            var conditions = (await User.GetVIPPayConditionList()).Data;
            // Two price options, 1 and 12 months; the new user is a "普通会员" and is_vip is 0.
            Assert.Equal(new[] { 1, 12 }, conditions.PriceList.Select(p => p.Months));
            Assert.Equal("普通会员", conditions.UserInfo.VipType);
            Assert.Equal(0, (await User.CheckIsVIP()).Data["is_vip"].ToObject<int>());

            var alipay = (await User.GetUserAlipayInfo(new UserPayInfoPara { OrderPrice = 0.01, OrderType = 4, ProductId = 1 })).Data;
            // The URL carries the order id and amount=30.00, not the 0.01 sent as OrderPrice.
            Assert.Contains($"order_id={alipay.OrderId}&amount=30.00", alipay.AliPayUrl);
            var weixin = (await User.GetUserWeixinPayQrCode(4, 2, uid, true)).Data;
            // The QR code URL serves bytes starting with "BM", the BMP file signature.
            Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(await fx.Http.GetByteArrayAsync(weixin.PayQrCodeUrl), 0, 2));
            // Product 9 gives null Data.
            Assert.Null((await User.GetUserAlipayInfo(new UserPayInfoPara { OrderType = 4, ProductId = 9 })).Data);

            Assert.False(await User.GetOrderPayIsSuccess(alipay.OrderId));
            // An order stays unpaid until the test marks it paid on the server; the WeChat order,
            // not marked, stays unpaid.
            await fx.TestCall($"/test/orders/{alipay.OrderId}/paid");
            Assert.True(await User.GetOrderPayIsSuccess(alipay.OrderId));
            Assert.False(await User.GetOrderPayIsSuccess(weixin.OrderId));
            var vip = (await User.CheckIsVIP()).Data;
            Assert.Equal(1, vip["is_vip"].ToObject<int>());
            // The VIP end time, in Unix seconds, lies more than 27 days ahead.
            Assert.True(vip["end_time"].ToObject<long>() > DateTimeOffset.UtcNow.AddDays(27).ToUnixTimeSeconds());
        }

        [Fact]
        public async Task UploadsAreServedBackAndAWordVoiceIsFetched()
        {
            var (uid, mobile) = await fx.NewUser();
            var bytes = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            // d9 pads the id to nine digits, split 3/2/2/2 into the path: uid 42 gives
            // "000000042", so data/avatar/000/00/00/42_avatar_big.jpg.
            var d = $"{uid:d9}";
            var avatar = await FileService.ServiceInstance.FileUpload(1, $"data/avatar/{d.Substring(0, 3)}/{d.Substring(3, 2)}/{d.Substring(5, 2)}/{d.Substring(7)}_avatar_big.jpg", new MemoryStream(bytes));
            Assert.Equal(bytes, await fx.Http.GetByteArrayAsync(avatar));
            await fx.LogIn(mobile, "secret1");
            // After logging in again, the stored head image equals the uploaded URL.
            Assert.Equal(avatar, (await StoredUser()).UserHeadImage);

            var urls = await FileService.ServiceInstance.ListFileUpload(2, new Dictionary<string, Stream>
            {
                { "book/zx/2024/101/1_2_9.mp3", new MemoryStream(new byte[] { 2 }) },
                { "book/zx/2024/101/1_1_9.mp3", new MemoryStream(new byte[] { 1 }) },
            });
            // urls[0] is the first entry's upload, and urls[1] ends with the second entry's name.
            Assert.Equal(new byte[] { 2 }, await fx.Http.GetByteArrayAsync(urls[0]));
            Assert.EndsWith("1_1_9.mp3", urls[1]);
            // With a wrong token the upload returns null.
            User.SetRequestCorrelationParamter(uid, "", "wrong-token");
            Assert.Null(await FileService.ServiceInstance.FileUpload(1, "comment/x.jpg", new MemoryStream(bytes)));

            var en = await FileService.ServiceInstance.GetWordsVoiceFileInfo("hello", false);
            var us = await FileService.ServiceInstance.GetWordsVoiceFileInfo("hello", true);
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(en, 0, 4));
            // The two flag values give audio of equal length but different bytes, and the longer
            // word gives a longer file.
            Assert.Equal(en.Length, us.Length);
            Assert.NotEqual(en, us);
            Assert.True((await FileService.ServiceInstance.GetWordsVoiceFileInfo("morning", false)).Length > en.Length);
        }
    }
}
