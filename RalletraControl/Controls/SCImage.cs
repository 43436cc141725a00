/*
 * Replaces the Image's ImageSource-typed Source with a string Source. Each change converts the
 * string into a BitmapImage and writes it to the base Image.SourceProperty. Blank or unloadable
 * paths give null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 图片, Source 为路径或网址
    /// </summary>
    public class SCImage : Image
    {
        public static new readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(nameof(Source), typeof(string), typeof(SCImage), new PropertyMetadata(null, OnSourceChanged));

        /// <summary>
        /// 图片路径(本地文件、网址, 或以/开头的程序资源)
        /// </summary>
        public new string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(Image.SourceProperty, CreateImageSource(e.NewValue as string));
        }

        private static ImageSource CreateImageSource(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }
            try
            {
                var isResource = path.StartsWith("/") && !path.StartsWith("//");
                if (isResource || !Uri.TryCreate(path, UriKind.Absolute, out var uri))
                {
                    uri = new Uri("pack://application:,,,/" + path.TrimStart('/'), UriKind.Absolute);
                }
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = uri;
                // OnLoad reads the whole image during EndInit, so a local file is not held open
                // afterward.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                return bitmap;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
