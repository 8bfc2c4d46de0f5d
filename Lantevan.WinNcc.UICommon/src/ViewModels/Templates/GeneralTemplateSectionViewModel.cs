/*
 * Exposes a template's Name as TemplateName and validates it before saving. The section counts as
 * dirty only when Name or Description is among the changed properties. Validation reads
 * DtoProxy.Name directly and returns the first failing rule.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.UICommon.Properties;



namespace Lantevan.WinNcc.UICommon.ViewModels.Templates
{
    /// <summary>
    /// Основные сведения (шаблон)
    /// </summary>
    public class GeneralTemplateSectionViewModel : DtoObjectViewModel
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="context">Специфический контекст</param>
        public GeneralTemplateSectionViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            ViewModelTemplate = "GeneralTemplateSection";
            // Changes to any other property never mark this section dirty.
            CheckIsDirty = () => ChangedProperties.Any(item => new[] { "Name", "Description" }.Contains(item));
        }
        /// <summary>
        /// Имя шаблона
        /// </summary>
        public string TemplateName
        {
            get { return DtoProxy.Name; }

            set
            {
                DtoProxy.Name = value;
                // Notifies "TemplateName" rather than "Name", so the binding re-queries
                // ValidateProperty for that column.
                Notify("TemplateName");
            }
        }

        /// <summary>
        /// Валидация относительно свойства
        /// </summary>
        /// <param name="columnName">Поле для валидации</param>
        /// <returns>Сообщение о неправильном значении при наличии такового</returns>
        protected override string ValidateProperty(string columnName)
        {
            if (columnName == "TemplateName")
            {
                if (string.IsNullOrWhiteSpace(DtoProxy.Name))
                    return Resources.NameCantBeEmpty;
                // Length is measured after Trim, so 250 characters followed by ten spaces still
                // passes.
                if (DtoProxy.Name.Trim().Length > 255)
                    return Resources.TemplateNameLengthCanExceed255Sympols;
                // A single * ? : \ / " | or & anywhere in the name fails, e.g. "A&B".
                if (Regex.IsMatch(DtoProxy.Name, @"[\*\?:\\/""\|\&]+"))
                    return Resources.NameContainsInvalidSymbols;
            }
            // Null means the value is valid.
            return null;
        }
    }
}
