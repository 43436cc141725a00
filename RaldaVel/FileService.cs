using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace RaldaVel
{
    /// <summary>
    /// Singleton with a private constructor, like CourseService: file uploads and the word
    /// pronunciation.
    /// </summary>
    public class FileService : ServiceBase
    {
        private FileService()
        { }
        public static FileService ServiceInstance { get; } = new FileService();

        /// <summary>
        /// Returns the URL of the uploaded file, or null when the upload failed.
        /// </summary>
        public async Task<string> FileUpload(int type, string remotePath, Stream stream)
        {
            var urls = await ListFileUpload(type, new Dictionary<string, Stream> { { remotePath, stream } });
            return urls?.FirstOrDefault();
        }

        /// <summary>
        /// Uploads the streams, each keyed by its remote path, in one multipart request signed by the
        /// user's UID and token. Returns their URLs in the same order, or null when the upload failed.
        /// </summary>
        public async Task<List<string>> ListFileUpload(int type, Dictionary<string, Stream> files)
        {
            var para = new Dictionary<string, object> { { "UID", ServiceReqInfo.RequestUID }, { "Token", ServiceReqInfo.RequestToken }, { "type", type } };
            var streams = files.ToDictionary(p => p.Key, p => (p.Value, p.Key));
            var res = await GetResponseString(HttpMethod.Post, ServiceReqInfo.UploadUrl, para, null, streams);
            try
            {
                var jObj = JObject.Parse(res);
                return jObj["Code"]?.ToString() == "200" ? jObj["Data"].ToObject<List<string>>() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The word's pronunciation audio, US or English accent; empty when it could not be had.
        /// </summary>
        public async Task<byte[]> GetWordsVoiceFileInfo(string word, bool isUS)
        {
            var url = (isUS ? ServiceReqInfo.USPronunciationUrl : ServiceReqInfo.ENPronunciationUrl) + Uri.EscapeDataString(word);
            return await GetResponseBytes(url) ?? new byte[0];
        }
    }
}
