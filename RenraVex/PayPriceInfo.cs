using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 支付价格信息类
    /// </summary>
    public class PayPriceInfo
    {
        /// <summary>
        /// 价格Id
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        /// <summary>
        /// 套餐标题
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// 有效时间
        /// </summary>
        [JsonProperty("months", NullValueHandling = NullValueHandling.Ignore)]
        public int Months { get; set; }

        /// <summary>
        /// 简介
        /// </summary>
        [JsonProperty("summary")]
        public string Summary { get; set; }

        /// <summary>
        /// 虚拟币
        /// </summary>
        [JsonProperty("solnoro_currency", NullValueHandling = NullValueHandling.Ignore)]
        public int SolnoroCurrency { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [JsonProperty("money", NullValueHandling = NullValueHandling.Ignore)]
        public double Money { get; set; }
    }
}
