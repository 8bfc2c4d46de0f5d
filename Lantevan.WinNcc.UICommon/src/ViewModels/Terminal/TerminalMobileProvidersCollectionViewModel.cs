using System;
using System.Windows.Controls;
using Lantevan.WinNcc.Contracts.ConfigSettings.Terminal;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.ViewModels.Terminal
{
    /// <summary>
    /// Представляет модель представления для коллекции мобильных устройств доступа. 
    /// </summary>
    public class TerminalMobileProvidersCollectionViewModel : CollectionViewModelBase<TerminalMobileProviderSettings, TerminalMobileProviderViewModel>
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="TerminalMobileProvidersCollectionViewModel"/>. 
        /// </summary>
        public TerminalMobileProvidersCollectionViewModel(IModelContext<BaseDto> context, Type collectionInListViewModelType = null)
            : base(context, collectionInListViewModelType)
        {
            // Only one provider can be selected at a time, which SelectedProvider relies on.
            SelectionMode = DataGridSelectionMode.Single;
            // The settings are read through a delegate each time the loader runs, so the current
            // USB modem settings of the terminal are used rather than a copy taken here.
            AddDataLoader(new TerminalUsbModemMobileProvidersDataLoader(() => context.Proxy.TerminalWrapper.UsbModemSettings));
        }

        /// <summary>
        /// Получает выбранное устройство доступа.
        /// </summary>
        public TerminalMobileProviderViewModel SelectedProvider
        {
            // Returns null when nothing is selected or the selected item is of another type.
            get { return SelectedItem as TerminalMobileProviderViewModel; }
        }

        /// <summary>
        /// Возвращает хэш-строку, которая используется для обновления коллекции.
        /// </summary>
        /// <returns>Хэш-строка.</returns>
        public override string GetHash()
        {
            // A constant string identifies this collection for refreshes; it does not depend on
            // the items.
            return "{FD87BA4C-2DA0-4450-84BB-2B99FA177AB5}";
        }

        /// <summary>
        /// Метод, создающий модель представления для объекта.
        /// </summary>
        /// <param name="model">Модель, для которой создаётся модель представления.</param>
        /// <returns>Созданная модель представления.</returns>
        protected override TerminalMobileProviderViewModel CreateViewModelForObject(TerminalMobileProviderSettings model)
        {
            return new TerminalMobileProviderViewModel(model);
        }

        /// <summary>
        /// Метод, формирующий подготовительные данные для события обновления коллекции. 
        /// </summary>
        /// <returns>Аргументы события для вызова после обновления коллекции.</returns>
        protected override CollectionUpdatedEventArgs PrepareUpdateEvent()
        {
            // The update event carries no extra data for this collection.
            return new CollectionUpdatedEventArgs();
        }
    }
}
