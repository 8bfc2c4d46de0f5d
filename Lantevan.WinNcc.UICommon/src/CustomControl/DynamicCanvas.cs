/*
 * Sizes the canvas to enclose its children. Every child is measured with unlimited space, and the
 * result is the farthest right edge and bottom edge reached by any child.
 */
namespace Lantevan.WinNcc.UICommon.CustomControl
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    ///     Canvas с поддержкой DynamicSize, растягивающий свои размеры в зависимости от размеров содержимого.
    /// </summary>
    public class DynamicCanvas : Canvas
    {
        /// <summary>
        ///     Измерение контроля
        /// </summary>
        /// <param name="constraint">Доступное пространство для измерения</param>
        /// <returns>Реальные размеры контрола</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // Children are measured with infinite space so that each reports its natural size; the
            // constraint passed in is not used.
            Size desiredSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            double maxHeight = 0, maxWidth = 0;
            foreach (UIElement element in InternalChildren)
            {
                if (element == null)
                {
                    continue;
                }

                element.Measure(desiredSize);
                var elementLeft = GetLeft(element);
                var elementTop = GetTop(element);

                // A child's right edge is Left plus its desired width, e.g. Left 10 and width 50
                // give 60. An unset Left or Top is NaN, every comparison with NaN is false, and so
                // that child adds nothing to the size.
                elementLeft += element.DesiredSize.Width;
                elementTop += element.DesiredSize.Height;

                maxWidth = maxWidth < elementLeft ? elementLeft : maxWidth;
                maxHeight = maxHeight < elementTop ? elementTop : maxHeight;
            }

            return new Size
            {
                Height = maxHeight,
                Width = maxWidth
            };
        }
    }
}
