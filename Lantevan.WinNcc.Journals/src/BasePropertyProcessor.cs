/*
 * Turns one filter property and its runtime value into a SQL condition fragment, plus the
 * SqlParameter objects that fragment references. Subclasses implement Process, which receives the
 * shared query builder and parameter list, and they can call GenerateConditionClause with a column
 * expression as the left side. The value's runtime type picks the shape: a DateTime pair becomes
 * an inclusive range, a string a substring LIKE, a flags enum a bit test, a scalar an equality,
 * and a sequence an In list. Any type matching none of these raises ArgumentException.
 */
namespace Lantevan.WinNcc.Journals
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Stubs.SqlServer;
    using System.Linq;
    using System.Text;

    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Journals.Properties;

    /// <summary>
    /// Holds no instance state; the operator table is a static field shared by all instances.
    /// </summary>
    internal abstract class BasePropertyProcessor : IPropertyProcessor
    {
        /// <summary>
        /// Joins the two halves of a date range; the surrounding spaces let it be concatenated
        /// directly.
        /// </summary>
        private const string AndClause = " AND ";

        private static readonly IDictionary<FilterOperator, string> operatorsMapping =
            new Dictionary<FilterOperator, string>()
            {
                { FilterOperator.Equals, " = " },
                { FilterOperator.More, " > " },
                { FilterOperator.MoreOrEqual, " >= " },
                { FilterOperator.Less, " < " },
                { FilterOperator.LessOrEqual, " <= " },
                { FilterOperator.Like, " LIKE " },
                { FilterOperator.Ampersand, " & " },
                { FilterOperator.In, " In " }
            };

        /// <summary>
        /// Implementations append to the builder and list passed in; the query processor passes the
        /// same builder and list for every property of one query.
        /// </summary>
        public abstract void Process(
            string propertyName,
            object propertyValue,
            StringBuilder queryString,
            IList<SqlParameter> parameters);

        /// <summary>
        /// Returns only the fragment, and the caller decides where it goes in the query. The
        /// parameters list is always new, and it stays empty for enum arrays, which put literal
        /// numbers in the text.
        /// </summary>
        protected string GenerateConditionClause(
            string leftClause,
            string propertyName,
            object propertyValue,
            out IList<SqlParameter> parameters)
        {
            // A null value fails here, before any branch is chosen; filter values are rejected
            // when null before query generation starts.
            Type type = propertyValue.GetType();
            parameters = new List<SqlParameter>();
            // Base name, e.g. propertyName "Status" gives "@Status"; the range and sequence
            // branches derive further names from it.
            string parameterName = string.Format("@{0}", propertyName);

            // Checked first: a pair (from, to) gives "(col >= @xLeft) AND (col <= @xRight)", so
            // both ends are inclusive.
            if (propertyValue is Tuple<DateTime, DateTime>)
            {
                var tuple = propertyValue as Tuple<DateTime, DateTime>;

                string paramNameLeft = string.Format("@{0}Left", propertyName);
                string paramNameRight = string.Format("@{0}Right", propertyName);

                parameters.Add(new SqlParameter(string.Format("{0}Left", propertyName), tuple.Item1));
                parameters.Add(new SqlParameter(string.Format("{0}Right", propertyName), tuple.Item2));

                return string.Format(
                    "({0}{1}{2}){3}({0}{4}{5})",
                    leftClause,
                    operatorsMapping[FilterOperator.MoreOrEqual],
                    paramNameLeft,
                    AndClause,
                    operatorsMapping[FilterOperator.LessOrEqual],
                    paramNameRight);
            }

            // Must come before the sequence branches, since a string is also IEnumerable.
            if (propertyValue is string)
            {
                var str = (string)propertyValue;

                // Brackets make an underscore a literal character instead of a single-character
                // LIKE wildcard, and the % on both sides make it a substring match, e.g. "a_b"
                // becomes "%a[_]b%".
                str = str.Replace("_", "[_]");
                str = "%" + str + "%";
                parameters.Add(new SqlParameter(parameterName, str));

                return string.Format(
                    "{0}{1}{2}",
                    leftClause,
                    operatorsMapping[FilterOperator.Like],
                    parameterName);
            }

            // Flags enums are tested before the general enum case below, which would otherwise
            // catch them as an equality.
            if (type.IsEnum &&
                type.GetCustomAttributes(typeof(FlagsAttribute), false).Any())
            {
                parameters.Add(new SqlParameter(parameterName, propertyValue));

                // Yields "col & @x = @x", which is true when every bit of the value is also set in
                // the column: a value of 5 matches a column of 7 (7 & 5 = 5) but not 4 (4 & 5 =
                // 4).
                return string.Format(
                    "{0}{1}{2}{3}{2}",
                    leftClause,
                    operatorsMapping[FilterOperator.Ampersand],
                    parameterName,
                    operatorsMapping[FilterOperator.Equals]);
            }

            // Scalars compare for equality; only these exact types qualify, so a long or a Guid,
            // for example, falls through to the exception.
            if (type == typeof(DateTime) ||
                type == typeof(int) ||
                type == typeof(bool) ||
                type.IsEnum)
            {
                parameters.Add(new SqlParameter(parameterName, propertyValue));

                return string.Format(
                    "{0}{1}{2}",
                    leftClause,
                    operatorsMapping[FilterOperator.Equals],
                    parameterName);
            }

            // Enum arrays are written as literal integers, not as parameters: items whose values
            // are 1 and 3 give "col In (1, 3)".
            if (propertyValue is IEnumerable && type.IsArray && type.GetElementType().IsEnum)
            {
                Type elementType = type.GetElementType();
                // Each element goes through its text form via Enum.Parse and is then cast to int.
                int[] enumValues = (from object item in (IEnumerable)propertyValue
                               select (int)Enum.Parse(elementType, item.ToString())).ToArray();
                string arrayEntries = string.Join(", ", enumValues);

                return string.Format("{0}{1}({2})", leftClause, operatorsMapping[FilterOperator.In], arrayEntries);
            }

            // Any other sequence gets one parameter per item, named "@x0", "@x1", ... An empty
            // sequence yields "In ()" (ported: the items keep their own type, as PostgreSQL does not
            // compare an int column, e.g. the envelope types of a journal, with text).
            if (propertyValue is IEnumerable)
            {
                // Materialised once, so the count and indexes are fixed before the parameters are
                // named.
                object[] items = (from object item in (IEnumerable)propertyValue
                                  select item).ToArray();
                var arrayParameters = new List<string>();
                for (int i = 0; i < items.Length; i++)
                {
                    string itemParameterName = string.Format("{0}{1}", parameterName, i);
                    parameters.Add(new SqlParameter(itemParameterName, items[i]));
                    arrayParameters.Add(itemParameterName);
                }

                string arrayEntries = string.Join(", ", arrayParameters);

                return string.Format("{0}{1}({2})", leftClause, operatorsMapping[FilterOperator.In], arrayEntries);
            }

            // The message names the full type name of the rejected value.
            throw new ArgumentException(string.Format(Resources.NotSupportedTypeForFiltration, type.FullName));
        }
    }
}
