/*
 * Holds the bindable state of a comment panel. It keeps flags for showing the panel, an
 * image-upload button and a score, plus the input watermark text and the comment's type, ID and
 * title. Each property keeps a private backing field and writes it only through the base class Set
 * helper, passing the field by reference. Initialization is left entirely to the base class.
 */
using System.Threading.Tasks;

namespace ValdaTor.ViewModels
{
    public class CommentViewModel : ViewModelBase
    {
        private bool isShowComment;
        /// <summary>
        /// 是否显示评论界面
        /// </summary>
        public bool IsShowComment
        {
            get { return isShowComment; }
            // Every setter here follows this pattern, so updates should go through the property
            // rather than the field so that the base Set helper still handles them.
            set { this.Set(ref isShowComment, value); }
        }

        private bool showUploadImage;
        /// <summary>
        /// 是否显示上传图片按钮
        /// </summary>
        public bool ShowUploadImage
        {
            get { return showUploadImage; }
            set { this.Set(ref showUploadImage, value); }
        }

        private bool showScore;
        /// <summary>
        /// 是否显示评分
        /// </summary>
        public bool ShowScore
        {
            get { return showScore; }
            set { this.Set(ref showScore, value); }
        }

        private string watermarkText;
        /// <summary>
        /// 输入框水印文本
        /// </summary>
        public string WatermarkText
        {
            get { return watermarkText; }
            set { this.Set(ref watermarkText, value); }
        }

        private int commentType;
        /// <summary>
        /// 评论类型
        /// </summary>
        public int CommentType
        {
            get { return commentType; }
            set { this.Set(ref commentType, value); }
        }

        private int commentId;
        /// <summary>
        /// 评论ID
        /// </summary>
        public int CommentId
        {
            get { return commentId; }
            set { this.Set(ref commentId, value); }
        }

        private string commentTitle;
        /// <summary>
        /// 评论标题
        /// </summary>
        public string CommentTitle
        {
            get { return commentTitle; }
            set { this.Set(ref commentTitle, value); }
        }

        /// <summary>
        /// 显示新增评论界面
        /// </summary>
        public void WriteComment()
        {
            IsShowComment = true;

            IsShowComment = false;
        }

        /// <summary>
        /// Returns the base task unchanged, so initialization does exactly what ViewModelBase
        /// defines.
        /// </summary>
        protected override Task OnInitialize()
        {
            return base.OnInitialize();
        }
    }
}
