namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Представляет модель представления о прогрессе создания и отправки экспорта
    /// </summary>
    public class ExportCreationAndSendingProgressViewModel : OperationProgressViewModel
    {
        /// <summary>
        /// Задает экземпляр класса модели представления о прогрессе создания и отправки экспорта
        /// </summary>
        /// <param name="args">Аргументы обработанного события контента изменения прогресса работы</param>
        public ExportCreationAndSendingProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
        }

        /// <summary>
        /// Возвращает заголовок окна
        /// </summary>
        public override string WindowTitle
        {
            get
            {
                return Resources.CreatingAndSendingNetworkExport;
            }
        }

        /// <summary>
        /// Возвращает шаблон текущего элемента
        /// </summary>
        protected override string CurrentItemTemplate
        {
            get
            {
                // A bare "{0}" placeholder, so each current item is shown as passed in.
                return "{0}";
            }
        }

        /// <summary>
        /// Возвращает заголовок для информации о прогрессе операции
        /// </summary>
        protected override string InformationHeaderTemplate
        {
            get
            {
                return Resources.ExportCreationFor;
            }
        }

        /// <summary>
        /// Возвращает начальное значение для текущего элемента
        /// </summary>
        protected override string InitialValueOfCurrentItem
        {
            get
            {
                // Shown before the first progress update names a concrete item.
                return Resources.ExportCreationForTrustedNetwork;
            }
        }

        /// <summary>
        /// Возвращает шаблон сообщения об ошибках
        /// </summary>
        protected override string TemplateOfMessageAboutErrorCount
        {
            get
            {
                // The error count template and the finished template are separate resources,
                // unlike the link window.
                return Resources.ExportCreatedFor;
            }
        }

        /// <summary>
        /// Возвращает шаблон сообщения о статусе работы операции
        /// Пример : Экспорт создан для
        /// </summary>
        protected override string TemplateOfMessageAboutFinishedWork
        {
            get
            {
                return Resources.ExportCreated;
            }
        }

        /// <summary>
        /// Возвращает заголовок с корректными склонениями для работы с информацией операции прогресса
        /// </summary>
        /// <param name="itemsCount">Количество элементов</param>
        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // Delegates to the base class helper for the word "network", so this window shares its
            // declension with other network operations.
            return GetCorrectDeclensionOfWordNetworkForOperationHeader(itemsCount);
        }

        /// <summary>
        /// Возвращает заголовок с корректными склонениями с деталями прогресса операции
        /// </summary>
        /// <param name="itemsCount">Количество элементов</param>
        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            // The detail wording uses the base helper's detail form, which may differ from the
            // header form.
            return GetCorrectDeclensionOfWordNetworkForOperationDetail(itemsCount);
        }
    }
}
