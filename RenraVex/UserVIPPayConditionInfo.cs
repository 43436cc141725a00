using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 用户VIP支付条件
    /// </summary>
    public class UserVIPPayConditionInfo
    {
        /// <summary>
        /// 价格列表
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("price_list")]
        public List<PayPriceInfo> PriceList { get; set; }
        /// <summary>
        /// 用户信息
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("user_info")]
        public PayUserInfo UserInfo { get; set; }
    }
}
