using Newtonsoft.Json.Linq;
using QuaroDor;
using RalletraControl.DataBase;
using RenraVex;
using RenraVex.Tables;
using System.Threading.Tasks;

namespace RaldaVel
{
    /// <summary>
    /// Singleton with a private constructor, like CourseService: each method maps to one server method
    /// name, and any call may return null as described in GetDataResult. Login, registration and the
    /// password calls send their Params encrypted.
    /// </summary>
    public class UserService : ServiceBase
    {
        private UserService()
        { }
        public static UserService ServiceInstance { get; } = new UserService();

        /// <summary>
        /// Sets the UID, key and token that sign every later request.
        /// </summary>
        public void SetRequestCorrelationParamter(int uid, string key, string token)
        {
            ServiceReqInfo.RequestUID = uid;
            ServiceReqInfo.RequestKey = key;
            ServiceReqInfo.RequestToken = token;
        }

        /// <summary>
        /// On success the user and the active app config are stored and later requests are signed as
        /// this user. The message is the server's, or null when there is no response.
        /// </summary>
        public async Task<(bool, string)> UserLogin(UserLoginPara para, bool isAutoLogin)
        {
            var res = await GetDataResult<UserLoginInfo, UserLoginPara>(para, "user_login", true);
            return await SaveLoginUser(res, isAutoLogin);
        }

        /// <summary>
        /// Registers with the SMS code of SendValidateCode(mobile, 2) and logs the new user in, with
        /// auto-login on.
        /// </summary>
        public async Task<(bool, string)> UserRegister(string mobile, string code, string password)
        {
            var res = await GetDataResult<UserLoginInfo, JObject>(new JObject { ["mobile"] = mobile, ["code"] = code, ["password"] = password }, "user_register", true);
            return await SaveLoginUser(res, true);
        }

        /// <summary>
        /// The key (in Data) and the token (in the reply) come encrypted as the user table keeps them,
        /// so they are stored as received and decrypted for the requests. Only this user's app config
        /// row stays active.
        /// </summary>
        private async Task<(bool, string)> SaveLoginUser(DataResponse<UserLoginInfo> res, bool isAutoLogin)
        {
            if (res?.Code != "200" || res.Data == null)
            {
                return (false, res?.Msg);
            }
            var info = res.Data;
            var db = AppDBContext.Instance;
            var user = await db.GetEntityByWhere<UserInfoTable>(p => p.UserId == info.UID) ?? new UserInfoTable { UserId = info.UID };
            user.UserName = info.UserName;
            user.UserEmail = info.Email;
            user.UserHeadImage = info.IconUrl;
            user.UserMobile = string.IsNullOrEmpty(info.Mobile) ? null : QuaroDor.Common.EncryptString(EncryptionType.User, info.Mobile, false);
            user.UserKey = info.DecryptKey;
            user.UserToken = res.Token;
            await db.AddEntity(user);
            foreach (var active in await db.GetEntityListByWhere<AppConfigTable>(p => p.IsActivate))
            {
                active.IsActivate = false;
                await db.UpdateEntity(active);
            }
            var app = await db.GetEntityByWhere<AppConfigTable>(p => p.UserId == info.UID) ?? new AppConfigTable { UserId = info.UID };
            app.IsActivate = true;
            app.IsAutoLogin = isAutoLogin;
            await db.AddEntity(app);
            SetRequestCorrelationParamter(info.UID, QuaroDor.Common.DecryptString(EncryptionType.User, info.DecryptKey, false), QuaroDor.Common.DecryptString(EncryptionType.User, res.Token, false));
            return (true, res.Msg);
        }

        /// <summary>
        /// Type 2 logs in or registers (Code "50009": the number is not registered yet), 3 resets the
        /// password, 4 binds a phone. Returns the Code and the message (never null).
        /// </summary>
        public async Task<(string, string)> SendValidateCode(string mobile, int type)
        {
            var res = await GetDataResult<object, ValidateCodePara>(new ValidateCodePara { Mobile = mobile, Flag = type.ToString() }, "user_sendcode");
            return (res?.Code, res?.Msg ?? "验证码发送失败");
        }

