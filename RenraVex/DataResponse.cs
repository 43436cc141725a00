namespace RenraVex
{
    /// <summary>
    /// 回复
    /// </summary>
    public class DataResponse<T> where T : class, new()
    {
        /// <summary>
        /// 返回编码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 错误码信息
        /// </summary>
        public string Error { get; set; }
        /// <summary>
        /// 返回信息
        /// </summary>
        public string Msg { get; set; }
        /// <summary>
        /// 令牌
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// 如果IsDecode:Y,需解密,使用密钥
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// UTC时间戳
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long ApTime { get; set; }
        /// <summary>
        /// 如果未加密,该项无效
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long ServerTimestamp { get; set; }
        /// <summary>
        /// 与服务器更新时间随偏差
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("Delta_T", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long TimeDifference { get; set; }
        /// <summary>
        /// 是否加密 [Y代表加密,N代表未加密]
        /// </summary>
        public string IsDecode { get; set; }
        /// <summary>
        /// 页数
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PageIndex { get; set; }
        /// <summary>
        /// 每页个数
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PageSize { get; set; }
        /// <summary>
        /// 总页数
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PageCount { get; set; }
        /// <summary>
        /// 返回数据
        /// </summary>
        public T Data { get; set; }
    }
}
