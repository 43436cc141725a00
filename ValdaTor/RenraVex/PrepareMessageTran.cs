/*
 * Message object whose sole content is a PrepareMessageType value.
 */
namespace RenraVex
{
    public class PrepareMessageTran
    {
        public PrepareMessageType MessageType { get; set; }
    }
}
