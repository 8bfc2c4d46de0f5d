/*
 * Base for journal filter rows. Each row names a property and its type, returns its filter value
 * as metadata, and can be reset. Serialization writes the name, type and description.
 */
using System;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    public abstract class BaseJournalFilterRowViewModel : ViewModel, ISerializable
    {
        public abstract BaseMetadata GetPropertyValue();

        public string PropertyName { get; set; }

        public Type PropertyType { get; set; }

        public virtual void Reset()
        {
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("PropertyName", this.PropertyName);
            info.AddValue("PropertyType", this.PropertyType);
            // Deserializing constructors in derived classes read these same keys back.
            info.AddValue("Description", this.Description);
        }
    }
}