        /// <summary>
        /// Returns the server's message (never null).
        /// </summary>
        public async Task<string> RetrievePasswordResetting(RetrievePasswordPara para)
        {
            var res = await GetDataResult<object, RetrievePasswordPara>(para, "user_resetpassword", true);
            return res?.Msg ?? "";
        }

        public async Task<string> ModifyUserName(string name)
        {
            var res = await GetDataResult<object, JObject>(new JObject { ["username"] = name }, "user_modifyname");
            return res?.Msg;
        }

        public async Task<string> ModifyUserPassword(string oldPassword, string newPassword)
        {
            var res = await GetDataResult<object, JObject>(new JObject { ["oldpassword"] = oldPassword, ["password"] = newPassword }, "user_modifypassword", true);
            return res?.Msg;
        }

        /// <summary>
        /// Binds the phone with the code of SendValidateCode(mobile, 4). Type 2 changes a bound phone
        /// and checks the password; otherwise the password is set.
        /// </summary>
        public async Task<string> BindUserInfo(string mobile, string password, string code, int type = 1, bool isChange = false)
        {
            var para = new JObject { ["mobile"] = mobile, ["password"] = password, ["code"] = code, ["type"] = type, ["ischange"] = isChange ? 1 : 0 };
            var res = await GetDataResult<object, JObject>(para, "user_bindmobile", true);
            return res?.Msg;
        }

        public async Task<bool> IsBindUserMobile()
        {
            var res = await GetDataResult<JObject, JObject>(new JObject(), "user_isbindmobile");
            return res?.Data?["is_bind"]?.ToObject<int>() == 1;
        }

        /// <summary>
        /// After the server confirms the logout, requests are no longer signed as this user.
        /// </summary>
        public async Task<bool> QuitLogoutLogin()
        {
            var res = await GetDataResult<object, JObject>(new JObject(), "user_logout");
            if (res?.Code != "200")
            {
                return false;
            }
            SetRequestCorrelationParamter(0, null, null);
            return true;
        }

        public async Task<bool> SetUserLevelInfo(int level, int type)
        {
            var res = await GetDataResult<object, JObject>(new JObject { ["level"] = level, ["type"] = type }, "user_setlevel");
            return res?.Code == "200";
        }

        /// <summary>
        /// UserLevelInfo is null while the user has no level; LevelList comes only with isList.
        /// </summary>
        public Task<DataResponse<StudyLevelDataInfo>> GetLevelDataInfo(int type, bool isList)
        {
            return GetDataResult<StudyLevelDataInfo, JObject>(new JObject { ["type"] = type, ["is_list"] = isList ? 1 : 0 }, "user_getlevel");
        }

        /// <summary>
        /// Data holds is_vip (1 or 0) and end_time (Unix seconds).
        /// </summary>
        public Task<DataResponse<JObject>> CheckIsVIP()
        {
            return GetDataResult<JObject, JObject>(new JObject(), "user_checkvip");
        }

        public Task<DataResponse<UserVIPPayConditionInfo>> GetVIPPayConditionList()
        {
            return GetDataResult<UserVIPPayConditionInfo, JObject>(new JObject(), "pay_vipcondition");
        }

        public Task<DataResponse<UserAlipayDataInfo>> GetUserAlipayInfo(UserPayInfoPara para)
        {
            return GetDataResult<UserAlipayDataInfo, UserPayInfoPara>(para, "pay_alipayinfo");
        }

        public Task<DataResponse<WeixinQrCodeInfo>> GetUserWeixinPayQrCode(int orderType, int productId, int uid, bool isQrCode)
        {
            var para = new JObject { ["order_type"] = orderType, ["from_id"] = productId, ["uid"] = uid, ["is_qrcode"] = isQrCode ? 1 : 0 };
            return GetDataResult<WeixinQrCodeInfo, JObject>(para, "pay_weixinqrcode");
        }

        public async Task<bool> GetOrderPayIsSuccess(string orderId)
        {
            var res = await GetDataResult<JObject, JObject>(new JObject { ["order_id"] = orderId }, "pay_orderstatus");
            return res?.Data?["status"]?.ToObject<int>() == 1;
        }
    }
}
