/*
 * Backs the form that creates a new template container DTO and validates its name. The node type
 * and name are read from and written to the DTO proxy. Setting the node type also replaces the
 * DTO's template content with the serialized XML of a new Template built for that type. Validation
 * covers only the TemplateName column.
 */
using System.Linq;
using System.Text.RegularExpressions;

using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.Contracts.Helpers;

namespace Lantevan.WinNcc.UICommon.ViewModels.Templates
{
    [ObjectOperationModel(
        "NewTemplate", ImageName = "imgTemplate", ObjectType = typeof(TemplateContainerDto))]
    public class TemplateViewModel : DtoObjectViewModel
    {
        public TemplateViewModel(IModelContext<BaseDto> context) : base(context)
        {
            ViewModelTemplate = "TemplateCreationTemplate";
        }

        /// <summary>
        /// Тип шаблона - устройство или клиент
        /// </summary>
        public TemplateNodeType NodeType
        {
            get { return this.DtoProxy.NodeType; }
            set
            {
                this.DtoProxy.NodeType = value;

                // Any content already in the DTO is overwritten, so switching the node type
                // discards earlier template content.
                this.DtoProxy.TemplateContent = TemplateSerializer.ToXml(new Template(value));

                this.Notify("NodeType");
            }
        }

        public System.Collections.Generic.IEnumerable<TemplateNodeType> NodeTypes
        {
            get { return System.Enum.GetValues(typeof(TemplateNodeType)).OfType<TemplateNodeType>(); }
        }

        public string TemplateName
        {
            get { return this.DtoProxy.Name; }
            set 
            { 
                this.DtoProxy.Name = value;
                this.Notify("TemplateName");
            }
        }

        protected override string ValidateProperty(string columnName)
        {
            if (columnName == "TemplateName")
            {
                if (string.IsNullOrWhiteSpace(this.TemplateName))
                {
                    return Resources.TemplateNameCanNotBeEmpty;
                }

                // The length is measured after Trim, so surrounding spaces do not count; for
                // example, two spaces plus 255 letters pass. The stored name still keeps those
                // spaces.
                if (this.TemplateName.Trim().Length > 255)
                {
                    return Resources.TemplateNameLengthCanExceed255Sympols;
                }

                // A single occurrence of any of * ? : \ / " | & is enough to fail; the +
                // quantifier does not change the result.
                if (Regex.IsMatch(this.TemplateName, @"[\*\?:\\/""\|\&]+"))
                {
                    return Resources.NameContainsInvalidSymbols;
                }
            }

            // A null result means no error. Columns other than TemplateName are always reported as
            // valid.
            return null;
        }
    }
}
