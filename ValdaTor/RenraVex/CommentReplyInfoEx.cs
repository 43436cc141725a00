/*
 * Display wrapper for one CommentReplyInfo that adds a preformatted time string and a display
 * flag. Each setter notifies bound views only when its value actually changes.
 */
using Caliburn.Micro;


namespace RenraVex
{
    public class CommentReplyInfoEx : PropertyChangedBase
    {
        public CommentReplyInfo ReplyInfo
        {
            get => replyInfo;
            set => Set(ref replyInfo, value);
        }

        public string ReplyTime
        {
            get => replyTime;
            set => Set(ref replyTime, value);
        }

        public bool IsShowReplyOrther
        {
            get => isShowReplyOrther;
            set => Set(ref isShowReplyOrther, value);
        }

        #region Private
        private CommentReplyInfo replyInfo;
        private string replyTime;
        private bool isShowReplyOrther;
        #endregion
    }
}
