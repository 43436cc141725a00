/*
 * Image utilities built on System.Drawing and WPF imaging. They make a scaled JPEG thumbnail at a
 * chosen quality, convert images to JPEG in rewound MemoryStreams, resize to a fixed size and crop
 * a rectangle into a JPEG file. Methods that return a stream hand it to the caller, who must
 * dispose it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace QuaroDor
{
    public class ImageHelper
    {
        /// <summary>
        /// 压缩图片 倍数压缩
        /// </summary>
        /// <param name="sourceFile">图片路径</param>
        /// <param name="quality">压缩质量0-100</param>
        /// <param name="multiple">图片为原图的几分之几（放大倍数）</param>
        /// <param name="outputFile">压缩后保存路径</param>
        /// <returns></returns>
        public static bool GetThumbnail(string sourceFile, long quality, int multiple, string outputFile)
        {
            // Any failure, such as a missing file or no JPEG encoder, is reported as false instead
            // of being thrown.
            try
            {
                using Bitmap bitmap = new Bitmap(sourceFile);
                ImageCodecInfo encoderInfo = GetEncoderInfo("image/jpeg");
                System.Drawing.Imaging.Encoder qualityEncoder = System.Drawing.Imaging.Encoder.Quality;
                EncoderParameters encoderParameters = new EncoderParameters(1);
                // Quality is passed as a long, the value type the JPEG quality parameter takes.
                EncoderParameter encoderParameter = new EncoderParameter(qualityEncoder, quality);
                encoderParameters.Param[0] = encoderParameter;
                float width = bitmap.Width;
                float height = bitmap.Height;
                using Bitmap thumbnail = new Bitmap((int)(width / multiple), (int)(height / multiple));
                var graphics = Graphics.FromImage(thumbnail);
                graphics.DrawImage(bitmap, 0f, 0f, width / multiple, height / multiple);
                graphics.Dispose();
                thumbnail.Save(outputFile, encoderInfo, encoderParameters);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static Stream ConverterImage(BitmapImage bitImage)
        {
            if (bitImage != null)
            {
                // Not disposed here; it is rewound to 0 so the caller reads from the start.
                MemoryStream stream = new MemoryStream();
                JpegBitmapEncoder jpg = new JpegBitmapEncoder();
                jpg.Frames.Add(BitmapFrame.Create(bitImage));
                jpg.Save(stream);
                stream.Position = 0;
                return stream;
            }
            return null;
        }

        public static Stream ConverterImage(string sourcePath)
        {
            MemoryStream stream = new MemoryStream();
            using (Bitmap bitmap = new Bitmap(sourcePath))
            {
                // The stream outlives the bitmap's using block because the JPEG bytes are already
                // written into it.
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                stream.Position = 0;
                return stream;
            }
        }

        /// <summary>
        /// Stretches the image to exactly width by height, so the aspect ratio changes unless the
        /// arguments preserve it.
        /// </summary>
        public static Stream FillImageSize(string sourcePath, int width, int height)
        {
            MemoryStream stream = new MemoryStream();
            /**
             * 调用一个构造方法，指定文件源地址，要进行的变换  
             * Bitmap(Image original, int width, int height) 
             * 创建一个新的图像使用具有指定的大小的指定图像。
             */
            //根据源文件地址获得图片
            using (Image img = new Bitmap(sourcePath))
            //根据指明的宽高比列缩小图片
            using (Bitmap bitmap = new Bitmap(img, width, height))
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                stream.Position = 0;
                //返回缩小处理之后的图片的输入流
                return stream;
            }
        }

        //fromImagePath:需要截取的图片路径，offsetX：X位偏移量，offsetY：Y位偏移量，toImagePath：截取后保存的图片路径，width需要截取的宽度，height需要截取的高度
        public static void CaptureImage(string fromImagePath, int offsetX, int offsetY, string toImagePath, int width, int height)
        {
            Image pic = Image.FromFile(fromImagePath);

            Bitmap bitmap = new Bitmap(width, height);
            Graphics graphics = Graphics.FromImage(bitmap);
            // Copies the source rectangle at offsetX, offsetY, of width by height, to the new
            // bitmap's top-left corner, measured in pixels.
            graphics.DrawImage(pic, 0, 0, new Rectangle(offsetX, offsetY, width, height), GraphicsUnit.Pixel);
            // GetHbitmap creates a GDI bitmap that the runtime does not free, so the DeleteObject
            // call below releases it after the copy is saved.
            IntPtr hBitmap = bitmap.GetHbitmap();
            Bitmap result = Bitmap.FromHbitmap(hBitmap);
            result.Save(toImagePath, ImageFormat.Jpeg);
            result.Dispose();
            DeleteObject(hBitmap);
            graphics.Dispose();
            bitmap.Dispose();
            pic.Dispose();
        }

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        private static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            ImageCodecInfo[] imageEncoders = ImageCodecInfo.GetImageEncoders();
            // Linear search of the installed encoders by MIME type. It returns null when none
            // matches, which makes GetThumbnail's save fail.
            for (int i = 0; i < imageEncoders.Length; i++)
            {
                if (imageEncoders[i].MimeType == mimeType)
                {
                    return imageEncoders[i];
                }
            }

            return null;
        }
    }
}
