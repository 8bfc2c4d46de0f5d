/*
 * Models one license parameter: a LicenseValue plus metadata made of a line number, a name
 * resource key or role name, a category, a display order, a role, attributes, a version and a
 * large-values flag. IsSameTypeAs decides whether two properties describe the same parameter by
 * line number, category, name and attributes. The operators, GetMinimum, DoOperation and Equals
 * all check it first. Results of arithmetic are written into a clone of the left operand rather
 * than into either operand.
 */
using System;

using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Contracts.Properties;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Class representing license property. License property is element od json 2 element array representing license parameter. Wrings in file style: `&lt;number&gt;`(&lt;category&gt;)&lt;space&gt;\s*`&lt;value&gt;`&lt;space&gt;\s*`&lt;name&gt;`
    /// </summary>
    public class LicenseProperty
    {
        public const int InnerUsersCertificatesLineNumber = 64;

        public const int OuterUsersCertificatesLineNumber = 63;

        private readonly string nameResourceKey;

        private readonly string roleName;

        private Contracts.License.Sections.LicenseValue value;

        public LicenseProperty(
            Contracts.License.Sections.LicenseValue value,
            int? lineNumber = null,
            string nameResourceKey = null,
            Enumerations.LicenseCategory category = default(Enumerations.LicenseCategory),
            int order = 0,
            AppliedTaskNumber? role = null,
            LicenseObjectAttributes licenseObjectAttributes = null,
            string roleName = null,
            bool allowInfinite = false,
            string version = null)
        {
            this.roleName = roleName;
            this.nameResourceKey = nameResourceKey;
            this.AllowLargeValues = allowInfinite;
            this.Category = category;
            this.Order = order;
            this.value = value;
            this.LineNumber = lineNumber;
            this.Version = version;
            this.Role = role;
            // Missing attributes become a fresh empty instance, so a newly built property always
            // has an attributes object for Clone and ToString to use.
            this.LicenseObjectAttributes = licenseObjectAttributes ?? new LicenseObjectAttributes();
        }

        public bool AllowLargeValues { get; private set; }

        public string Version { get; internal set; }

        public LicenseCategory Category { get; private set; }

        public object InnerValue => this.Value.Value;
        /// <summary>
        /// Throws InvalidOperationException unless the value type is Integer; otherwise it converts
        /// the LicenseValue to int through its explicit cast.
        /// </summary>
        public int IntValue
        {
            get
            {
                if (this.ValueType != StringValueType.Integer)
                {
                    throw new InvalidOperationException();
                }

                return (int)this.Value;
            }
        }

        public bool IsForbidden => this.value.IsForbidden;

        /// <summary>
        /// Requires an integer value. An unlimited value counts as not negative before its integer
        /// content is read; otherwise the sign of IntValue decides.
        /// </summary>
        public bool IsNegative
        {
            get
            {
                if (this.ValueType != StringValueType.Integer)
                {
                    throw new InvalidOperationException();
                }

                if (this.value.IsUnlimited)
                {
                    return false;
                }

                return this.IntValue < 0;
            }
        }

        public LicenseObjectAttributes LicenseObjectAttributes { get; set; }

        public int? LineNumber { get; private set; }

        /// <summary>
        /// A role name, when given, overrides the resource key. Otherwise the key is looked up
        /// through the resource manager, so the result follows the current UI culture, and
        /// IsSameTypeAs compares these display strings.
        /// </summary>
        public string Name
        {
            get
            {
                if (this.roleName != null)
                {
                    return this.roleName;
                }

                if (this.nameResourceKey == null)
                {
                    return null;
                }

                return Resources.ResourceManager.GetString(this.nameResourceKey);
            }
        }

        public string NameResourceKey => this.nameResourceKey;

        public int Order { get; private set; }

        public AppliedTaskNumber? Role { get; private set; }

        public string StringFormatRule => this.value.FormatRule;

        public string StringJoinRule => this.value.JoinRule;

        public Contracts.License.Sections.LicenseValue Value
        {
            get => this.value;
            set => this.value = value;
        }

        public StringValueType ValueType => this.Value.Type;

        /// <summary>
        /// Clones the left operand first so the result keeps its metadata, then rejects operands of
        /// different types. It stores the sum produced by LicenseValue's own plus operator.
        /// </summary>
        public static LicenseProperty operator +(LicenseProperty left, LicenseProperty right)
        {
            LicenseProperty newProperty = left.Clone();
            if (!left.IsSameTypeAs(right))
            {
                throw new ArgumentException("Нельзя складывать свойства разных типов");
            }

            newProperty.Value = left.Value + right.Value;
            return newProperty;
        }

        /// <summary>
        /// Mirrors the plus operator: the result keeps the left operand's metadata and holds left
        /// minus right.
        /// </summary>
        public static LicenseProperty operator -(LicenseProperty left, LicenseProperty right)
        {
            LicenseProperty newProperty = left.Clone();

            if (!left.IsSameTypeAs(right))
            {
                throw new ArgumentException("Нельзя вычитать свойства разных типов");
            }

            newProperty.Value = left.Value - right.Value;

            return newProperty;
        }

        /// <summary>
        /// Rebuilds the property from all of its constructor arguments, passing the attributes
        /// through their own Clone and the current value as it is.
        /// </summary>
        public LicenseProperty Clone()
        {
            var clone = new LicenseProperty(this.value, this.LineNumber, this.nameResourceKey, this.Category, this.Order, this.Role, this.LicenseObjectAttributes.Clone(), this.roleName, this.AllowLargeValues, this.Version);

            return clone;
        }

        /// <summary>
        /// Two properties are equal only when they pass IsSameTypeAs and their values are equal;
        /// null or a non-property gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var otherProperty = obj as LicenseProperty;
            if (otherProperty == null)
            {
                return false;
            }

            if (!this.IsSameTypeAs(otherProperty))
            {
                return false;
            }

            return this.Value.Equals(otherProperty.Value);
        }

        /// <summary>
        /// Hashes only the category and the value, a subset of what Equals compares, so equal
        /// properties get equal hashes as long as LicenseValue hashes consistently with its Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int result = (int)this.Category;
            result = (result * 397) ^ (this.value != null ? this.value.GetHashCode() : 0);
            return result;
        }

        /// <summary>
        /// Позволяет определить минимальное число из заданного и текущего свойств (оба свойства должны быть типа int)
        /// </summary>
        /// <param name="secondProperty">Второе свойство</param>
        /// <returns>Свойства равные минимальному значению из заданного и текущего</returns>
        public LicenseProperty GetMinimum(LicenseProperty secondProperty)
        {
            if (!this.IsSameTypeAs(secondProperty))
            {
                throw new ArgumentException("Нельзя выбрать минимальное из свойств разных типов");
            }

            if (this.ValueType != StringValueType.Integer)
            {
                throw new ArgumentException("Нельзя выбрать минимальное из нечисловых типы");
            }

            // If both values are unlimited, the result is a bounded unlimited value at the smaller
            // inner integer. If one is unlimited, the result takes the other's integer with no
            // clamp, so unlimited and 7 give 7, and unlimited and -3 give -3. If both are finite,
            // the smaller value is taken and clamped at zero, so 5 and -3 give 0.
            LicenseProperty result = this.Clone();

            if (this.value.IsUnlimited && secondProperty.value.IsUnlimited)
            {
                result.Value = Contracts.License.Sections.LicenseValue.BoundedUnlimited(Math.Min(this.value.IntValue, secondProperty.value.IntValue));
            }
            else
            {
                if (this.value.IsUnlimited)
                {
                    result.Value = Contracts.License.Sections.LicenseValue.FromInt(secondProperty.IntValue);
                }
                else
                {
                    if (secondProperty.value.IsUnlimited)
                    {
                        result.Value = Contracts.License.Sections.LicenseValue.FromInt(this.IntValue);
                    }
                    else
                    {
                        result.Value = Contracts.License.Sections.LicenseValue.FromInt(Math.Max(0, Math.Min(this.IntValue, secondProperty.IntValue)));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Compares structure only, never values. Attributes are compared with the == operator, and
        /// names go through the Name getter with its resource lookup.
        /// </summary>
        public bool IsSameTypeAs(LicenseProperty property)
        {
            return this.LineNumber == property.LineNumber && this.Category == property.Category && this.Name == property.Name && this.LicenseObjectAttributes == property.LicenseObjectAttributes;
        }

        public override string ToString()
        {
            // Shows the role when one is set, otherwise the display name, followed by the value
            // and the attributes.
            return $"{(this.Role.HasValue ? this.Role.ToString() : this.Name)}: {this.Value} - {this.LicenseObjectAttributes}";
        }

        /// <summary>
        /// Requires both operands to be of the same type and the left operand to hold an integer.
        /// When either side is unlimited, the result is a clone of the left operand with its value
        /// unchanged; otherwise it holds the operation applied to both integers.
        /// </summary>
        private static LicenseProperty DoOperation(LicenseProperty left, LicenseProperty right, Func<int, int, Contracts.License.Sections.LicenseValue> operation)
        {
            if (!left.IsSameTypeAs(right))
            {
                throw new ArgumentException("Нельзя складывать свойства разных типов");
            }

            if (left.ValueType != StringValueType.Integer)
            {
                throw new ArgumentException("Нельзя складывать нечисловые типы");
            }

            LicenseProperty newProperty = left.Clone();
            if ((!left.Value.IsUnlimited) && (!right.Value.IsUnlimited))
            {
                newProperty.Value = operation(left.IntValue, right.IntValue);
            }

            return newProperty;
        }
    }
}
