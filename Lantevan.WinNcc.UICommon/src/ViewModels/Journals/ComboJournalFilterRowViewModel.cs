/*
 * Holds a drop-down choice for one enum-typed journal property, with an "all" item first, and
 * turns the chosen value into typed metadata. One constructor fills the list from every value of
 * the given enum. The other fills it from envelope event statuses that a helper picks for the
 * given envelope types. Both start on the "all" item. Serialization writes the selection and the
 * whole list. GetPropertyValue goes through EnumToMetadata, which recognises a fixed set of enum
 * types.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    [Serializable]
    public class ComboJournalFilterRowViewModel : BaseJournalFilterRowViewModel, ISerializable
    {
        private readonly Tuple<object, string> DefaultItem;
        private Tuple<object, string> selectedItem;

        /// <summary>
        /// The chained constructor builds a list from the enum type alone. That list is then
        /// replaced by the saved one. This matters for rows made by the envelope constructor, whose
        /// list depended on envelope types that are not in the stream. The restored selection is a
        /// separate Tuple instance, but Tuple compares by value, so it still equals its entry in
        /// Items.
        /// </summary>
        public ComboJournalFilterRowViewModel(SerializationInfo info, StreamingContext ctxt)
            : this((string)info.GetValue("PropertyName", typeof(string)), (Type)info.GetValue("PropertyType", typeof(Type)))
        {
            Description = (string)info.GetValue("Description", typeof(string));
            Items = (IList<Tuple<object, string>>)info.GetValue("Items", typeof(IList<Tuple<object, string>>));
            SelectedItem = (Tuple<object, string>)info.GetValue("SelectedItem", typeof(Tuple<object, string>));
        }


        /// <summary>
        /// A non-enum type gets only the "all" item. An enum gets one item per value, in
        /// Enum.GetValues order, with its resource description as the caption.
        /// </summary>
        public ComboJournalFilterRowViewModel(string propertyName, Type propertyType)
        {
            PropertyName = propertyName;
            PropertyType = propertyType;
            DefaultItem = new Tuple<object, string>(null, Resources.All);
            Items = new List<Tuple<object, string>>();
            Items.Add(DefaultItem);
            if (propertyType.IsEnum)
            {
                foreach (Enum enumValue in Enum.GetValues(propertyType))
                {
                    Items.Add(new Tuple<object, string>(enumValue, enumValue.GetResourceDescription()));
                }
            }
            SelectedItem = DefaultItem;
        }

        /// <summary>
        /// PropertyType is fixed to EnvelopeEventStatus whatever the name. Items hold the statuses
        /// returned for the given envelope types, in the helper's order.
        /// </summary>
        public ComboJournalFilterRowViewModel(string propertyName, IEnumerable<EnvelopeType> envelopeTypes)
        {
            PropertyName = propertyName;
            PropertyType = typeof(EnvelopeEventStatus);
            DefaultItem = new Tuple<object, string>(null, Resources.All);
            Items = new List<Tuple<object, string>>() { DefaultItem };
            foreach (var envelopeEventStatus in JournalHelper.GetGeneralEnvelopStatuses(envelopeTypes))
            {
                Items.Add(new Tuple<object, string>(envelopeEventStatus, envelopeEventStatus.GetResourceDescription()));
            }
            SelectedItem = DefaultItem;
        }

        /// <summary>
        /// Возможные значения.
        /// </summary>
        public IList<Tuple<object, string>> Items { get; set; }

        /// <summary>
        /// Выбранное значение.
        /// </summary>
        public Tuple<object, string> SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                Notify("SelectedItem");
            }
        }

        public override BaseMetadata GetPropertyValue()
        {
            // For the "all" item, Item1 is null, so the cast gives a null Enum. Every type check
            // in EnumToMetadata then fails, and the result is null. A non-null selection gives
            // metadata only for the enum types listed there.
            return SelectedItem != null ? EnumToMetadata((Enum)SelectedItem.Item1) : null;
        }

        public override void Reset()
        {
            SelectedItem = DefaultItem;
        }
        
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("SelectedItem", selectedItem);
            // Items is written as well as the selection. The restoring constructor can only
            // rebuild the enum-based list.
            info.AddValue("Items", Items);
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Compares the runtime type against six enum types in turn and wraps the value in the
        /// matching GenericMetadata. Null, or an enum outside the six, leaves the result null.
        /// </summary>
        private BaseMetadata EnumToMetadata(Enum value)
        {
            BaseMetadata result = null;
            if (value is EnvelopeEventStatus)
            {
                result = new GenericMetadata<EnvelopeEventStatus>
                    {
                        Value = (EnvelopeEventStatus)value
                    };
            }
            else if (value is SoftwareUpdateType)
            {
                result = new GenericMetadata<SoftwareUpdateType>
                    {
                        Value = (SoftwareUpdateType)value
                    };
            }
            else if (value is RplType)
            {
                result = new GenericMetadata<RplType>
                    {
                        Value = (RplType)value
                    };
            }
            else if (value is SummaryKeyInfoContentType)
            {
                result = new GenericMetadata<SummaryKeyInfoContentType>
                    {
                        Value = (SummaryKeyInfoContentType)value
                    };
            }
            else if (value is EnvelopeType)
            {
                result = new GenericMetadata<EnvelopeType>
                    {
                        Value = (EnvelopeType)value
                    };
            }
            else if (value is AuditEventState)
            {
                result = new GenericMetadata<AuditEventState>
                    {
                        Value = (AuditEventState)value
                    };
            }
            return result;
        }
    }
}
