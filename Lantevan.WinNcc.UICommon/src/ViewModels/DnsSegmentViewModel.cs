/*
 * Backs the dialog for creating a new DNS segment by exposing the segment name bound to the DTO
 * proxy. Setting the name writes it to the proxy and raises a change notification. When the
 * validation hook is then asked about that property, it runs the DNS segment name rules. It
 * returns the rule's message as the error text, or null when the name passes or another property
 * is asked about.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Validation;
using Lantevan.WinNcc.Contracts.Validation.DnsSegments;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.Core.Extensions;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    [ObjectOperationModel("NewDnsSegment", ImageName = "imgTemplate", ObjectType = typeof(DnsSegmentDto))]
    public class DnsSegmentViewModel : DtoObjectViewModel
    {
        private static class Names
        {
            /// <summary>
            /// The property name is derived from an expression so that the notification and the
            /// validation check compare against the same string.
            /// </summary>
            public static readonly string DnsSegmentNamePropertyName = NameOf<DnsSegmentViewModel>.Property(x => x.DnsSegmentName);
        }

        public DnsSegmentViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            ViewModelTemplate = "DnsSegmentCreationTemplate";
        }

        public String DnsSegmentName
        {
            get { return DtoProxy.Name; }
            set
            {
                DtoProxy.Name = value;
                Notify(Names.DnsSegmentNamePropertyName);
            }
        }

        protected override string ValidateProperty(string columnName)
        {
            if (columnName == Names.DnsSegmentNamePropertyName)
            {
                try
                {
                    DnsSegmentNameValidator.Validate(DnsSegmentName);
                }
                catch (BusinessRuleException ex)
                {
                    return ex.Message;
                }
            }

            return null;
        }
    }
}
