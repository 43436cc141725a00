namespace RenraVex
{
    /// <summary>
    /// Message sent to the home view. It is a plain class, so edits made after sending raise no
    /// change notification.
    /// </summary>
    public class HomeMessageTran
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        public HomeMessageType MessageType { get; set; }

        /// <summary>
        /// 通用短Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName { get; set; }

        public string Phone { get; set; }

        public bool IsPlayAudio { get; set; }
    }
}
