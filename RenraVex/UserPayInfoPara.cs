namespace RenraVex
{
    /// <summary>
    /// 用户支付信息参数
    /// </summary>
    public class UserPayInfoPara
    {
        /// <summary>
        /// 订单价格
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("price")]
        public double OrderPrice { get; set; }
        /// <summary>
        /// 权限
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("privilege_id")]
        public int Privilege { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("from_id")]
        public int ProductId { get; set; }
        /// <summary>
        /// 支付类型
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("order_type")]
        public int OrderType { get; set; }
    }
}
