using System;

namespace RenraVex
{
    /// <summary>
    /// 请求信息
    /// </summary>
    public class DataRequest<T> where T : class, new()
    {
        /// <summary>
        /// 方法
        /// </summary>
        public string Method { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string Version { get; set; } = "4.0";
        /// <summary>
        /// 用户标识
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 端类型[IOS:10,Android:20,Windows:30]
        /// </summary>
        public int Terminal { get; set; } = 10;
        /// <summary>
        /// 应用编号
        /// </summary>
        public int AppFlag { get; set; } = 4;
        /// <summary>
        /// 令牌
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// UTC时间戳
        /// </summary>
        public long ApTime { get; set; }
        /// <summary>
        /// 应用版本号
        /// </summary>
        public string ApVersion { get; set; }
        /// <summary>
        /// 应用版本标识
        /// </summary>
        public int ApVersionCode { get; set; }
        /// <summary>
        /// 校验码
        /// </summary>
        public string Sign { get; set; }
        /// <summary>
        /// 参数
        /// </summary>
        public T Params { get; set; }
    }
}
