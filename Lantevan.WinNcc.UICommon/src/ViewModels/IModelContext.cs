using System;
using System.Collections.Generic;
using System.Windows;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Интерфейс ModelContext.
    /// Предоставляет слабую ссылку для регистрации подписки на её обновление.
    /// </summary>
    public interface IModelContextBase
    {
        /// <summary>
        /// Событие обновления значения в ModelContext.
        /// </summary>
        event EventHandler<ModelContextUpdatedEventArgs> OnValueUpdated;
    }
    /// <summary>
    /// Контекст данных ViewModel
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IModelContext<T> : IWeakEventListener, IModelContextBase
    {
        /// <summary>
        /// Список измененных после обновления свойств.
        /// </summary>
        IList<string> ChangedProperties { get; }
        /// <summary>
        /// Показывает, отображаются ли расширенные сведения.
        /// </summary>
        bool LoadFullData { get; set; }
        /// <summary>
        /// Прокси
        /// </summary>
        dynamic Proxy { get; }
        /// <summary>
        /// Значение контекста данных
        /// </summary>
        T Value { get; set; }
        /// <summary>
        /// Обновить значения в модели
        /// </summary>
        void Refresh();
    }
}
