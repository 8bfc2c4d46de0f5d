/*
 * Converts a Bgra32 bitmap into a grey copy for data binding by averaging each pixel's blue, green
 * and red bytes and keeping its alpha. Any other value or pixel format is returned unchanged, and
 * converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Lantevan.WinNcc.WinNcc.Converters {
    public class GrayscaleConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is BitmapSource) {
                BitmapSource source = (BitmapSource)value;
                if (source.Format == PixelFormats.Bgra32) {
                    var pixelBytes = new byte[source.PixelHeight * source.PixelWidth * 4];
                    var resultPixelBytes = new byte[pixelBytes.Length];
                    source.CopyPixels(pixelBytes, source.PixelWidth * 4, 0);
                    // Starting at 3 and stepping by 4 puts i on each pixel's alpha byte, so i-3,
                    // i-2 and i-1 are blue, green and red. For example, 30+60+90 = 180, and 180/3
                    // gives 60.
                    for (int i = 3; i < pixelBytes.Length; i += 4) {
                        int value_ = pixelBytes[i - 3] + pixelBytes[i - 2] + pixelBytes[i - 1];
                        if (value_ != 0) {
                            value_ /= 3;
                        }
                        resultPixelBytes[i] = pixelBytes[i];
                        resultPixelBytes[i - 3] = (byte)value_;
                        resultPixelBytes[i - 2] = (byte)value_;
                        resultPixelBytes[i - 1] = (byte)value_;
                    }
                    // The copy is always stamped at 96 DPI, whatever the source DPI, and its
                    // stride of width*4 matches the packed buffer.
                    return BitmapSource.Create(source.PixelWidth, source.PixelHeight, 96, 96, PixelFormats.Bgra32, null, resultPixelBytes, source.PixelWidth * 4);
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
