/*
 * Draws ICO files by decoding every frame of the icon and painting the frame whose size equals the
 * control's Width and Height, falling back to the first frame. Each Source change runs ReadImages,
 * which decodes once per source string into a cache shared by all instances and hands the frames
 * to the instance. A null Source, or one the icon decoder rejects with FileFormatException,
 * switches the instance to ordinary Image rendering.
 */
namespace Lantevan.WinNcc.UICommon.CustomControl
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    ///     Расширеный Image, поддерживающий ICO иконки и имеющий кеширование
    /// </summary>
    public class ExtendedImage : Image
    {
        /// <summary>
        /// Keyed by Source.ToString(). Entries are added on first decode and no code here removes
        /// them, so each icon source is decoded once.
        /// </summary>
        private static readonly IDictionary<string, IEnumerable<Image>> imageCache =
            new Dictionary<string, IEnumerable<Image>>();

        /// <summary>
        /// True means OnRender draws the decoded frames itself; false hands drawing to the base
        /// Image.
        /// </summary>
        private bool isIcoFile = true;
        private IEnumerable<Image> images;

        static ExtendedImage()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtendedImage),
                                                                      new FrameworkPropertyMetadata(typeof(ExtendedImage)));
            // Hooks Source changes so that every new Source is read by ReadImages.
            SourceProperty.OverrideMetadata(typeof(ExtendedImage),
                                            new FrameworkPropertyMetadata(null, OnSourceChanged));
        }

        public ExtendedImage()
        {
            images = new List<Image>();
            // Nearest-neighbour scaling keeps icon pixels hard-edged instead of blurred when the
            // image is scaled.
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.NearestNeighbor);
        }

        /// <summary>
        ///     Отрисовка контрола.
        /// </summary>
        /// <param name="dc">Контекст отрисовки.</param>
        protected override void OnRender(DrawingContext dc)
        {
            if (!isIcoFile)
            {
                base.OnRender(dc);
                return;
            }

            if (!images.Any())
            {
                return;
            }
            var image = images.FirstOrDefault();
            // With no explicit Width or Height, the first frame's size is adopted by setting the
            // property.
            if (double.IsNaN(Width))
            {
                Width = image.Width;
            }

            if (double.IsNaN(Height))
            {
                Height = image.Height;
            }

            // Picks the first frame that matches both dimensions exactly. E.g. with frames of 16,
            // 32 and 48 and a Width and Height of 32, the 32 frame is drawn. With 24, no frame
            // matches, and the first frame is drawn into a 24 by 24 rectangle.
            foreach (var i in images)
            {
                if (i.Width != Width || i.Height != Height)
                {
                    continue;
                }

                image = i;
                break;
            }

            var source = image.Source;
            if (source != null)
            {
                dc.DrawImage(source, new Rect(new Point(), new Size(Width, Height)));
            }
        }

        /// <summary>
        ///     Производит чтение иконки.
        /// </summary>
        /// <param name="depObject">Контрол</param>
        /// <param name="args">Аргументы события.</param>
        private static void OnSourceChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs args)
        {
            if (depObject is ExtendedImage image)
            {
                image.ReadImages();
            }
        }

        /// <summary>
        ///     Чтение изображений.
        /// </summary>
        private void ReadImages()
        {
            try
            {
                if (Source == null)
                {
                    isIcoFile = false;
                    return;
                }
                var strImage = Source.ToString();
                if (!imageCache.ContainsKey(strImage))
                {
                    var imageStream = new IconBitmapDecoder(new Uri(strImage),
                                                            BitmapCreateOptions.PreservePixelFormat,
                                                            BitmapCacheOption.Default);
                    // ToArray builds the Image wrappers now, so the cache holds finished objects
                    // rather than a query that would rerun on each read.
                    imageCache.Add(strImage,
                                   imageStream.Frames.Select(frame =>
                                   new Image
                                   {
                                       Source = frame,
                                       Stretch = Stretch.None,
                                       Width = frame.Width,
                                       Height = frame.Height
                                   })
                                              .ToArray());
                }

                images = imageCache[strImage];
            }
            catch (FileFormatException)
            {
                // A source the icon decoder cannot read as ICO falls back to base Image rendering.
                isIcoFile = false;
            }
            catch (Exception)
            {
                // Any other failure leaves no frames. isIcoFile keeps its previous value, so if it
                // is true, OnRender draws nothing.
                images = new List<Image>();
            }
        }
    }
}
