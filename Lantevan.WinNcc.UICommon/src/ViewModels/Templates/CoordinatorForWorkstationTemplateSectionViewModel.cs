namespace Lantevan.WinNcc.UICommon.ViewModels.Templates
{
    using System.ComponentModel;
    using System.Windows;
    using Lantevan.WinNcc.Contracts.Templates;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Common;
    using Lantevan.WinNcc.Communication.Client;
    using Lantevan.WinNcc.Factories;
    using Lantevan.WinNcc.UICommon.Actions;
    using Lantevan.WinNcc.UICommon.Dialogs;
    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
    using Lantevan.WinNcc.UICommon.Commands;
    using Unity;
    using Lantevan.WinNcc.Contracts.QueryObjects;

    /// <summary>
    /// Представляет логику работы с пунктом для обучения ученика
    /// </summary>
    public sealed class CoordinatorForWorkstationTemplateSectionViewModel : SelectCoordinatorForTemplateSectionViewModel
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        /// <param name="context">Контекст</param>
        public CoordinatorForWorkstationTemplateSectionViewModel(IModelContext<TemplateSection> context)
            : base(context)
        {
            this.Description = Resources.CoordinatorForNodes;
        }

        /// <summary>
        /// Проверяет состояние модели
        /// </summary>
        /// <param name="columnName">Название свойства, по которому необходимо проверить состояние</param>
        /// <returns>Сообщение об ошибке</returns>
        protected override string ValidateProperty(string columnName)
        {
            // The error is tied to CoordinatorName, so it appears on the coordinator field while
            // the section has no coordinator.
            if (columnName == "CoordinatorName" && string.IsNullOrEmpty(this.CoordinatorName))
            {
                return Resources.SpecifyCoordinatorForWorkstation;
            }

            // Other properties keep the base validation, and the base result also applies to
            // CoordinatorName once a coordinator is set.
            return base.ValidateProperty(columnName);
        }
    }
}
