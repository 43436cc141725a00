using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 书本排名信息类
    /// </summary>
    public class BookRankDataInfo
    {
        /// <summary>
        /// 排名列表
        /// </summary>
        [JsonProperty("list")]
        public List<BookRankSortInfo> RankList { get; set; }


        /// <summary>
        /// 我的排名信息
        /// </summary>
        [JsonProperty("my_sort")]
        public BookRankSortInfo MyRank { get; set; }
    }

    /// <summary>
    /// 书本排名记录信息类
    /// </summary>
    public class BookRankSortInfo
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        [JsonProperty("user_id", NullValueHandling = NullValueHandling.Ignore)]
        public int UserId { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        [JsonProperty("user_name")]
        public string UserName { get; set; }


        /// <summary>
        /// 用户等级
        /// </summary>
        [JsonProperty("level", NullValueHandling = NullValueHandling.Ignore)]
        public int Level { get; set; }


        /// <summary>
        /// 用户头像
        /// </summary>
        [JsonProperty("icon")]
        public string HeadIcon { get; set; }


        /// <summary>
        /// 是否上榜
        /// </summary>
        [JsonProperty("flag", NullValueHandling = NullValueHandling.Ignore)]
        public int IsOnRank { get; set; }


        /// <summary>
        /// 分数
        /// </summary>
        [JsonProperty("point", NullValueHandling = NullValueHandling.Ignore)]
        public int Score { get; set; }


        /// <summary>
        /// 使用时间
        /// </summary>
        [JsonProperty("used_time", NullValueHandling = NullValueHandling.Ignore)]
        public int UseTime { get; set; }


        /// <summary>
        /// 排名时间
        /// </summary>
        [JsonProperty("time")]
        public string RankTime { get; set; }
    }
}
