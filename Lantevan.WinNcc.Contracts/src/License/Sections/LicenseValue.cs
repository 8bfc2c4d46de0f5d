/*
 * Represents one license restriction as an immutable pair of a boxed value and a StringValueType
 * tag, plus unlimited and forbidden flags that override the value in arithmetic, comparison and
 * equality. Values are built through the factory methods, the implicit conversions or Create, and
 * all of these go through the public constructor, where an Integer value of 0 is turned into a
 * forbidden one. Integer values support + and -, and Integer and DateTime values support ordering
 * in which an unlimited value ranks above any limited one. The explicit casts and IntValue read
 * the payload back after checking the tag, and the two upper-bound constants give callers a number
 * to use for an unlimited value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Contracts.License.Sections
{
    /// <summary>
    ///     Значение ограничения лицензии
    /// </summary>
    public sealed class LicenseValue
    {
        /// <summary>
        ///     Значение по умолчанию для неограниченного значения лицензии неограниченность
        /// </summary>
        public const int DefaultUpperBoundValue = 65535;

        /// <summary>
        ///     Альтернативное значение по умолчанию для неограниченного
        /// </summary>
        public const int LargeUpperBoundValue = 10000000;
        /// <summary>
        /// Only these tags pass the guard in the four ordering operators; any other type, such as
        /// String, NullableInteger or ArrayIntegerItem, makes them throw ArgumentException.
        /// </summary>
        private static readonly StringValueType[] comparableTypes = new[] { StringValueType.Integer, StringValueType.DateTime};

        /// <summary>
        /// Composite format string set only by FromDateTime; every other factory leaves it null.
        /// </summary>
        private readonly string formatRule;
        private readonly bool isForbidden;
        private readonly bool isUnlimited;
        /// <summary>
        /// Separator text set only by FromIntArray; null for every other factory.
        /// </summary>
        private readonly string joinRule;
        /// <summary>
        /// Boxed payload whose runtime type has to match the tag: an int for Integer, a DateTime or
        /// null for DateTime, an int or null for NullableInteger, a string for String, an
        /// IEnumerable&lt;int&gt; for ArrayIntegerItem. The casts below unbox it without
        /// conversion.
        /// </summary>
        private readonly object value;
        private readonly StringValueType type;

        /// <summary>
        ///     Создает экземпляр класса <see cref="LicenseValue" />
        /// </summary>
        public LicenseValue(object value, StringValueType type, bool isUnlimited = false, bool isForbidden = false)
        {
            this.value = value;
            this.type = type;
            this.isUnlimited = isUnlimited;
            // A zero Integer is treated as forbidden even when the caller passes false, so
            // FromInt(0), the implicit conversion of 0 and a subtraction such as 5 - 5 all yield
            // IsForbidden true. The (int) unbox throws InvalidCastException if an Integer tag
            // comes with a payload that is not a boxed int.
            this.isForbidden = isForbidden || (type == StringValueType.Integer && (int) value == 0);
        }

        /// <summary>
        ///     Создает экземпляр класса <see cref="LicenseValue" />
        /// </summary>
        private LicenseValue(object value, StringValueType type, bool isUnlimited, bool isForbidden,
                             string formatRule, string joinRule)
            : this(value, type, isUnlimited, isForbidden)
        {
            // Chains to the public constructor first, so the zero-means-forbidden rule applies
            // here too, then stores the two rules that only FromDateTime and FromIntArray supply.
            this.formatRule = formatRule;
            this.joinRule = joinRule;
        }

        /// <summary>
        ///     Запрещено
        /// </summary>
        public static LicenseValue Forbidden
        {
            // Passes isForbidden explicitly, although with payload 0 the constructor would set it
            // anyway. Each read returns a new instance, so compare with == rather than by
            // reference.
            get { return new LicenseValue(0, StringValueType.Integer, false, true); }
        }

        /// <summary>
        ///     Безлимитно
        /// </summary>
        public static LicenseValue Unlimited
        {
            // Stores DefaultUpperBoundValue (65535) as the bound; BoundedUnlimited builds the same
            // kind of value with any other bound. Each read returns a new instance.
            get { return new LicenseValue(DefaultUpperBoundValue, StringValueType.Integer, true); }
        }

        /// <summary>
        ///     Разрешено (значение 1 для ограничений-признаков, например доступности КЦ)
        /// </summary>
        public static LicenseValue LicenseAllowed
        {
            // FromInt(1) is neither unlimited nor forbidden, so it ranks above Forbidden and
            // equals any other plain Integer 1.
            get { return FromInt(1); }
        }

        /// <summary>
        ///     Правило форматирования для <see cref="DateTime" />
        /// </summary>
        public string FormatRule
        {
            get { return formatRule; }
        }

        /// <summary>
        ///     Возвращает <see cref="int" />
        /// </summary>
        public int IntValue
        {
            get
            {
                // Throws for every tag but Integer. For an unlimited value it returns the stored
                // bound, not a constant, unlike the two GetIntValuer methods below.
                if (Type != StringValueType.Integer)
                    throw new InvalidOperationException("Значение должно быть целым");
                return (int) Value;
            }
        }

        /// <summary>
        ///     Запрещено
        /// </summary>
        public bool IsForbidden
        {
            get { return isForbidden; }
        }

        /// <summary>
        ///     Безлимитно
        /// </summary>
        public bool IsUnlimited
        {
            get { return isUnlimited; }
        }

        /// <summary>
        ///     Правило сериализации массиваа <see cref="int" />
        /// </summary>
        public string JoinRule
        {
            get { return joinRule; }
        }

        /// <summary>
        ///     Тип приведения значения
        /// </summary>
        public StringValueType Type
        {
            get { return type; }
        }

        /// <summary>
        ///     Значение
        /// </summary>
        public object Value
        {
            get { return value; }
        }

        /// <summary>
        ///     Перегрузка оператора +
        /// </summary>
        public static LicenseValue operator +(LicenseValue left, LicenseValue right)
        {
            // Only left's tag is checked; right is unboxed as an int in both branches below, so a
            // non-Integer right throws there instead.
            if (left.Type != StringValueType.Integer)
                throw new ArgumentException("Нельзя складывать нечисловые типы");

            // If either side is unlimited, the sum stays unlimited and keeps the larger bound:
            // Unlimited (65535) + 5 gives BoundedUnlimited(65535), and BoundedUnlimited(10) + 20
            // gives BoundedUnlimited(20).
            if (left.IsUnlimited || right.IsUnlimited)
                return BoundedUnlimited(Math.Max(left.IntValue, right.IntValue));

            // The plain sum goes through FromInt, so a total of 0, for example 3 + (-3), comes
            // back forbidden.
            return FromInt((int) left.Value + (int) right.Value);
        }

        /// <summary>
        ///     Перегрузка оператора ==
        /// </summary>
        public static bool operator ==(LicenseValue left, LicenseValue right)
        {
            // object.Equals(object, object) returns true for two nulls, false when only one
            // operand is null, and otherwise calls the Equals override below, so == does not
            // dereference a null operand.
            return Equals(left, right);
        }

        /// <summary>
        ///     Явное приведение к <see cref="string" />
        /// </summary>
        public static explicit operator string(LicenseValue licenseValue)
        {
            // No tag check: the cast succeeds only when the payload is a string or null, and
            // throws InvalidCastException otherwise.
            return (string) licenseValue.Value;
        }

        /// <summary>
        ///     Явное приведение к <see cref="int" />
        /// </summary>
        public static explicit operator int?(LicenseValue licenseValue)
        {
            // Accepts both Integer and NullableInteger because a boxed int also unboxes to int?.
            if (licenseValue.Type != StringValueType.NullableInteger && licenseValue.Type != StringValueType.Integer)
                throw new InvalidCastException();
            return (int?) licenseValue.Value;
        }

        /// <summary>
        ///     Явное приведение к <see cref="DateTime" />
        /// </summary>
        public static explicit operator DateTime?(LicenseValue licenseValue)
        {
            if (licenseValue.Type != StringValueType.DateTime)
                throw new InvalidCastException();
            // A value built by FromDateTime(null) yields a null DateTime? here.
            return (DateTime?) licenseValue.Value;
        }

        /// <summary>
        ///     Явное приведение к <see cref="int" />
        /// </summary>
        public static explicit operator int(LicenseValue licenseValue)
        {
            if (licenseValue.Type != StringValueType.Integer)
                throw new InvalidCastException();
            // Unlike the int? cast, this rejects a NullableInteger value even when it holds a
            // number.
            return (int) licenseValue.Value;
        }

        /// <summary>
        ///     Перегрузка оператора >
        /// </summary>
        public static bool operator >(LicenseValue left, LicenseValue right)
        {
            // The same guard is repeated in >=, < and <=: both tags must match and be Integer or
            // DateTime, otherwise ArgumentException is thrown.
            if (left.Type != right.Type)
                throw new ArgumentException("Нельзя сравнивать значения разных типов");

            if (!comparableTypes.Contains(left.Type))
                throw new ArgumentException("Сравнивать можно только целые значения и даты");

            // Unlimited ranks above any limited value and bounds are never compared, so
            // BoundedUnlimited(1) > FromInt(1000) is true, while two unlimited values are not
            // greater than each other.
            if (left.IsUnlimited && !right.IsUnlimited)
                return true;

            if (left.IsUnlimited || right.IsUnlimited)
                return false;

            if (left.Type == StringValueType.DateTime)
            {
                DateTime? leftValue = (DateTime?) left.Value;
                DateTime? rightValue = (DateTime?) right.Value;

                // A null date on either side makes the result false; the same holds in >=, < and
                // <=, so a null date is neither above, below nor equal to anything in ordering.
                if (!leftValue.HasValue || !rightValue.HasValue)
                    return false;
                return leftValue.Value > rightValue.Value;
            }

            // Integer values compare by their unboxed ints; Forbidden and FromInt(0) hold 0, so
            // they rank below any positive limit.
            return left.Type == StringValueType.Integer && (int) left.Value > (int) right.Value;
        }

        /// <summary>
        ///     Перегрузка оператора >=
        /// </summary>
        public static bool operator >=(LicenseValue left, LicenseValue right)
        {
            if (left.Type != right.Type)
                throw new ArgumentException("Нельзя сравнивать значения разных типов");
            if (!comparableTypes.Contains(left.Type))
                throw new ArgumentException("Сравнивать можно только целые значения и даты");

            // For >= and <= two unlimited values count as equal, so left >= right is true whenever
            // left is unlimited, and false for a limited left against an unlimited right.
            if (left.IsUnlimited && right.IsUnlimited)
                return true;
            if (left.IsUnlimited)
                return true;
            if (right.IsUnlimited)
                return false;

            if (left.Type == StringValueType.DateTime)
            {
                var leftValue = (DateTime?)left.Value;
                var rightValue = (DateTime?)right.Value;

                if (!leftValue.HasValue || !rightValue.HasValue)
                    return false;
                // Both operands are known to be non-null at this point, so this is a plain date
                // comparison.
                return leftValue >= rightValue;
            }

            return left.Type == StringValueType.Integer && (int)left.Value >= (int)right.Value;
        }

        /// <summary>
        ///     Неявное приведение к <see cref="LicenseValue" />
        /// </summary>
        public static implicit operator LicenseValue(int value)
        {
            // 0 converts to a forbidden value because FromInt goes through the constructor rule.
            return FromInt(value);
        }

        /// <summary>
        ///     Неявное приведение к <see cref="LicenseValue" />
        /// </summary>
        public static implicit operator LicenseValue(DateTime value)
        {
            return FromDateTime(value);
        }

        /// <summary>
        ///     Неявное приведение к <see cref="LicenseValue" />
        /// </summary>
        public static implicit operator LicenseValue(DateTime? value)
        {
            // A null DateTime? becomes a DateTime-tagged value with a null payload and the
            // day.month.year format rule.
            return FromDateTime(value);
        }

        /// <summary>
        ///     Неявное приведение к <see cref="LicenseValue" />
        /// </summary>
        public static implicit operator LicenseValue(string value)
        {
            // A null string becomes a String-tagged value with a null payload.
            return FromString(value);
        }

        /// <summary>
        ///     Перегрузка оператора !=
        /// </summary>
        public static bool operator !=(LicenseValue left, LicenseValue right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        ///     Перегрузка оператора <
        /// </summary>
        public static bool operator <(LicenseValue left, LicenseValue right)
        {
            if (left.Type != right.Type)
                throw new ArgumentException("Нельзя сравнивать значения разных типов");
            if (!comparableTypes.Contains(left.Type))
                throw new ArgumentException("Сравнивать можно только целые значения и даты");

            // Mirror of >: a limited value is below any unlimited one, and two unlimited values
            // are not less than each other.
            if (!left.IsUnlimited && right.IsUnlimited)
                return true;
            if (left.IsUnlimited || right.IsUnlimited)
                return false;

            if (left.Type == StringValueType.DateTime)
            {
                var leftValue = (DateTime?)left.Value;
                var rightValue = (DateTime?)right.Value;

                if (!leftValue.HasValue || !rightValue.HasValue)
                    return false;
                return leftValue < rightValue;
            }

            return left.Type == StringValueType.Integer && (int)left.Value < (int)right.Value;
        }

        /// <summary>
        ///     Перегрузка оператора <=
        /// </summary>
        public static bool operator <=(LicenseValue left, LicenseValue right)
        {
            if (left.Type != right.Type)
                throw new ArgumentException("Нельзя сравнивать значения разных типов");
            if (!comparableTypes.Contains(left.Type))
                throw new ArgumentException("Сравнивать можно только целые значения и даты");

            // Mirror of >=: an unlimited left is <= only another unlimited value, and a limited
            // left is <= any unlimited right.
            if (left.IsUnlimited && right.IsUnlimited)
                return true;
            if (left.IsUnlimited)
                return false;
            if (right.IsUnlimited)
                return true;

            if (left.Type == StringValueType.DateTime)
            {
                var leftValue = (DateTime?)left.Value;
                var rightValue = (DateTime?)right.Value;

                if (!leftValue.HasValue || !rightValue.HasValue)
                    return false;
                return leftValue <= rightValue;
            }

            return left.Type == StringValueType.Integer && (int)left.Value <= (int)right.Value;
        }

        /// <summary>
        ///     Перегрузка оператора -
        /// </summary>
        public static LicenseValue operator -(LicenseValue left, LicenseValue right)
        {
            // Only left's tag is checked, and right is unboxed only on the last line, after both
            // unlimited cases have returned.
            if (left.Type != StringValueType.Integer)
                throw new ArgumentException("Нельзя складывать нечисловые типы");

            // Unlimited minus anything returns the same left instance unchanged, bound included.
            if (left.IsUnlimited)
                return left;

            // A limited value minus an unlimited one gives -1, which is neither forbidden nor
            // unlimited: FromInt(10) - Unlimited is FromInt(-1).
            if (right.IsUnlimited)
                return FromInt(-1);

            // The result goes through FromInt, so equal operands such as 7 - 7 give a forbidden 0,
            // and a larger right gives a negative plain value.
            return FromInt((int) left.Value - (int) right.Value);
        }

        /// <summary>
        ///     Неограниченный с границей
        /// </summary>
        public static LicenseValue BoundedUnlimited(int value)
        {
            // Keeps the given bound as the payload. IntValue returns it, while ordering and
            // equality ignore it and the GetIntValuer methods replace it with a constant.
            return new LicenseValue(value, StringValueType.Integer, true);
        }

        /// <summary>
        ///     Создает новый экземпляр класса <see cref="LicenseValue" />
        /// </summary>
        /// <param name="stringValueType">Тип значения</param>
        /// <param name="value">Значение</param>
        /// <param name="isUnlimited">Безлимитно</param>
        /// <param name="isForbidden">Запрещено</param>
        public static LicenseValue Create(StringValueType stringValueType, object value, bool isUnlimited = false,
                                          bool isForbidden = false)
        {
            // Forbidden takes priority over isUnlimited and over stringValueType: the result is
            // the Integer Forbidden value with payload 0, whatever value was passed.
            if (isForbidden)
                return Forbidden;

            if (isUnlimited)
            {
                // Only Integer can be unlimited, with value unboxed as its bound; any other tag
                // throws InvalidOperationException.
                if (stringValueType == StringValueType.Integer)
                    return BoundedUnlimited((int) value);
                throw new InvalidOperationException("Неограниченным может быть только целочисленное значение.");
            }

            // This constructor sets no format or join rule, so a DateTime or ArrayIntegerItem
            // built here has null FormatRule and JoinRule, unlike one from FromDateTime or
            // FromIntArray. An Integer 0 still becomes forbidden.
            return new LicenseValue(value, stringValueType, false);
        }

        /// <summary>
        ///     Создает из <see cref="DateTime" />
        /// </summary>
        public static LicenseValue FromDateTime(DateTime? value)
        {
            // FormatRule is a composite format string that renders the date as zero-padded day and
            // month with a four-digit year, separated by dots.
            return new LicenseValue(value, StringValueType.DateTime, false, false, "{0:dd.MM.yyyy}", null);
        }

        /// <summary>
        ///     Создает из <see cref="int" />
        /// </summary>
        public static LicenseValue FromInt(int value)
        {
            return new LicenseValue(value, StringValueType.Integer, false);
        }

        /// <summary>
        ///     Создает из массива <see cref="int" />
        /// </summary>
        public static LicenseValue FromIntArray(IEnumerable<int> value)
        {
            // The sequence object itself is stored as the payload, and JoinRule carries the
            // comma-and-space separator for it.
            return new LicenseValue(value, StringValueType.ArrayIntegerItem, false, false, null, ", ");
        }

        /// <summary>
        ///     Создает из <see cref="int" />?
        /// </summary>
        public static LicenseValue FromNullableInt(int? value)
        {
            // NullableInteger is never made forbidden by the constructor and is not in
            // comparableTypes, so FromNullableInt(0) is not forbidden and cannot be ordered.
            return new LicenseValue(value, StringValueType.NullableInteger, false);
        }

        /// <summary>
        ///     Создает из <see cref="string" />
        /// </summary>
        public static LicenseValue FromString(string value)
        {
            return new LicenseValue(value, StringValueType.String, false);
        }

        /// <summary>
        ///     Возвращает значение, определяет логическое равенство текущего экземпляра указанному объекту
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // After the null, reference and type checks, delegates to the private typed Equals
            // below.
            return obj is LicenseValue && Equals((LicenseValue) obj);
        }

        /// <summary>
        ///     Возвращает хеш текущего экземпляра
        /// </summary>
        public override int GetHashCode()
        {
            // Mixes payload, tag and both flags with a multiply-by-397 and XOR chain.
            int result = value != null ? value.GetHashCode() : 0;
            result = (result*397) ^ (int) type;
            result = (result*397) ^ isUnlimited.GetHashCode();
            result = (result*397) ^ isForbidden.GetHashCode();
            return result;
        }

        /// <summary>
        ///     Возвращает значения <see cref="LicenseValue" /> типа <see cref="int" /> или значение <see cref="DefaultUpperBoundValue" />, если значение безлимитно
        /// </summary>
        public int GetIntValuerOrDefaultUnlimitedValue()
        {
            if (Type != StringValueType.Integer)
                throw new ArgumentException("Метод предназначен для возвращения значения целого типа.");
            // An unlimited value returns 65535 regardless of its stored bound:
            // BoundedUnlimited(500) gives 65535 here but 500 from IntValue.
            if (IsUnlimited)
                return DefaultUpperBoundValue;
            return IntValue;
        }

        /// <summary>
        ///     Возвращает значения <see cref="LicenseValue" /> типа <see cref="int" /> или значение <see cref="LargeUpperBoundValue" />, если значение безлимитно
        /// </summary>
        public int GetIntValuerOrLargeUnlimitedValue()
        {
            if (Type != StringValueType.Integer)
                throw new ArgumentException("Метод предназначен для возвращения значения целого типа.");
            // Same rule as the method above, but an unlimited value returns 10000000.
            if (IsUnlimited)
                return LargeUpperBoundValue;
            return IntValue;
        }

        /// <summary>
        ///     Возвращает строковое представление объекта <see cref="LicenseValue" />
        /// </summary>
        public override string ToString()
        {
            return Value.ToString();
        }

        private bool Equals(LicenseValue other)
        {
            if (type != other.type) return false;
            // Unlimited is checked before forbidden and before the payload. Two unlimited values
            // are equal whatever their bounds, and an unlimited value never equals a limited one.
            if (isUnlimited || other.IsUnlimited) return other.IsUnlimited == isUnlimited;
            // Two forbidden values are equal regardless of payload, so Forbidden == FromInt(0) is
            // true, while a forbidden and a non-forbidden value never are.
            if (isForbidden || other.isForbidden) return other.IsForbidden == isForbidden;
            // Otherwise the payloads compare with object.Equals, that is, the payload type's own
            // Equals. Ints, strings and dates compare by value, while an int sequence compares as
            // its own type defines.
            return Equals(value, other.value);
        }
    }
}
