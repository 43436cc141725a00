namespace RenraVex
{
    /// <summary>
    /// 微信支付二维码信息
    /// </summary>
    public class WeixinQrCodeInfo
    {
        /// <summary>
        /// 二维码链接
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("pay_url", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string PayQrCodeUrl { get; set; }
        /// <summary>
        /// 订单ID
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("order_id")]
        public string OrderId { get; set; }
    }
}
