/*
 * Lists the message kinds for the home view; the values are implicit, so inserting a name
 * renumbers every later one.
 */
namespace RenraVex
{
    /// <summary>
    /// 首页消息类型
    /// </summary>
    public enum HomeMessageType
    {
        Back,
        DownloadManger,
        IsPlayAudioStoryboard,
        ModifyMobile,
        ModifyNickName,
        ModifyPassword,
        SpecialTraining,
        SwitchCourse,
    }
}
