/*
 * Lists the message kinds for the main view; the values are implicit from 0 in declaration order,
 * so inserting a name shifts the numbers of all later ones.
 */
namespace RenraVex
{
    /// <summary>
    /// 主视图消息类型
    /// </summary>
    public enum MainMessageType
    {
        Back,
        CloseAudio,
        Comment,
        CursorHide,
        DynamicPlace,
        HomeView,
        Loading,
        LoginView,
        MediaDetailPlay,
        MyWorks,
        PayPrompt,
        ReciteLessonDetail,
        ReciteSentenceDetail,
        ScreenState,
        SpeakingPrepare,
        SpeakingRank,
        SpeakingTestDetail,
        TextPrompt,
        VIPPrompt,
        WorkDetail,
    }
}
