/*
 * Plain data for one attachment-question entry, text or image with a line anchor point. These
 * auto-properties raise no change notifications, so changes made in code do not reach bound views.
 */
using System.Windows;

namespace RenraVex
{
    public class AttachmentProblemItemInfo
    {
        public int Id { get; set; }
        public string Text { get; set; }

        public byte[] ImageBytes { get; set; }

        public string ImageUrl { get; set; }

        public bool IsImage { get; set; }

        public Point LinePoint { get; set; }

        public int CorrectNo { get; set; }

        public int SelectedNo { get; set; }

        public bool IsSelected { get; set; }
        public bool IsLine { get; set; }
    }
}
