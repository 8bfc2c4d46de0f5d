/*
 * Holds an all/yes/no choice for one boolean journal property and turns it into bool metadata. The
 * list always starts with the "all" item. Captions change only for one property name.
 * Serialization keeps the description and selection, and the item list is rebuilt from the
 * property name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    [Serializable]
    public class BoolJournalFilterRowViewModel : BaseJournalFilterRowViewModel, ISerializable
    {
        private Tuple<bool?, string> selectedItem;

        /// <summary>
        /// Chains to the normal constructor, so Items is rebuilt rather than read from the stream.
        /// PropertyName and Description are not written by this class, so they must come from
        /// base.GetObjectData.
        /// </summary>
        public BoolJournalFilterRowViewModel(SerializationInfo info, StreamingContext ctxt)
            : this((string )info.GetValue("PropertyName", typeof(string)))
        {
            Description = (string)info.GetValue("Description", typeof(string));
            SelectedItem = (Tuple<bool?, string>)info.GetValue("SelectedItem", typeof(Tuple<bool?, string>));
        }

        private readonly Tuple<bool?, string> DefaultItem = new Tuple<bool?, string>(null, Resources.All);
        /// <summary>
        /// SelectedItem stays null here. It only gets the default item through Reset or
        /// deserialization.
        /// </summary>
        public BoolJournalFilterRowViewModel(string propertyName)
        {
            PropertyName = propertyName;
            PropertyType = typeof(bool);

            var yesText = Resources.Yes;
            var noText = Resources.No2;
            if (propertyName == "HasEnvelopeContent")
            {
                yesText = Resources.Saved;
                noText = Resources.NotSaved;
            }

            Items = new List<Tuple<bool?, string>>
                {
                    DefaultItem,
                    new Tuple<bool?, string>(true, yesText),
                    new Tuple<bool?, string>(false, noText)
                };
        }

        /// <summary>
        /// Возможные значения.
        /// </summary>
        public IList<Tuple<bool?, string>> Items { get; set; }

        /// <summary>
        /// Выбранное значение.
        /// </summary>
        public Tuple<bool?, string> SelectedItem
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
            // Both a null selection and the "all" item, whose Item1 is null, return null. Yes
            // gives metadata holding true, and no gives metadata holding false.
            if (SelectedItem != null && SelectedItem.Item1 != null)
            {
                return new GenericMetadata<bool> { Value = SelectedItem.Item1.GetValueOrDefault() };
            }

            return null;
        }

        public override void Reset()
        {
            SelectedItem = DefaultItem;
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the selection is written here. The item list is rebuilt by the constructor on
            // load.
            info.AddValue("SelectedItem", selectedItem);
            base.GetObjectData(info, context);
        }
    }
}
