using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 上传口语评测结果请求
    /// </summary>
    public class SpeakScoreUploadInfo
    {
        /// <summary>
        /// 上传评测结果
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("log_list")]
        public List<SpeakScoreResultDataInfo> ResultList { get; set; }
    }


    /// <summary>
    /// 上传口语评测结果返回
    /// </summary>
    public class SpeakScoreUploadResponseInfo
    {
        /// <summary>
        /// 学习记录ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("record_id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int RecordId { get; set; }

        /// <summary>
        /// 本课进度
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("per", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Percent { get; set; }
    }

}
