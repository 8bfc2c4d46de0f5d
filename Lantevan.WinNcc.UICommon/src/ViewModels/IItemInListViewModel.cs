using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.ViewModels;
using System.ComponentModel;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// An item view model hosted in a list, with a tooltip and a post-build hook.
    /// </summary>
    public interface IItemInListViewModel :
        IViewModel,
        INotifyPropertyChanged
    {
        /// <summary>
        /// Свойство содержит Tooltip для модели
        /// </summary>
        string ToolTip { get; set; }

        /// <summary>
        /// Обработчик события после формирования модели в списке.
        /// Не забудьте добавить обработку события в IListViewModel, если данный метод 
        /// вызывается неявно.
        /// </summary>
        /// <param name="parentContext">Родительская модель, "владеющая" данной моделью.</param>
        void PostProcessModel(BaseDto parentContext);
    }
}
