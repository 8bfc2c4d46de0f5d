namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using Lantevan.WinNcc.Core.Extensions;
    using Lantevan.WinNcc.Core.Localization;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Класс представления модели о прогрессе операции,
    /// которая создает ссылки в сети
    /// </summary>
    public class CreatingLinksProgressViewModel : OperationProgressViewModel
    {
        /// <summary>
        /// Задает экземпляр класса представления модели о прогрессе операции,
        /// которая создает ссылки в сети
        /// </summary>
        /// <param name="args">Аргументы обработанного события контента изменения прогресса работы</param>
        public CreatingLinksProgressViewModel(WorkProgressChangedEventArgs args)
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
                // The window title, header and initial item text all share one resource, so
                // changing it changes all three.
                return Resources.MakingLinks;
            }
        }

        /// <summary>
        /// Возвращает шаблон текущего элемента
        /// </summary>
        protected override string CurrentItemTemplate
        {
            get
            {
                // A bare "{0}" placeholder, so the current item is shown exactly as passed in,
                // with no surrounding text.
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
                return Resources.MakingLinks;
            }
        }

        /// <summary>
        /// Возвращает начальное значение для текущего элемента
        /// </summary>
        protected override string InitialValueOfCurrentItem
        {
            get
            {
                return Resources.MakingLinks;
            } 
        }

        /// <summary>
        /// Возвращает шаблон сообщения об ошибках
        /// </summary>
        protected override string TemplateOfMessageAboutErrorCount
        {
            get
            {
                // The error count template reuses the generic created-progress resource rather
                // than a link-specific one.
                return Resources.CreatedProgress;
            }
        }

        /// <summary>
        /// Возвращает шаблон сообщения о статусе работы операции
        /// Пример : Ссылка создана.
        /// </summary>
        protected override string TemplateOfMessageAboutFinishedWork
        {
            get
            {
                return Resources.MakingLinks;
            }
        }

        /// <summary>
        /// Возвращает заголовок с корректными склонениями для работы с информацией операции прогресса
        /// </summary>
        /// <param name="itemsCount">Количество элементов</param>
        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // The uint count is cast to int for GetPlural; a count above int.MaxValue would wrap
            // to a negative number.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.LinkPlural);
        }

        /// <summary>
        /// Возвращает заголовок с корректными склонениями с деталями прогресса операции
        /// </summary>
        /// <param name="itemsCount">Количество элементов</param>
        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            // Uses the second plural form set, so the detail line can decline the word differently
            // from the header.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.LinkPlural2);
        }
    }
}
