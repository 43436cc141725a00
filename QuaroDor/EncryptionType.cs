namespace QuaroDor
{
    /// <summary>
    /// 加密方式, 即 Common.EncryptString/DecryptString 的 type 参数
    /// </summary>
    public static class EncryptionType
    {
        /// <summary>
        /// 用户信息(本地用户表的手机号等), 与令牌、密钥所用的方式相同
        /// </summary>
        public const int User = 0;
    }
}
