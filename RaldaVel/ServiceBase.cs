/*
 * Builds signed requests for the single POST endpoint, sends them through the inherited
 * RalletraService transport, and turns reply bodies into typed objects. GetDataResult wraps the
 * parameters in a DataRequest with identity, app version and timestamp, signs it with
 * ServiceReqInfo's UID and key, and hands it to GetResponseObjectByPost, which may encrypt Params.
 * GetResponseDataInfo trims the body to its first JSON value and maps arrays directly. For coded
 * replies it runs DecryptData when Data is marked encrypted or the token has failed. DecryptData
 * can replace the shared RequestKey and RequestToken, which changes the signature of every later
 * request.
 */
using RenraVex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalletraControl.Common;
using RalletraControl.DataBase;
using RalletraControl.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Diagnostics;
using RenraVex.Tables;
using QuaroDor;


namespace RaldaVel
{
    public class ServiceBase : RalletraControl.Service.RalletraService
    {
        public ServiceBase() 
        {
        }

        /// <summary>
        /// A null para returns null before any request is built. isParasSign is only passed on, so
        /// GetResponseObjectByPost can encrypt Params.
        /// </summary>
        protected async Task<DataResponse<R>> GetDataResult<R, P>(P para, string method, bool isParasSign = false) where R : class, new() where P : class, new()
        {
            if (para is null)
            {
                return null;
            }
            FileVersionInfo apInfo;
            // The executable's file version is read from the current process on every call, and
            // the Process handle is disposed right after.
            using (var process = Process.GetCurrentProcess()) apInfo = process.MainModule.FileVersionInfo;
            // ApVersionCode joins the three version parts as digits with no separator, so file
            // version 2.1.5 gives ApVersion "2.1.5" and ApVersionCode 215.
            var req = new DataRequest<P>
            {
                Method = method,
                UID = ServiceReqInfo.RequestUID,
                Token = ServiceReqInfo.RequestToken,
                Params = para,
                ApVersion = $"{apInfo.FileMajorPart}.{apInfo.FileMinorPart}.{apInfo.FileBuildPart}",
                ApVersionCode = Convert.ToInt32($"{apInfo.FileMajorPart}{apInfo.FileMinorPart}{apInfo.FileBuildPart}"),
                ApTime = DateTime.Now.DateTimeToUnixTime(true),
            };
            // The signature hashes UID, RequestKey, Version, ApTime and Terminal, concatenated in
            // that order, and lower-cases the result. Version and Terminal are not set above, so
            // they carry whatever DataRequest holds. ApTime must already be assigned, because it
            // feeds the hash.
            req.Sign = $"{ServiceReqInfo.RequestUID}{ServiceReqInfo.RequestKey}{req.Version}{req.ApTime}{req.Terminal}".MD5EncryptString().ToLower();
            return await GetResponseObjectByPost<DataResponse<R>, DataRequest<P>>(ServiceReqInfo.PostUrl, req, isParasSign);
        }

        /// <summary>
        /// These GET helpers pass no headers or streams and hand the parameters straight to the
        /// inherited transport.
        /// </summary>
        protected async Task<string> GetResponseString(string url, IDictionary<string, object> parameters = null)
        {
            return await GetResponseString(HttpMethod.Get, url, parameters, null, null);
        }


        protected async Task<byte[]> GetResponseBytes(string url, IDictionary<string, object> parameters = null)
        {
            return await GetResponseByteArray(HttpMethod.Get, url, parameters, null, null);
        }


        /// <summary>
        /// Goes through GetResponseDataInfo, so GET replies get the same JSON trimming, code
        /// handling and decryption.
        /// </summary>
        protected async Task<TResult> GetResponseObjectByGet<TResult>(string url, IDictionary<string, object> parameters = null) where TResult : class, new()
        {
            return await GetResponseDataInfo<TResult>(HttpMethod.Get, url, parameters, null, null, HttpCompletionOption.ResponseContentRead);
        }

