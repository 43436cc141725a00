namespace RenraVex
{
    /// <summary>
    /// 用户支持宝支付信息
    /// </summary>
    public class UserAlipayDataInfo
    {
        /// <summary>
        /// 支付订单ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("order_id")]
        public string OrderId { get; set; }
        /// <summary>
        /// 支付链接
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("request_string")]
        public string AliPayUrl { get; set; }
    }
}
