/*
 * Holds an immutable pair of a text value and an applied-task registration property name, with
 * value equality over both fields, so equal pairs act as one key in hash-based collections.
 */
using System;

using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Directories.Data
{
    public sealed class ApnAdditionalProperty
    {
        private readonly AppliedTaskRegistrationPropertyName additionalPropertyName;

        private readonly string value;

        public ApnAdditionalProperty(string value, AppliedTaskRegistrationPropertyName additionalPropertyName)
        {
            this.value = value;
            this.additionalPropertyName = additionalPropertyName;
        }

        public AppliedTaskRegistrationPropertyName AdditionalPropertyName
        {
            get
            {
                return this.additionalPropertyName;
            }
        }

        public string Value
        {
            get
            {
                return this.value;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The class is sealed, so the is test matches only this type; the private Equals
            // compares Value ordinally and treats two null values as equal.
            return obj is ApnAdditionalProperty && Equals((ApnAdditionalProperty) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null Value contributes 0; the unchecked block lets the multiply by 397 wrap on
                // overflow instead of throwing.
                return ((this.Value != null ? this.Value.GetHashCode() : 0)*397) ^ this.AdditionalPropertyName.GetHashCode();
            }
        }

        private bool Equals(ApnAdditionalProperty other)
        {
            return string.Equals(this.Value, other.Value) && this.AdditionalPropertyName == other.AdditionalPropertyName;
        }
    }
}
