/*
 * Holds an open/close date range for one journal property and gives range metadata only when the
 * range runs forwards. Reset sets the range to the last day up to now. On serialization, an empty
 * or backwards range is pushed one day past its start before both dates are written.
 */
using System;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    [Serializable]
    public class DateJournalFilterRowViewModel : BaseJournalFilterRowViewModel, ISerializable
    {
        /// <summary>
        /// Both dates keep the DateTime default and are equal, so GetPropertyValue returns null
        /// until they are set or Reset is called.
        /// </summary>
        public DateJournalFilterRowViewModel()
        {
        }

        /// <summary>
        /// Reads every value itself instead of chaining. Setting through the properties raises a
        /// change notification for each date.
        /// </summary>
        public DateJournalFilterRowViewModel(SerializationInfo info, StreamingContext ctxt)
        {
            PropertyName = (string)info.GetValue("PropertyName", typeof(string));
            PropertyType = (Type)info.GetValue("PropertyType", typeof(Type));
            Description = (string)info.GetValue("Description", typeof(string));
            OpenInterval = (DateTime)info.GetValue("OpenInterval", typeof(DateTime));
            CloseInterval = (DateTime)info.GetValue("CloseInterval", typeof(DateTime));
        }

        private DateTime closeInterval;
        public DateTime CloseInterval
        {
            get { return closeInterval; }
            set
            {
                closeInterval = value;
                this.Notify("CloseInterval");
            }
        }

        private DateTime openInterval;
        public DateTime OpenInterval
        {
            get { return openInterval; }
            set
            {
                openInterval = value;
                this.Notify("OpenInterval");
            }
        }

        public override BaseMetadata GetPropertyValue()
        {
            // Strict comparison: equal dates count as no range and return null.
            if (openInterval < closeInterval)
            {
                return new DateRangeMetadata(openInterval, closeInterval);
            }
            return null;
        }

        public override void Reset()
        {
            OpenInterval = DateTime.Now - TimeSpan.FromDays(1);
            CloseInterval = DateTime.Now;
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The live object is changed, with notifications, before writing. For example, open
            // 10:00 and close 09:00 the same day become close 10:00 the next day.
            if (CloseInterval <= OpenInterval)
            {
                // иначе ничего не вернется по фильтру
                CloseInterval = OpenInterval + TimeSpan.FromDays(1);
            }
            info.AddValue("OpenInterval", OpenInterval);
            info.AddValue("CloseInterval", CloseInterval);
            base.GetObjectData(info, context);
        }
   }
}
