namespace RenraVex
{
    /// <summary>
    /// 欢迎视图消息类型(尚无发送者)
    /// </summary>
    public enum PrepareMessageType
    {
    }
}
