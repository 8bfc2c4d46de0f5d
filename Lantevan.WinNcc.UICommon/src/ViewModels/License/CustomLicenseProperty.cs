/*
 * Wraps one license property as a dynamic object whose members are limited to the supplied
 * descriptor names and stored in a name-keyed dictionary. Each accepted dynamic write raises
 * PropertyChanged and records the name in ChangedProperties. FindChangedProperties compares two
 * rows key by key. IsForbidden reads the stored "General" and "Value" entries according to
 * Category. The constructor reads the section property at once to set AllowInfinite.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Runtime.CompilerServices;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.License
{
    public class CustomLicenseProperty : DynamicObject, INotifyPropertyChanged
    {
        private bool hasErrors;
        private bool isUnlimited;
        /// <summary>
        /// Holds each name passed to Notify, once, except HasErrors and IsUnlimited.
        /// </summary>
        private readonly List<string> changedProperties = new List<string>();
        /// <summary>
        /// Holds the dynamic members; a key appears only after its first TrySetMember, so a
        /// descriptor name not yet set falls through to the base DynamicObject lookup when read.
        /// </summary>
        private readonly Dictionary<string, object> members = new Dictionary<string, object>();

        public CustomLicenseProperty(IEnumerable<LicensePropertyDescriptor> properties, Contracts.LicenseProperty licenseSectionProperty)
        {
            Properties = properties;
            LicenseSectionProperty = licenseSectionProperty;
            // Infinite values are allowed only when the current value is unlimited and the section
            // also allows large values; isUnlimited starts false either way.
            AllowInfinite = licenseSectionProperty.Value.IsUnlimited && licenseSectionProperty.AllowLargeValues;
            isUnlimited = false;
        }

        public bool AllowInfinite
        {
            get;
            private set;
        }

        public string AttributesSummary
        {
            get
            {
                if (RoleAttributes == null)
                    return null;

                return RoleAttributes.GetSummaryWithoutId();
            }
        }

        public LicenseCategory Category
        {
            get;
            set;
        }

        public List<string> ChangedProperties
        {
            get
            {
                return changedProperties;
            }
        }

        public bool HasConstraints
        {
            get
            {
                // Null RoleAttributes gives a null summary, so this is false.
                return !string.IsNullOrEmpty(AttributesSummary);
            }
        }

        public bool HasErrors
        {
            get { return hasErrors; }
            set
            {
                hasErrors = value;
                Notify();
            }
        }

        public bool HasExpired
        {
            get;
            set;
        }

        public bool IsCAAvailability
        {
            get { return LicenseSectionProperty != null && LicenseSectionProperty.NameResourceKey == LicenseConstants.AvailabilityCaResourceKey; }
        }

        public bool IsForbidden
        {
            get
            {
                // Until both entries have been set, the row is never forbidden.
                if (!members.ContainsKey("General") || !members.ContainsKey("Value"))
                    return false;

                if (Category == LicenseCategory.SupplementalInformationProperty)
                {
                    if (LicenseSectionProperty.LineNumber == 12 && string.IsNullOrWhiteSpace((string)members["Value"]))
                    {
                        members["Value"] = Resources.NotLimited;
                        return false;
                    }

                    // Supplemental values are forbidden when null, whitespace only, or an int
                    // below 1; for example 0 is forbidden and 1 is not.
                    if (members["Value"] == null)
                        return true;

                    if (members["Value"].ToString().Trim().Length == 0)
                        return true;

                    if (members["Value"] is int && (int)members["Value"] < 1)
                        return true;

                    return false;
                }

                // Outside the supplemental category a negative int Value means not forbidden;
                // otherwise the row is forbidden only when General is the int 0, so General 0 with
                // Value 5 is forbidden.
                if (members["Value"] is int && ((int)members["Value"]) < 0)
                    return false;

                return members["General"] is int && ((int)members["General"]) == 0;
            }
        }

        public bool IsUnlimited
        {
            get { return isUnlimited; }
            set
            {
                isUnlimited = value;
                Notify("IsUnlimited");
            }
        }

        public Contracts.LicenseProperty LicenseSectionProperty
        {
            get;
            private set;
        }

        public Dictionary<string, object> Members
        {
            get
            {
                return members;
            }
        }

        public IEnumerable<LicensePropertyDescriptor> Properties
        {
            get;
            private set;
        }

        public LicenseObjectAttributes RoleAttributes
        {
            get;
            set;
        }

        public object Tag
        {
            get;
            set;
        }

        public IEnumerable<string> FindChangedProperties(CustomLicenseProperty other)
        {
            // Yields keys whose values differ, treating the not-limited text and null as equal in
            // either direction; other.Members must hold every key of this row or the indexer
            // throws KeyNotFoundException.
            return from x in Members
                   let otherValue = other.Members[x.Key]
                   where !(Equals(x.Value, Resources.NotLimited) && Equals(otherValue, null) || Equals(x.Value, null) && Equals(otherValue, Resources.NotLimited) || Equals(x.Value, otherValue))
                   select x.Key;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return Properties.Select(prop => prop.Name);
        }

        public void SetCAAvailableProperty(string networkNumber, bool value)
        {
            if (!value)
            {
                // Only false writes 0; true leaves the stored entry as it is and only raises
                // notifications for that entry and for Value.
                Members[networkNumber] = 0;
            }

            Notify(networkNumber);
            Notify("Value");
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Names outside the descriptors fail the binding, so a dynamic caller gets a runtime
            // binder error.
            if (!Properties.Select(property => property.Name).Contains(binder.Name))
            {
                result = null;
                return false;
            }
            if (members.ContainsKey(binder.Name))
            {
                result = members[binder.Name];
                return true;
            }
            return base.TryGetMember(binder, out result);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Decimal input is truncated to int, so 3.7m is stored as 3; this keeps editor values
            // in the int form that IsForbidden checks.
            if (value is decimal)
            {
                value = (int)(decimal)value;
            }

            if (!Properties.Select(property => property.Name).Contains(binder.Name))
                return false;

            if (!members.ContainsKey(binder.Name))
            {
                members.Add(binder.Name, value);
            }
            else
            {
                members[binder.Name] = value;
            }
            // Besides raising the event, this adds the name to ChangedProperties.
            Notify(binder.Name);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void Notify([CallerMemberName] string propertyName = null)
        {
            // Copying the handler to a local means a subscriber removed between the null check and
            // the call cannot make the call fail.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));

            // HasErrors and IsUnlimited still raise events but are not counted as changed data.
            if (!changedProperties.Contains(propertyName) && propertyName != "HasErrors"
                                                          && propertyName != "IsUnlimited")
                changedProperties.Add(propertyName);
        }

        protected void Notify<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression)
        {
            // Only a member access such as () => Foo is accepted; any other body throws with the
            // expression text as the message.
            var body = propertyExpression.Body as System.Linq.Expressions.MemberExpression;

            if (body == null)
                throw new ArgumentException(propertyExpression.Body.ToString());

            Notify(body.Member.Name);
        }
    }
}
