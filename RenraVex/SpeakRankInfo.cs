using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenraVex
{
    /// <summary>
    /// 口语评测详情信息类
    /// </summary>
    public class SpeakRankDetailInfo
    {
        /// <summary>
        /// 课文名称
        /// </summary>
        [JsonProperty("title")]
        public string ChapterTitle { get; set; }

        /// <summary>
        /// 排名人数
        /// </summary>
        [JsonProperty("people_num", NullValueHandling = NullValueHandling.Ignore)]
        public int PeopleNum { get; set; }

        /// <summary>
        /// 平均使用时间
        /// </summary>
        [JsonProperty("avg_used_time", NullValueHandling = NullValueHandling.Ignore)]
        public long UsedTime { get; set; }

        /// <summary>
        /// 我的排名
        /// </summary>
        [JsonProperty("my_sort")]
        public SpeakRankUserInfo MyRank { get; set; }

        /// <summary>
        /// 排名列表
        /// </summary>
        [JsonProperty("list")]
        public List<SpeakRankUserInfo> RankList { get; set; }
    }

    /// <summary>
    /// 口语评测用户信息类
    /// </summary>
    public class SpeakRankUserInfo
    {
        /// <summary>
        /// 口语成果
        /// </summary>
        [JsonProperty("record_id", NullValueHandling = NullValueHandling.Ignore)]
        public int RecordId { get; set; }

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
        /// 用户头像
        /// </summary>
        [JsonProperty("icon")]
        public string UserIcon { get; set; }


        /// <summary>
        /// 评分
        /// </summary>
        [JsonProperty("point", NullValueHandling = NullValueHandling.Ignore)]
        public int Point { get; set; }


        /// <summary>
        /// 等级
        /// </summary>
        [JsonProperty("level", NullValueHandling = NullValueHandling.Ignore)]
        public int Level { get; set; }


        /// <summary>
        /// 赞的数量
        /// </summary>
        [JsonProperty("praise_num", NullValueHandling = NullValueHandling.Ignore)]
        public int PraiseNum { get; set; }

        /// <summary>
        /// 排名
        /// </summary>
        [JsonProperty("rank", NullValueHandling = NullValueHandling.Ignore)]
        public int Rank { get; set; }

        /// <summary>
        /// 是否分班测试
        /// </summary>
        [JsonProperty("flag", NullValueHandling = NullValueHandling.Ignore)]
        public int IsTest { get; set; }
    }
}
