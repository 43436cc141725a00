/*
 * Describes one styled span of text by its start, its length, its colour and whether it is bold.
 */
namespace RenraVex
{
    /// <summary>
    /// 文本的一段着色/加粗操作; 无整段文本时 Text 为该段自身的文字
    /// </summary>
    public class TextOperateInfo
    {
        public string Text { get; set; }

        public int StartPosition { get; set; }

        public int OperateLength { get; set; }

        public string TextColor { get; set; }

        public bool IsBold { get; set; }
    }
}
