using System;
using System.Collections.Generic;

namespace RenraVex
{
    /// <summary>
    /// 连线/排序题结果: 每项为(序号, 作答, 是否正确)
    /// </summary>
    public class MatchSentenceResultEventArgs : EventArgs
    {
        public List<Tuple<int, string, bool>> ResultList { get; set; }
    }

    /// <summary>
    /// 连词成句结果
    /// </summary>
    public class ContinueWordSentenceResultEventArgs : EventArgs
    {
        public bool IsCorrect { get; set; }

        public List<string> AnswerWordList { get; set; }
    }

    /// <summary>
    /// 附件题结果: 每项为(序号, 作答, 是否正确)
    /// </summary>
    public class AttachmentProblemResultEventArgs : EventArgs
    {
        public List<Tuple<int, string, bool>> ResultList { get; set; }
    }

    /// <summary>
    /// 填空题结果: 每项为(序号, 作答, 是否正确)
    /// </summary>
    public class FillResultEventArgs : EventArgs
    {
        public List<Tuple<int, string, bool>> ResultList { get; set; }
    }

    /// <summary>
    /// 选择题结果
    /// </summary>
    public class ChoiceResultEventArgs : EventArgs
    {
        public bool IsCorrect { get; set; }

        /// <summary>
        /// 所选项字母
        /// </summary>
        public string Letter { get; set; }
    }
}
