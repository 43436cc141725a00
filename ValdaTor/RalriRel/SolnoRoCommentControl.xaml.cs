/*
 * Shows a paged list of comments for one target, given by CommentId and CommentType, with a single
 * write panel that either posts a new comment with up to two images or replies to a comment or to
 * one of its replies. On Loaded the control binds its named child elements to its own dependency
 * properties, takes its DataContext as the view model and loads page 1 into CommentList;
 * LoadMoreCommentList then fetches later pages. The replyItem field is shared state: the reply
 * handlers set it, SendCommentClick checks it to choose between posting and replying, and
 * CloseSendCommentClick clears it. Service calls mostly run through the view model's DataHandle,
 * LoadingOperate and LoadingDataOperateInfo helpers, so the vm field is expected to be set before
 * any handler runs.
 */
using Caliburn.Micro;
using QuaroDor;
using RenraVex;
using Microsoft.Win32;
using RalletraControl.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RalriRel
{
    /// <summary>
    /// SolnoRoCommentControl.xaml 的交互逻辑
    /// </summary>
    public partial class SolnoRoCommentControl : UserControl
    {
        /// <summary>
        /// Setup that needs the DataContext and the named elements is left to the Loaded handler
        /// rather than done here.
        /// </summary>
        public SolnoRoCommentControl()
        {
            InitializeComponent();

            this.Loaded += SolnoRoCommentControlLoaded;
        }

        #region 依赖属性
        /// <summary>
        /// A plain CLR property, not a dependency property, so it raises no change notification. If
        /// it is still null when Loaded runs, Loaded creates an empty collection, and every page
        /// and refresh appends to that same instance.
        /// </summary>
        public BindableCollection<CommentItemInfoEx> CommentList { get; set; }

        /// <summary>
        /// Target id, sent with CommentType to the list, submit and image upload requests, where it
        /// also becomes part of the uploaded file name.
        /// </summary>
        public int CommentId
        {
            get { return (int)GetValue(CommentIdProperty); }
            set { SetValue(CommentIdProperty, value); }
        }
        public static readonly DependencyProperty CommentIdProperty =
            DependencyProperty.Register("CommentId", typeof(int), typeof(SolnoRoCommentControl), new PropertyMetadata(0));

        /// <summary>
        /// Defaults to -1 and is passed unchanged to the list and submit requests.
        /// </summary>
        public int CommentType
        {
            get { return (int)GetValue(CommentTypeProperty); }
            set { SetValue(CommentTypeProperty, value); }
        }
        public static readonly DependencyProperty CommentTypeProperty =
            DependencyProperty.Register("CommentType", typeof(int), typeof(SolnoRoCommentControl), new PropertyMetadata(-1));

        /// <summary>
        /// NaN, the default, means an automatic width in WPF. Besides the bindings made in Loaded,
        /// the value is copied into each item's CommentWidth as a page loads, so a later change
        /// only affects items loaded after it.
        /// </summary>
        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }
        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register("ItemWidth", typeof(double), typeof(SolnoRoCommentControl), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Width of the image shown in the empty-list state, bound in Loaded.
        /// </summary>
        public double NoListDefaultImgWidth
        {
            get { return (double)GetValue(NoListDefaultImgWidthProperty); }
            set { SetValue(NoListDefaultImgWidthProperty, value); }
        }
        public static readonly DependencyProperty NoListDefaultImgWidthProperty =
            DependencyProperty.Register("NoListDefaultImgWidth", typeof(double), typeof(SolnoRoCommentControl), new PropertyMetadata(240.0));

        /// <summary>
        /// Bound to the list footer and empty-state panel, and copied into each loaded item's
        /// CommentHorizontal in the same way as ItemWidth.
        /// </summary>
        public HorizontalAlignment ItemHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(ItemHorizontalAlignmentProperty); }
            set { SetValue(ItemHorizontalAlignmentProperty, value); }
        }
        public static readonly DependencyProperty ItemHorizontalAlignmentProperty =
            DependencyProperty.Register("ItemHorizontalAlignment", typeof(HorizontalAlignment), typeof(SolnoRoCommentControl), new PropertyMetadata(HorizontalAlignment.Stretch));

        /// <summary>
        /// Becomes the input placeholder only when IsPublishComment changes to true. Opening reply
        /// mode overwrites the placeholder, and the watermark is not put back until the next change
        /// to true.
        /// </summary>
        public string CommentWatermark
        {
            get { return (string)GetValue(CommentWatermarkProperty); }
            set { SetValue(CommentWatermarkProperty, value); }
        }
        public static readonly DependencyProperty CommentWatermarkProperty =
            DependencyProperty.Register("CommentWatermark", typeof(string), typeof(SolnoRoCommentControl), new PropertyMetadata(null));

        /// <summary>
        /// One margin shared by both overlays, the write panel and the large-image mask.
        /// </summary>
        public Thickness MaskMargin
        {
            get { return (Thickness)GetValue(MaskMarginProperty); }
            set { SetValue(MaskMarginProperty, value); }
        }
        public static readonly DependencyProperty MaskMarginProperty =
            DependencyProperty.Register("MaskMargin", typeof(Thickness), typeof(SolnoRoCommentControl), new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// Acts as an open-panel trigger through its change callback. The callback only runs when
        /// the value changes, so setting true while it is already true does nothing, and setting
        /// false does not close the panel. To reopen, a caller has to go through false again.
        /// </summary>
        public bool IsPublishComment
        {
            get { return (bool)GetValue(IsPublishCommentProperty); }
            set { SetValue(IsPublishCommentProperty, value); }
        }
        public static readonly DependencyProperty IsPublishCommentProperty =
            DependencyProperty.Register("IsPublishComment", typeof(bool), typeof(SolnoRoCommentControl), new PropertyMetadata(false, OnIsPublishCommentChanged));

        /// <summary>
        /// Read only when IsPublishComment turns true, so changing it later does not update the
        /// score area while the panel is open.
        /// </summary>
        public bool IsShowScore
        {
            get { return (bool)GetValue(IsShowScoreProperty); }
            set { SetValue(IsShowScoreProperty, value); }
        }
        public static readonly DependencyProperty IsShowScoreProperty =
            DependencyProperty.Register("IsShowScore", typeof(bool), typeof(SolnoRoCommentControl), new PropertyMetadata(false));

        /// <summary>
        /// Read at the same moment as IsShowScore and controls whether the two image slots are
        /// offered for a new comment.
        /// </summary>
        public bool IsShowUploadImage
        {
            get { return (bool)GetValue(IsShowUploadImageProperty); }
            set { SetValue(IsShowUploadImageProperty, value); }
        }
        public static readonly DependencyProperty IsShowUploadImageProperty =
            DependencyProperty.Register("IsShowUploadImage", typeof(bool), typeof(SolnoRoCommentControl), new PropertyMetadata(false));

        /// <summary>
        /// Loaded binds this, and the template and selector below, to both ccHeaderContent and the
        /// list's header.
        /// </summary>
        public object HeaderContent
        {
            get { return GetValue(HeaderContentProperty); }
            set { SetValue(HeaderContentProperty, value); }
        }
        public static readonly DependencyProperty HeaderContentProperty =
            DependencyProperty.Register("HeaderContent", typeof(object), typeof(SolnoRoCommentControl), new PropertyMetadata(null));

        public DataTemplate HeaderContentTemplate
        {
            get { return (DataTemplate)GetValue(HeaderContentTemplateProperty); }
            set { SetValue(HeaderContentTemplateProperty, value); }
        }
        public static readonly DependencyProperty HeaderContentTemplateProperty =
            DependencyProperty.Register("HeaderContentTemplate", typeof(DataTemplate), typeof(SolnoRoCommentControl), new PropertyMetadata(null));

        /// <summary>
        /// The property name is spelled this way both in the registration and in the PropertyPath
        /// strings in Loaded, so any rename has to change all of them together.
        /// </summary>
        public DataTemplateSelector HeaderContentTemlateSelector
        {
            get { return (DataTemplateSelector)GetValue(HeaderContentTemlateSelectorProperty); }
            set { SetValue(HeaderContentTemlateSelectorProperty, value); }
        }
        public static readonly DependencyProperty HeaderContentTemlateSelectorProperty =
            DependencyProperty.Register("HeaderContentTemlateSelector", typeof(DataTemplateSelector), typeof(SolnoRoCommentControl), new PropertyMetadata(null));

        #endregion

        #region 变量 
        /// <summary>
        /// Page numbers start at 1. LoadCommentList requests this page, LoadMoreCommentList
        /// advances it, and a successful new comment resets it to 1.
        /// </summary>
        private int pageIndex = 1;
        /// <summary>
        /// Set only from the response for page 1 and compared against pageIndex to decide when the
        /// list is fully loaded.
        /// </summary>
        private int pageCount;

        /// <summary>
        /// Assigned in Loaded from the DataContext; every service request and notification below
        /// goes through it.
        /// </summary>
        private ValdaTor.ViewModelBase vm;

        /// <summary>
        /// While non-null, sending posts a reply to this comment. Its SelectedReplyInfo decides
        /// whether the reply targets the comment itself or one of its replies.
        /// </summary>
        private CommentItemInfoEx replyItem = null;
        #endregion

        #region 回调事件
        private static void OnIsPublishCommentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true does anything; the panel is closed by CloseSendCommentClick,
            // not by a change to false.
            if ((bool)e.NewValue == true)
            {
                // The property is registered on this type, so d is this control.
                var control = d as SolnoRoCommentControl;
                control.gdScore.Visibility = control.IsShowScore ? Visibility.Visible : Visibility.Collapsed;
                control.tbDesc.Visibility = control.IsShowScore ? Visibility.Visible : Visibility.Collapsed;
                control.spUpImg.Visibility = control.IsShowUploadImage ? Visibility.Visible : Visibility.Collapsed;

                // The title and placeholder are reset because reply mode overwrites both.
                control.cmtTitle.Text = "发表评论";
                control.txtCmtContent.Placeholder = control.CommentWatermark;
                control.gdWriteComment.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region 界面区域
        /// <summary>
        /// 发表评论
        /// </summary>
        private async void SendCommentClick(object sender, RoutedEventArgs e)
        {
            // No reply target was chosen, so this posts a new comment with any attached images.
            if (this.replyItem == null)
            {
                // A null text counts as length 0. Lengths 0 to 3 are rejected and 4 passes; for
                // example "abc" stops here while "abcd" goes on.
                if ((this.txtCmtContent.Text?.Length ?? 0) < 4)
                {
                    this.vm?.NotifyInfo("评论字数需要大于4字");

                    return;
                }

                // The loading state is shown before the uploads so it covers both the uploads and
                // the submit. Every exit after this point turns it off again.
                await this.vm?.LoadingOperate(true, "发表中...");

                var request = new CommentRequestInfo
                {
                    CommentTarget = this.CommentId,
                    CommentType = this.CommentType,
                    NickName = AppConfigDataInfo.UserName,
                    Content = this.txtCmtContent.Text,
                    AttachmentList = new List<CommentRequestAttachInfo>()
                };

                // Each image is uploaded before the comment is sent. An empty URL abandons the
                // whole submission, so no comment is posted.
                if (this.imgPath1.Source != null)
                {
                    var file1 = await this.UploadImage(this.imgPath1.Source);

                    if (string.IsNullOrEmpty(file1))
                    {
                        this.vm?.NotifyInfo("发表失败，请重新发表");
                        await this.vm?.LoadingOperate(false, "");

                        return;
                    }

                    // SortNum is the count of attachments so far, which gives 0 to the first image
                    // added and 1 to the second. The extension is fixed because UploadImage always
                    // stores a .jpg path.
                    request.AttachmentList.Add(new CommentRequestAttachInfo
                    {
                        FilePath = file1,
                        SortNum = request.AttachmentList.Count,
                        Extension = "jpg",
                        ContentFlag = 2
                    });
                }

                // A second image can only exist while the first one does, because
                // DeleteOneImageClick moves image 2 into slot 1.
                if (this.imgPath2.Source != null)
                {
                    var file2 = await this.UploadImage(this.imgPath2.Source);

                    if (string.IsNullOrEmpty(file2))
                    {
                        this.vm?.NotifyInfo("发表失败，请重新发表");
                        await this.vm?.LoadingOperate(false, "");

                        return;
                    }

                    request.AttachmentList.Add(new CommentRequestAttachInfo
                    {
                        FilePath = file2,
                        SortNum = request.AttachmentList.Count,
                        Extension = "jpg",
                        ContentFlag = 2
                    });
                }

                // A null result or a null Data value is treated as failure below.
                var result = await this.vm?.DataHandle(() =>
                {
                    return RaldaVel.CourseService.ServiceInstance.WriteCommentRequestSubmit(request);
                });

                // On success the panel is closed, which clears the text, both images and
                // replyItem. The list is then emptied and page 1 reloaded so the new comment comes
                // from the server.
                if (result?.Data != null)
                {
                    await this.vm?.LoadingOperate(false, "");

                    //关闭发送界面
                    CloseSendCommentClick(this.imgClose, null);

                    //清空数据
                    this.pageIndex = 1;
                    // Cleared so that loading more pages is allowed again after the reset.
                    this.lvExList.IsAllLoaded = false;
                    this.CommentList?.Clear();

                    await this.vm?.LoadingDataOperateInfo(this.LoadCommentList());
                }
                else
                {
                    this.vm?.NotifyInfo("发表失败，请重新发表");
                    await this.vm?.LoadingOperate(false, "");
                }
            }
            else
            {
                // Reply branch. Text of length 2 or more passes, for example "ok"; length 0 or 1
                // is rejected.
                if ((this.txtCmtContent.Text?.Length ?? 0) < 2)
                {
                    this.vm?.NotifyInfo("评论字数需要大于2字");

                    return;
                }

                await this.vm?.LoadingOperate(true, "回复中...");

                // The arguments are the comment id, the user name, the text, the target reply id
                // (0 when replying to the comment itself) and a flag that is true exactly in that
                // case.
                var result = await this.vm?.DataHandle(() =>
                {
                    return RaldaVel.CourseService.ServiceInstance.ReplyCommentRequestSubmit
                    (this.replyItem.CommentInfo.CommentId, AppConfigDataInfo.UserName, this.txtCmtContent.Text, this.replyItem.SelectedReplyInfo == null ? 0 : this.replyItem.SelectedReplyInfo.ReplyInfo.ReplyId, this.replyItem.SelectedReplyInfo == null);
                });

                if (result?.Data != null)
                {
                    // A comment that had no replies gets a new collection, and its reply area is
                    // switched on.
                    if (this.replyItem.ReplyList == null)
                    {
                        this.replyItem.ReplyList = new BindableCollection<CommentReplyInfoEx>();
                        this.replyItem.IsExistsReply = true;
                    }

                    // The reply from the response is added locally without reloading.
                    // IsShowReplyOrther is true when the response names a target user.
                    this.replyItem.ReplyList.Add(new CommentReplyInfoEx
                    {
                        ReplyInfo = result.Data,
                        IsShowReplyOrther = !string.IsNullOrEmpty(result.Data.TouserName)
                    });

                    this.vm?.NotifyInfo("回复成功");

                    CloseSendCommentClick(imgClose, null);
                }
                else
                {
                    this.vm?.NotifyInfo("回复失败");
                }

                // In this branch the loading state is hidden once, for both success and failure.
                await this.vm?.LoadingOperate(false, "");
            }
        }

        /// <summary>
        /// 删除第二张图片
        /// </summary>
        private void DeleteTwoImageClick(object sender, MouseButtonEventArgs e)
        {
            // Puts slot 2 back to its add-image state.
            this.imgPath2.Source = null;

            this.bdDel2.Visibility = Visibility.Collapsed;
            this.imgPath2.Visibility = Visibility.Collapsed;
            this.bdImg2.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 添加第二张图片
        /// </summary>
        private void AddTwoImageClick(object sender, MouseButtonEventArgs e)
        {
            // Single selection, limited to jpg, png and bmp files.
            var dialog = new OpenFileDialog { Multiselect = false, Title = "请选择图片", Filter = "图片文件(*.jpg,*.png,*.bmp)|*.jpg;*.png;*.bmp" };

            if (dialog.ShowDialog() == true)
            {
                this.bdImg2.Visibility = Visibility.Collapsed;
                this.imgPath2.Visibility = Visibility.Visible;
                // Stored as a BitmapImage, which is the type UploadImage casts the source to.
                this.imgPath2.Source = new BitmapImage(new Uri(dialog.FileName));

                this.bdDel2.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 删除图片
        /// </summary>
        private void DeleteOneImageClick(object sender, MouseButtonEventArgs e)
        {
            // With no second image, slot 1 is cleared and slot 2 is hidden completely, because
            // slot 2 is only offered once slot 1 holds an image.
            if (this.imgPath2.Source == null)
            {
                this.gdShowImg2.Visibility = Visibility.Collapsed;
                this.imgPath1.Source = null;

                this.bdDel1.Visibility = Visibility.Collapsed;
                this.imgPath1.Visibility = Visibility.Collapsed;
                this.bdImg1.Visibility = Visibility.Visible;
            }
            else
            {
                // With a second image, that image moves into slot 1 and slot 2 is reset, so images
                // always fill the slots from the first one onward.
                this.imgPath1.Source = this.imgPath2.Source;
                this.DeleteTwoImageClick(this.bdDel2, e);
            }
        }

        /// <summary>
        /// 添加图片
        /// </summary>
        private void AddOneImageClick(object sender, MouseButtonEventArgs e)
        {
            var dialog = new OpenFileDialog { Multiselect = false, Title = "请选择图片", Filter = "图片文件(*.jpg,*.png,*.bmp)|*.jpg;*.png;*.bmp" };

            if (dialog.ShowDialog() == true)
            {
                this.bdImg1.Visibility = Visibility.Collapsed;
                this.imgPath1.Visibility = Visibility.Visible;
                this.imgPath1.Source = new BitmapImage(new Uri(dialog.FileName));

                this.bdDel1.Visibility = Visibility.Visible;

                // Slot 2 becomes available only after a first image has been chosen.
                this.gdShowImg2.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 关闭发送评论界面
        /// </summary>
        private void CloseSendCommentClick(object sender, MouseButtonEventArgs e)
        {
            // Also called after a successful send, with a null event argument, to reset the panel.
            this.gdWriteComment.Visibility = Visibility.Collapsed;

            this.txtCmtContent.Text = null;

            // Slot 2 is cleared before slot 1 so that DeleteOneImageClick finds no second image
            // and takes the full reset path. In the reverse order, slot 1 would take over slot 2's
            // image instead of being cleared.
            if (this.imgPath2 != null)
            {
                this.DeleteTwoImageClick(this.bdDel2, e);
            }

            if (this.imgPath1 != null)
            {
                this.DeleteOneImageClick(this.bdDel1, e);
            }

            // Clearing the target makes the next opening a new comment unless a reply handler sets
            // it again.
            this.replyItem = null;
        }

        /// <summary>
        /// 删除评论
        /// </summary>
        private async void DeleteCommentClick(object sender, MouseButtonEventArgs e)
        {
            // The sender is an image inside an item template, so its DataContext is the comment
            // item.
            var exSender = sender as System.Windows.Controls.Image;
            var selectedInfo = exSender.DataContext as CommentItemInfoEx;

            if (selectedInfo != null)
            {
                // On success the item is removed from the shared collection; on failure only a
                // notification is shown.
                await this.vm?.LoadingDataOperateInfo(Task.Run(async () =>
                {
                    if (await RaldaVel.CourseService.ServiceInstance.DeleteCommentInfo(selectedInfo.CommentInfo.CommentId))
                    {
                        this.CommentList.Remove(selectedInfo);
                    }
                    else
                    {
                        this.vm?.NotifyInfo("删除失败");
                    }
                }), "加载中...", true);


                // Also true when CommentList is null. Deleting the last comment switches to the
                // empty state, which LoadCommentList itself never does.
                if (!(this.CommentList?.Count > 0))
                {
                    this.lvExList.Visibility = Visibility.Collapsed;
                    this.gdNoList.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 回复评价
        /// </summary>
        private void CommentReplyClick(object sender, MouseButtonEventArgs e)
        {
            var exSender = sender as System.Windows.Controls.Image;
            var selectedInfo = exSender.DataContext as CommentItemInfoEx;

            if (selectedInfo != null)
            {
                // Replies are text only, so the score, description and image areas are hidden.
                this.gdScore.Visibility = Visibility.Collapsed;
                this.tbDesc.Visibility = Visibility.Collapsed;

                this.spUpImg.Visibility = Visibility.Collapsed;

                this.cmtTitle.Text = "回复评论";
                this.txtCmtContent.Placeholder = "回复" + selectedInfo.CommentInfo.NickName;
                // Clearing the selected reply makes the send target the comment itself, with reply
                // id 0 and the flag true.
                selectedInfo.SelectedReplyInfo = null;
                this.replyItem = selectedInfo;
                this.gdWriteComment.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 点赞
        /// </summary>
        private async void CommentPraiseClick(object sender, MouseButtonEventArgs e)
        {
            var exSender = sender as System.Windows.Controls.Image;
            var selectedInfo = exSender.DataContext as CommentItemInfoEx;

            if (selectedInfo != null)
            {
                // Skips comments already marked praised, so a second click does nothing.
                if (selectedInfo.CommentInfo?.IsPraise != 1)
                {
                    await this.vm?.LoadingDataOperateInfo(Task.Run(async () =>
                    {
                        var result = await RaldaVel.CourseService.ServiceInstance.PraiseCommentRequestSubmit(selectedInfo.CommentInfo.CommentId);

                        // 0 means failure and 1 means success; any other value changes nothing.
                        switch (result)
                        {
                            case 0:
                                this.vm?.NotifyInfo("赞失败");
                                break;
                            case 1:
                                // The count is the loaded server count plus one, for example 5
                                // becomes 6. Setting IsPraise to 1 blocks further clicks on this
                                // item.
                                selectedInfo.PraiseNum = selectedInfo.CommentInfo.PraiseCount + 1;
                                selectedInfo.IsPraised = true;
                                // The same colour value LoadCommentList gives to items loaded as
                                // praised.
                                selectedInfo.PraiseForeground = "#FFFF3300";
                                selectedInfo.CommentInfo.IsPraise = 1;

                                break;
                        }
                    }), "加载中...", true);
                }
            }
        }

        /// <summary>
        /// 关闭图片
        /// </summary>
        private void CloseBigImageClick(object sender, MouseButtonEventArgs e)
        {
            this.gdBigImageMask.Visibility = Visibility.Collapsed;

            // The source is cleared so the mask does not keep the last image.
            this.imgBig.Source = null;
        }

        /// <summary>
        /// 图片单击
        /// </summary>
        private void ImageClick(object sender, MouseButtonEventArgs e)
        {
            // The sender is an image in an attachment template, and its DataContext is the
            // attachment.
            var exSender = sender as RalletraControl.Controls.SCImage;
            var selectedInfo = exSender.DataContext as CommentAttachInfo;

            if (selectedInfo != null)
            {
                this.imgBig.Source = selectedInfo.FileUrl;
                this.gdBigImageMask.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 回复信息
        /// </summary>
        private void ReplyInfoClick(object sender, MouseButtonEventArgs e)
        {
            // The sender is the grid of one reply, so its DataContext is that reply.
            var exSender = sender as System.Windows.Controls.Grid;
            var selectedInfo = exSender.DataContext as CommentReplyInfoEx;

            if (selectedInfo != null)
            {
                // Finds the parent comment by searching every loaded comment's replies for this
                // ReplyId. SingleOrDefault throws when more than one match exists, so reply ids
                // have to be unique across the loaded comments.
                var selectedCmt = this.CommentList?.SingleOrDefault(p => p.ReplyList?.SingleOrDefault(r => r.ReplyInfo.ReplyId == selectedInfo.ReplyInfo.ReplyId) != null);

                if (selectedCmt != null)
                {
                    this.gdScore.Visibility = Visibility.Collapsed;
                    this.tbDesc.Visibility = Visibility.Collapsed;

                    this.spUpImg.Visibility = Visibility.Collapsed;

                    this.cmtTitle.Text = "回复评论";
                    this.txtCmtContent.Placeholder = "回复" + selectedInfo.ReplyInfo.NickName;
                    // Recording the selected reply makes the send pass its ReplyId with the flag
                    // false.
                    selectedCmt.SelectedReplyInfo = selectedInfo;
                    this.replyItem = selectedCmt;
                    this.gdWriteComment.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 加载更多评论回复
        /// </summary>
        private async void MoreReplyClick(object sender, MouseButtonEventArgs e)
        {
            var exSender = sender as TextBlock;
            var selectedInfo = exSender.DataContext as CommentItemInfoEx;

            if (selectedInfo != null)
            {
                // Fetches the full detail of the comment to get all of its replies.
                var result = await this.vm?.DataHandle(() =>
                {
                    return RaldaVel.CourseService.ServiceInstance.GetCourseCommentDetailInfo(selectedInfo.CommentInfo.CommentId);
                });

                if (result?.Data?.ReplyList?.Count > 0)
                {
                    // A comment loaded without inline replies has no collection yet; it is created
                    // and the reply area turned on, as for a first reply.
                    if (selectedInfo.ReplyList == null)
                    {
                        selectedInfo.ReplyList = new BindableCollection<CommentReplyInfoEx>();
                        selectedInfo.IsExistsReply = true;
                    }

                    // Only replies whose ReplyId is not already shown are added. For example, with
                    // 101 and 102 shown and 101 to 105 returned, 103 to 105 are appended. The
                    // filter runs fully in ToList before AddRange, so the list does not change
                    // while it is being read.
                    RalletraControl.Common.EnumerableExtension.AddRange(selectedInfo.ReplyList, result.Data.ReplyList.Where(p => !selectedInfo.ReplyList.Select(sr => sr.ReplyInfo.ReplyId).Contains(p.ReplyId)).Select(p => new CommentReplyInfoEx
                    {
                        ReplyInfo = p,
                        IsShowReplyOrther = !string.IsNullOrEmpty(p.TouserName)
                    }).ToList());

                    await Task.Delay(100);

                    // The "more" link is hidden only when the detail returned replies; otherwise
                    // it stays visible.
                    selectedInfo.IsExistsMoreReply = false;
                }
            }
        }
        #endregion

        #region 方法
        private async void LoadMoreCommentList(object sender, EventArgs e)
        {
            // Marks a fetch as in progress; it is set back at the end.
            this.lvExList.IsLoadingFinished = false;

            // With an empty list the same page is requested again instead of moving on to the next
            // one.
            if (this.CommentList?.Count > 0)
            {
                this.pageIndex++;
            }

            await this.LoadCommentList();

            // For example, with pageCount 3 the list is marked fully loaded once page 3 has been
            // requested. pageIndex still advances even when a page returns nothing.
            if (this.CommentList?.Count > 0 && this.pageIndex >= this.pageCount)
            {
                this.lvExList.IsAllLoaded = true;
            }

            this.lvExList.IsLoadingFinished = true;
        }

        private async void SolnoRoCommentControlLoaded(object sender, RoutedEventArgs e)
        {
            // The bindings are made in code with this control as Source, so they do not depend on
            // the DataContext, which is the view model.
            this.ccHeaderContent.SetBinding(ContentControl.ContentProperty, new Binding { Source = this, Path = new PropertyPath("HeaderContent") });
            this.ccHeaderContent.SetBinding(ContentControl.ContentTemplateProperty, new Binding { Source = this, Path = new PropertyPath("HeaderContentTemplate") });
            this.ccHeaderContent.SetBinding(ContentControl.ContentTemplateSelectorProperty, new Binding { Source = this, Path = new PropertyPath("HeaderContentTemlateSelector") });

            this.lvExList.SetBinding(RalletraControl.Controls.SCListView.HeaderProperty, new Binding { Source = this, Path = new PropertyPath("HeaderContent") });
            this.lvExList.SetBinding(RalletraControl.Controls.SCListView.HeaderTemplateProperty, new Binding { Source = this, Path = new PropertyPath("HeaderContentTemplate") });
            this.lvExList.SetBinding(RalletraControl.Controls.SCListView.HeaderTemplateSelectorProperty, new Binding { Source = this, Path = new PropertyPath("HeaderContentTemlateSelector") });
            this.lvExList.SetBinding(RalletraControl.Controls.SCListView.BottomShowHorizontalAlignmentProperty, new Binding { Source = this, Path = new PropertyPath("ItemHorizontalAlignment") });
            this.lvExList.SetBinding(RalletraControl.Controls.SCListView.BootomWidthProperty, new Binding { Source = this, Path = new PropertyPath("ItemWidth") });
            this.lvExList.SetBinding(ItemsControl.ItemsSourceProperty, new Binding { Source = this, Path = new PropertyPath("CommentList") });

            this.gdWriteComment.SetBinding(MarginProperty, new Binding { Source = this, Path = new PropertyPath("MaskMargin") });
            this.gdBigImageMask.SetBinding(MarginProperty, new Binding { Source = this, Path = new PropertyPath("MaskMargin") });

            this.spNoList.SetBinding(HorizontalAlignmentProperty, new Binding { Source = this, Path = new PropertyPath("ItemHorizontalAlignment") });
            this.spNoList.SetBinding(WidthProperty, new Binding { Source = this, Path = new PropertyPath("ItemWidth") });
            this.imgNoList.SetBinding(WidthProperty, new Binding { Source = this, Path = new PropertyPath("NoListDefaultImgWidth") });

            // Created before the first load so that LoadCommentList has a collection to append to.
            if (this.CommentList == null)
            {
                this.CommentList = new BindableCollection<CommentItemInfoEx>();
            }

            // If the DataContext is not a ViewModelBase, nothing is loaded and vm stays null.
            this.vm = this.DataContext as ValdaTor.ViewModelBase;

            if (this.vm != null)
            {
                await this.vm.LoadingDataOperateInfo(this.LoadCommentList());
            }

            // Assigning the collection directly replaces the ItemsSource binding set above, so the
            // list shows exactly this instance.
            this.lvExList.ItemsSource = this.CommentList;
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        private async Task<string> UploadImage(ImageSource source)
        {
            if (source != null)
            {
                // The stream is rewound before upload so that it is read from the start.
                var imageStream = ImageHelper.ConverterImage(source as BitmapImage);

                imageStream.Seek(0, System.IO.SeekOrigin.Begin);

                // Builds comment/year/month/userId_commentId_unixTime_random.jpg, with the month
                // padded to two digits, so March becomes 03.
                var savePath = string.Format("comment/{0}/{1:00}/{2}_{3}_{4}_{5}.jpg",
               DateTime.Now.Year, DateTime.Now.Month, AppConfigDataInfo.UserId, this.CommentId, DateTime.Now.DateTimeToUnixTime(true), CommonHelper.RandomGetCountString(4));

                // The returned URL becomes the attachment FilePath; callers treat an empty value
                // as a failed upload.
                var fileUrl = await RaldaVel.FileService.ServiceInstance.FileUpload(1, savePath, imageStream);
                imageStream.Dispose();

                return fileUrl;
            }

            // A null source returns null, which callers treat the same way as a failed upload.
            return null;
        }

        /// <summary>
        /// 获取评论
        /// </summary>
        private async Task LoadCommentList()
        {
            // Requests the page held in pageIndex for the current target.
            var result = await this.vm?.DataHandle(() =>
            {
                return RaldaVel.CourseService.ServiceInstance.GetCourseCommentList(this.CommentId, this.CommentType, this.pageIndex);
            });

            // An empty or failed result changes nothing, not even pageCount.
            if (result?.Data?.Count > 0)
            {
                // Each server item is wrapped for display. IsExistsMoreReply and ReplayMoreNum
                // compare the inline replies with ReplyNum; for example, 3 inline replies of 7
                // gives true and 4. The delete button is shown only for the current user's own
                // comments.
                RalletraControl.Common.EnumerableExtension.AddRange(this.CommentList, result.Data.Select(p => new CommentItemInfoEx
                {
                    CommentInfo = p,
                    CommentDate = p.DateLine.ToCalculateTime(),
                    ReplyList = p.ReplyList?.Select(r => new CommentReplyInfoEx { ReplyInfo = r, IsShowReplyOrther = !string.IsNullOrEmpty(r.TouserName) })?.ToBindableCollection(),
                    IsExistsMoreReply = (p.ReplyList?.Count ?? 0) < p.ReplyNum,
                    ReplayMoreNum = p.ReplyNum - (p.ReplyList?.Count ?? 0),
                    IsShowLocation = !string.IsNullOrEmpty(p.LocationCity),
                    IsExistsImage = p.Attachments?.Count > 0,
                    IsExistsReply = p.ReplyList?.Count > 0,
                    IsPraised = p.IsPraise == 1,
                    PraiseNum = p.PraiseCount,
                    PraiseForeground = p.IsPraise == 1 ? "#FFFF3300" : "#FF5E676E",
                    IsShowDelete = p.Uid == AppConfigDataInfo.UserId,
                    CommentWidth = this.ItemWidth,
                    CommentHorizontal = this.ItemHorizontalAlignment
                })?.ToList());

                // Only the first page sets pageCount and switches from the empty state to the
                // list.
                if (this.pageIndex == 1)
                {
                    this.pageCount = result.PageCount;

                    if (this.CommentList.Count > 0)
                    {
                        this.lvExList.Visibility = Visibility.Visible;
                        this.gdNoList.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
        #endregion
    }
}
