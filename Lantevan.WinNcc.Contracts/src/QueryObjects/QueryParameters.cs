using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.QueryObjects
{
    /// <summary>
    /// Параметр фильтра со значением одного типа. Параметры равны при равных операторах и значениях;
    /// текст параметра (оператор и значение) входит в строку для хэша фильтра.
    /// </summary>
    [DataContract(Namespace = Constants.ServiceNamespace)]
    public abstract class QueryParameter<T> : BaseParameter
    {
        /// <summary>
        /// Both the value and the operator are stored as given. A null value is allowed for
        /// reference types.
        /// </summary>
        protected QueryParameter(T value, FilterOperator filterOperator)
        {
            Value = value;
            FilterOperator = filterOperator;
        }

        [DataMember]
        public T Value { get; set; }

        public override object GetValue()
        {
            return Value;
        }

        public override void SetValue(object value)
        {
            // A value of another type throws InvalidCastException. Null throws when T is a value
            // type, such as QueryParameterInt.
            Value = (T)value;
        }

        public override bool Equals(object obj)
        {
            var other = obj as QueryParameter<T>;
            // The runtime types must match. Two different subclasses of QueryParameter<T> with the
            // same operator and value are therefore never equal.
            return other != null && other.GetType() == GetType() && other.FilterOperator == FilterOperator && ValueEquals(other.Value);
        }

        public override int GetHashCode()
        {
            // Equal parameters always give equal text, so their hashes match. A list of 1, 2, 3
            // hashes as the operator name followed by ":1,2,3".
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            return FilterOperator + ":" + ValueToString();
        }

        protected virtual bool ValueEquals(T other)
        {
            // The static object.Equals accepts null on either side.
            return Equals(Value, other);
        }

        protected virtual string ValueToString()
        {
            // A null value and an empty string give the same text, and so the same hash, but
            // Equals still tells them apart.
            return Value == null ? string.Empty : Value.ToString();
        }
    }

    /// <summary>
    /// Параметр фильтра со списком значений.
    /// </summary>
    [DataContract(Namespace = Constants.ServiceNamespace)]
    public abstract class QueryParameterArray<T> : QueryParameter<List<T>>
    {
        /// <summary>
        /// The sequence is copied, so later changes to the caller's collection do not reach the
        /// parameter. A null sequence throws ArgumentNullException.
        /// </summary>
        protected QueryParameterArray(IEnumerable<T> value, FilterOperator filterOperator)
            : base(value.ToList(), filterOperator)
        {
        }

        public override void SetValue(object value)
        {
            // The value is copied here as well. Null throws ArgumentNullException.
            Value = ((IEnumerable<T>)value).ToList();
        }

        protected override bool ValueEquals(List<T> other)
        {
            // Order counts: 1,2 and 2,1 are not equal.
            return Value == null ? other == null : other != null && Value.SequenceEqual(other);
        }

        protected override string ValueToString()
        {
            // Items are joined with commas and nothing is escaped. The strings "a,b" and "a","b"
            // therefore share a hash, but they are not equal.
            return Value == null ? string.Empty : string.Join(",", Value);
        }
    }

    [DataContract(Namespace = Constants.ServiceNamespace)]
    public class QueryParameterBoolean : QueryParameter<bool>
    {
        public QueryParameterBoolean(bool value, FilterOperator filterOperator) : base(value, filterOperator)
        {
        }
    }

    [DataContract(Namespace = Constants.ServiceNamespace)]
    public class QueryParameterInt : QueryParameter<int>
    {
        public QueryParameterInt(int value, FilterOperator filterOperator) : base(value, filterOperator)
        {
        }
    }

    [DataContract(Namespace = Constants.ServiceNamespace)]
    public class QueryParameterString : QueryParameter<string>
    {
        public QueryParameterString(string value, FilterOperator filterOperator) : base(value, filterOperator)
        {
        }
    }

    [DataContract(Namespace = Constants.ServiceNamespace)]
    public class QueryParameterIntArray : QueryParameterArray<int>
    {
        public QueryParameterIntArray(IEnumerable<int> value, FilterOperator filterOperator) : base(value, filterOperator)
        {
        }
    }

    [DataContract(Namespace = Constants.ServiceNamespace)]
    public class QueryParameterStringArray : QueryParameterArray<string>
    {
        public QueryParameterStringArray(IEnumerable<string> value, FilterOperator filterOperator) : base(value, filterOperator)
        {
        }
    }
}