        protected async Task<TResult> GetResponseObjectByPost<TResult, TParams>(string url, TParams parameter = null, bool isParasSign = false)
            where TResult : class, new()
            where TParams : class, new()
        {
            // A null parameter becomes an empty object, so the post still goes out.
            var jParas = parameter is null ? new JObject() : JObject.FromObject(parameter);
            if (isParasSign)
            {
                // Only the Params member is replaced, by the encrypted text of its own compact
                // JSON. Method, UID, Sign and the other members stay plain.
                jParas["Params"] = QuaroDor.Common.EncryptString(0, jParas["Params"].ToString(Formatting.None), false);
            }
            // The whole request is sent as one compact JSON string under an empty-string key, not
            // as separate named fields.
            var jsonPara = new Dictionary<string, object> { { "", jParas.ToString(Formatting.None) } };
            return await GetResponseDataInfo<TResult>(HttpMethod.Post, url, jsonPara, null, null, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Returns the value to store as the reply's Data, or null. Null also comes back when no
        /// activated AppConfigTable row exists, which leaves Data empty.
        /// </summary>
        private async Task<JToken> DecryptData(JObject jObj, bool isTokenFailure)
        {
            var app = await AppDBContext.Instance.GetEntityByWhere<AppConfigTable>(p => p.IsActivate);
            if (app != null)
            {
                var user = await AppDBContext.Instance.GetEntityByWhere<UserInfoTable>(p => p.UserId == app.UserId);
                if (user != null)
                {
                    var encryptedKey = jObj["Key"].ToString();
                    // A non-empty Key carries new credentials. Both key and token are decrypted
                    // into ServiceReqInfo for signing later requests, then re-encrypted with the
                    // user scheme and saved on the user row.
                    if (!string.IsNullOrEmpty(encryptedKey))
                    {
                        ServiceReqInfo.RequestKey = QuaroDor.Common.DecryptString(EncryptionType.User, encryptedKey, false);
                        ServiceReqInfo.RequestToken = QuaroDor.Common.DecryptString(EncryptionType.User, jObj["Token"].ToString(), false);
                        user.UserKey = QuaroDor.Common.EncryptString(EncryptionType.User, ServiceReqInfo.RequestKey, false);
                        user.UserToken = QuaroDor.Common.EncryptString(EncryptionType.User, ServiceReqInfo.RequestToken, false);
                        await AppDBContext.Instance.UpdateEntity(user);
                        // On a token failure with IsDecode 0, Data is plain, so it is returned
                        // unchanged after the credentials are updated.
                        if (isTokenFailure && jObj["IsDecode"].Value<int>() == 0)
                        {
                            return jObj["Data"];
                        }
                    }
                }
                // Otherwise Data is decrypted with the current RequestKey, which is the newly
                // received one if Key was present. This step runs even when no user row was found.
                var decrypted = QuaroDor.Common.DecryptString(ServiceReqInfo.RequestKey, "", jObj["Data"].ToString(), false, false);
                if (!string.IsNullOrEmpty(decrypted))
                {
                    try
                    {
                        // A leading '[' selects array parsing. Anything that fails to parse falls
                        // into the empty catch, and the method yields null.
                        return decrypted.StartsWith("[") ? JArray.Parse(decrypted) : JObject.Parse(decrypted);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Cuts leading noise so the result starts at the first object or object array. For
        /// "xx[{\"a\":1}]", "[{" at 2 comes before "{" at 3, so the cut starts at 2. For
        /// "{\"a\":[{}]}", "{" at 0 comes first and the whole string is kept. A body with no '{',
        /// such as "[1,2]", gives an empty string.
        /// </summary>
        private string GetRightJsonString(string json)
        {
            var beginIndexArr = json.IndexOf("[{");
            var beginIndexObj = json.IndexOf("{");
            if (beginIndexArr == -1 && beginIndexObj == -1) return string.Empty;
            // 若不存在 [{ (即单个json中只包含[组成的数组)
            if (beginIndexArr <= -1 || beginIndexArr > beginIndexObj)
            {
                return beginIndexObj < 0 ? json : json.Substring(beginIndexObj);
            }
            return json.Substring(beginIndexArr);
        }

        private async Task<TResult> GetResponseDataInfo<TResult>(HttpMethod method, string url, IDictionary<string, object> parameters, IDictionary<string, string> headers, IDictionary<string, (Stream, string)> streamPrams, HttpCompletionOption option, EventHandler<UpDownProgressEventArgs> download = null, EventHandler<UpDownProgressEventArgs> upload = null)
        {
            // Without a network connection no request is made and default is returned, which is
            // null for the reference types the callers use.
            if (!QuaroDor.Common.CheckNetWorkConnection())
            {
                return default;
            }
            // Only the content item of GetResponseInfo's tuple is used.
            var content = (await GetResponseInfo(method, url, parameters, headers, streamPrams, option, download, upload)).Item1;
            if (content is null)
            {
                return default;
            }
            var resStr = await content.ReadAsStringAsync();
            var json = GetRightJsonString(resStr?.Trim());
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            // A top-level array is mapped straight to TResult, with no Code check or decryption.
            if (json.StartsWith("["))
            {
                try
                {
                    return JArray.Parse(json).ToObject<TResult>();
                }
                catch (Exception)
                {
                    return default;
                }
            }
            JObject jObj;
            try
            {
                jObj = JObject.Parse(json);
            }
            catch (Exception)
            {
                return default;
            }
            // Code is accepted in either letter case, and ToString makes a numeric 200 and a
            // string "200" compare alike.
            if (jObj["Code"] != null || jObj["code"] != null)
            {
                var upperCode = jObj["Code"]?.ToString();
                var lowerCode = jObj["code"]?.ToString();
                // For example, {"Code":"200","IsDecode":1,"Data":"..."} sets isDecode, while
                // {"code":50004} sets isTokenFailure whatever IsDecode holds.
                var isDecode = (upperCode == "200" || lowerCode == "200") && jObj["IsDecode"] != null && jObj["IsDecode"].Value<int>() == 1;
                var isTokenFailure = upperCode == "50004" || lowerCode == "50004";
                if (isDecode || isTokenFailure)
                {
                    // Data is overwritten with the result of DecryptData before mapping, and that
                    // result may be null.
                    jObj["Data"] = await DecryptData(jObj, isTokenFailure);
                }
                try
                {
                    return jObj.ToObject<TResult>();
                }
                catch (Exception)
                {
                    return default;
                }
            }
            // Replies wrapped in a "solnoro" member are unwrapped before mapping.
            if (jObj["solnoro"] != null)
            {
                return jObj["solnoro"].ToObject<TResult>();
            }
            // A reply with neither a code nor the wrapper member is mapped as it is.
            return jObj.ToObject<TResult>();
        }

    }
}
