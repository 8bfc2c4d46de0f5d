/*
 * Edits one DNS zone name held in the wrapped DTO, exposing it as Value and reporting an error
 * message for that property. Value reads and writes the DTO's Name directly, and ValidateProperty
 * checks for emptiness before format, so the view shows one message at a time.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core.Validation;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.DnsSegments
{
    public class DnsZoneViewModel : DtoObjectViewModel
    {
        public DnsZoneViewModel(IModelContext<BaseDto> context) : base(context)
        {
        }

        public DnsZoneViewModel(BaseDto model) : base(model)
        {
        }

        public string Value
        {
            get { return DtoProxy.Name; }
            set
            {
                DtoProxy.Name = value;
                Notify("Value");
            }
        }

        protected override string ValidateProperty(string columnName)
        {
            if (columnName == "Value")
            {
                // Checked first so the format validator is never asked about a null or empty name.
                if (string.IsNullOrEmpty(Value))
                {
                    return Resources.DnsZoneCantBeEmpty;
                }

                if (!DnsZoneValidator.Validate(Value))
                {
                    return Resources.EnteredValueIsNotADnsZone;
                }
            }

            return null;
        }
    }
}
