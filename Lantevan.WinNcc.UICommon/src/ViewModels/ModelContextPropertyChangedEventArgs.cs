/*
 * Carries only a property name, giving property changes on a model context their own
 * PropertyChangedEventArgs type.
 */
using System.ComponentModel;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Аргументы события "свойство контекста изменилось"
    /// </summary>
    public class ModelContextPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public ModelContextPropertyChangedEventArgs(string propertyName)
            : base(propertyName)
        {
        }
    }
}
