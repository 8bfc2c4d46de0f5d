/*
 * Free-text journal filter row: blank text yields no metadata, Reset clears the text, and custom
 * serialization rebuilds PropertyName, PropertyType, Description and Text.
 */
using System;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    [Serializable]
    public class TextJournalFilterRowViewModel : BaseJournalFilterRowViewModel, ISerializable
    {
        private string text;

        public TextJournalFilterRowViewModel()
        {
        }

        /// <summary>
        /// Every named entry must be present, since SerializationInfo.GetValue throws for a missing
        /// name; Text goes through its property, so a change notification is raised.
        /// </summary>
        public TextJournalFilterRowViewModel(SerializationInfo info, StreamingContext ctxt)
        {
            this.PropertyName = (string) info.GetValue("PropertyName", typeof (string));
            this.PropertyType = (Type)info.GetValue("PropertyType", typeof(Type));
            this.Description = (string)info.GetValue("Description", typeof(string));
            this.Text = (string) info.GetValue("Text", typeof (string));

        }
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                Notify("Text");
            }
        }

        public override BaseMetadata GetPropertyValue()
        {
            // Null, empty or whitespace-only text gives null, so a row just cleared by Reset
            // yields no value.
            if (string.IsNullOrWhiteSpace(Text)) return null;

            return new GenericMetadata<string>()
            {
                Value = Text
            };
        }

        public override void Reset()
        {
            Text = string.Empty;
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only Text is written here; the PropertyName, PropertyType and Description entries
            // that the constructor reads must come from the base GetObjectData.
            info.AddValue("Text", Text);

            base.GetObjectData(info, context);
        }
    }
}
