using Newtonsoft.Json;
using System;

namespace ReviewInfo
{
    /// <summary>返回数据类
    /// 
    /// </summary>
    public class ReviewResultDataInfo
    {
        /// <summary>APPID
        /// 
        /// </summary>
        [JsonProperty("applicationId")]
        public string ApplicationId { get; set; }

        /// <summary>令牌ID
        /// 
        /// </summary>
        [JsonProperty("tokenId")]
        public string TokenId { get; set; }

        /// <summary>录音ID
        /// 
        /// </summary>
        [JsonProperty("recordId")]
        public string RecordId { get; set; }

        /// <summary>参考文本
        /// 
        /// </summary>
        [JsonProperty("refText")]
        public string RefText { get; set; }

        /// <summary>评测结束
        /// 1：结束
        /// 0：进行中
        /// </summary>
        [JsonProperty("eof")]
        public int EOF { get; set; }

        /// <summary>评测结果
        /// 
        /// </summary>
        [JsonProperty("result")]
        public ReviewResultInfo ResultInfo { get; set; }
        /// <summary>
        /// 最后响应时间
        /// </summary>
        [JsonProperty("dtLastResponse")]
        public string DTLastResponse { get; set; }
    }
}
