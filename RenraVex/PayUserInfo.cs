namespace RenraVex
{
    /// <summary>
    /// 支付用户信息
    /// </summary>
    public class PayUserInfo
    {
        /// <summary>
        /// 金额
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("solnoro_currency", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SolnoroCurrency { get; set; }
        /// <summary>
        /// 会员类型
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("vip_type")]
        public string VipType { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("end_time")]
        public string EndTime { get; set; }
    }
}
