/*
 * Holds a date range as an immutable begin/end tuple in the inherited Value and exposes each end
 * as its own serialized property.
 */
using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Metadata
{
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class DateRangeMetadata : GenericMetadata<Tuple<DateTime, DateTime>>
    {
        public DateRangeMetadata(DateTime beginDate, DateTime endDate)
        {
            Value = new Tuple<DateTime, DateTime>(beginDate, endDate);
        }

        [DataMember]
        public DateTime BeginDate
        {
            get
            {
                return Value.Item1;
            }
            
            // Tuples are immutable, so each setter builds a new pair and reads the other end back
            // to keep it. Every accessor therefore needs Value already set.
            set
            {
                Value = new Tuple<DateTime, DateTime>(value, EndDate);
            }
        }

        [DataMember]
        public DateTime EndDate
        {
            get
            {
                return Value.Item2;
            }

            set
            {
                Value = new Tuple<DateTime, DateTime>(BeginDate, value);
            }
        }
    }
}
