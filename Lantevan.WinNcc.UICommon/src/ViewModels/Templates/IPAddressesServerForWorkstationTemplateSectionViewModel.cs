using Unity;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Templates
{
    /// <summary>
    /// ViewModel для  выбора IP-адреса координатора, который отслеживается для обеспечения работоспособности рабочей станции.
    /// Используется в шаблонах создания рабочих станций и групп рабочих станций.
    /// </summary>
    public sealed class IPAddressesServerForWorkstationTemplateSectionViewModel : SelectCoordinatorForTemplateSectionViewModel
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="context">Специфический контекст</param>
        [InjectionConstructor]
        public IPAddressesServerForWorkstationTemplateSectionViewModel(IModelContext<TemplateSection> context)
            : base(context)
        {
            // Section caption and description come from resources, so they follow the interface
            // language.
            Description = Resources.IPServerSettings;
            Name = Resources.ServerIPAddress;
        }

        /// <summary>
        /// Валидация относительно свойства
        /// </summary>
        /// <param name="columnName">Поле для валидации</param>
        /// <returns>Сообщение о неправильном значении при наличии такового</returns>
        protected override string ValidateProperty(string columnName)
        {
            // An empty coordinator name is reported with the server address message; any other
            // case, including a filled name, falls back to the base checks.
            if (columnName == "CoordinatorName" && string.IsNullOrEmpty(CoordinatorName))
                return Resources.SpecifyIpAddressServerCoordinator;
            else
                return base.ValidateProperty(columnName);
        }
    }
}
