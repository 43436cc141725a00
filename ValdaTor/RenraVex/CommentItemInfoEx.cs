/*
 * Wraps a CommentItemInfo with the display state for one comment. That state covers a formatted
 * date, visibility flags, praise state and count, a bindable list of CommentReplyInfoEx replies
 * with a selected one, and layout width and alignment. Each setter uses Caliburn.Micro's Set,
 * which assigns and raises PropertyChanged only when the new value differs by Equals. For the
 * reference-typed CommentInfo and ReplyList, that means a notification only when a different
 * object is assigned, not when the existing one is mutated.
 */
using Caliburn.Micro;
using System.Windows;

namespace RenraVex
{
    public class CommentItemInfoEx : PropertyChangedBase
    {
        public CommentItemInfo CommentInfo
        {
            get => commentInfo;
            set => Set(ref commentInfo, value);
        }

        public string CommentDate
        {
            get => commentDate;
            set => Set(ref commentDate, value);
        }


        public bool IsShowLocation
        {
            get => isShowLocation;
            set => Set(ref isShowLocation, value);
        }

        public bool IsExistsImage
        {
            get => isExistsImage;
            set => Set(ref isExistsImage, value);
        }

        public bool IsExistsReply
        {
            get => isExistsReply;
            set => Set(ref isExistsReply, value);
        }

        public bool IsShowDelete
        {
            get => isShowDelete;
            set => Set(ref isShowDelete, value);
        }


        public bool IsPraised
        {
            get => isPraised;
            set => Set(ref isPraised, value);
        }

        public int PraiseNum
        {
            get => praiseNum;
            set => Set(ref praiseNum, value);
        }

        public string PraiseForeground
        {
            get => praiseForeground;
            set => Set(ref praiseForeground, value);
        }


        /// <summary>
        /// Adding or removing replies raises CollectionChanged on the collection itself; only
        /// replacing the whole collection notifies ReplyList. The list is null until assigned.
        /// </summary>
        public BindableCollection<CommentReplyInfoEx> ReplyList
        {
            get => replyList;
            set => Set(ref replyList, value);
        }

        public int ReplayMoreNum
        {
            get => replayMoreNum;
            set => Set(ref replayMoreNum, value);
        }

        public bool IsExistsMoreReply
        {
            get => isExistsMoreReply;
            set => Set(ref isExistsMoreReply, value);
        }

        public CommentReplyInfoEx SelectedReplyInfo
        {
            get => selectedReplyInfo;
            set => Set(ref selectedReplyInfo, value);
        }

        public double CommentWidth
        {
            get => commentWidth;
            set => Set(ref commentWidth, value);
        }

        public HorizontalAlignment CommentHorizontal
        {
            get => commentHorizontal;
            set => Set(ref commentHorizontal, value);
        }

        #region Private
        private CommentItemInfo commentInfo;
        private string commentDate;
        private bool isShowLocation;
        private bool isExistsImage;
        private bool isExistsReply;
        private bool isShowDelete;
        private bool isPraised;
        private int praiseNum;
        private string praiseForeground;
        private BindableCollection<CommentReplyInfoEx> replyList;
        private int replayMoreNum;
        private bool isExistsMoreReply;
        private CommentReplyInfoEx selectedReplyInfo;
        /// <summary>
        /// Starts as NaN rather than 0. In WPF a Width of NaN means automatic sizing, so a view
        /// bound to it keeps its natural width until a number is set.
        /// </summary>
        private double commentWidth = double.NaN;
        /// <summary>
        /// Defaults to HorizontalAlignment.Left, the enum's zero value, until assigned.
        /// </summary>
        private HorizontalAlignment commentHorizontal;
        #endregion
    }
}
