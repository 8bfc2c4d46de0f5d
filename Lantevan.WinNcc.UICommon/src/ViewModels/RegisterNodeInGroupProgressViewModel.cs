namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using Lantevan.WinNcc.Core.Extensions;
    using Lantevan.WinNcc.Core.Localization;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Класс представления модели операции прогресса регистрации хоста в группе
    /// </summary>
    public class RegisterNodeInGroupProgressViewModel : OperationProgressViewModel
    {
        public RegisterNodeInGroupProgressViewModel(WorkProgressChangedEventArgs args)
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
                return Resources.RegisterNodesInGroup;
            }
        }

        /// <summary>
        /// Возвращает шаблон текущего элемента
        /// </summary>
        protected override string CurrentItemTemplate
        {
            get
            {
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
                return Resources.RegisterNodesInGroup;
            }
        }

        /// <summary>
        /// Возвращает начальное значение для текущего элемента
        /// </summary>
        protected override string InitialValueOfCurrentItem
        {
            get
            {
                // Singular form as the initial text, while the title and header use the plural
                // resource.
                return Resources.RegisterNodeInGroup;
            }
        }

        /// <summary>
        /// Возвращает шаблон прогресса выполнения
        /// Пример : Осталось добавить
        /// </summary>
        protected override string ProgressDetailTemplate
        {
            get
            {
                // Overrides the progress detail template, which the other two windows leave at the
                // base value.
                return Resources.RemainToAdd;
            }
        }

        /// <summary>
        /// Возвращает шаблон сообщения об ошибках
        /// </summary>
        protected override string TemplateOfMessageAboutErrorCount
        {
            get
            {
                return Resources.RegisterNodesInGroupProgress;
            }
        }

        /// <summary>
        /// Возвращает шаблон сообщения о статусе работы операции
        /// Пример : Рабочие станции добавлены успешно 
        /// </summary>
        protected override string TemplateOfMessageAboutFinishedWork
        {
            get
            {
                return Resources.RegisterNodesInGroupCompleted;
            }
        }

        /// <summary>
        /// Возвращает заголовок с корректными склонениями для работы с информацией операции прогресса
        /// </summary>
        /// <param name="itemsCount">Количество элементов</param>
        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // Header and detail both use the second node plural form, so they always decline the
            // same way.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NodePlural2);
        }

        /// <summary>
        /// Возвращает заголовок с корректными склонениями с деталями прогресса операции
        /// </summary>
        /// <param name="itemsCount">Количество элементов</param>
        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            // The uint count is cast to int; counts above int.MaxValue would wrap negative.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NodePlural2);
        }
    }
}
