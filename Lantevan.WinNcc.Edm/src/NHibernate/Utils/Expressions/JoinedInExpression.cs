/*
 * Builds an NHibernate criterion that renders a property's column with an IN or NOT IN list, and
 * writes the values into the SQL text instead of binding them as parameters. Not() sets a flag
 * that ToSqlString reads during rendering, so it must be called before the query is built.
 */
namespace Lantevan.WinNcc.Edm.NHibernate.Utils.Expressions
{
    using System;
    using System.Collections;
    using System.Linq;
    using global::NHibernate;
    using global::NHibernate.Criterion;
    using global::NHibernate.SqlCommand;

    public sealed class JoinedInExpression : InExpression
    {
        private readonly PropertyProjection projection;

        private bool invertExpression;

        public JoinedInExpression(PropertyProjection projection, ICollection values)
            : this(projection, ToArray(values))
        {
        }

        public JoinedInExpression(PropertyProjection projection, object[] values)
            : base(projection, values)
        {
            this.projection = projection;
        }

        /// <summary>
        /// Sets the flag on this same instance and returns it for chaining; nothing clears it, so a
        /// shared instance stays inverted.
        /// </summary>
        public JoinedInExpression Not()
        {
            invertExpression = true;
            return this;
        }

        public override SqlString ToSqlString(ICriteria criteria, ICriteriaQuery criteriaQuery)
        {
            // An empty list would produce "in ()", which is invalid SQL, so an always-false
            // condition is emitted instead, or an always-true one if Not() was called.
            if (!Values.Cast<object>().Any())
            {
                return new SqlString(invertExpression ? "1=1" : "1=0");
            }

            // Only the first column of the property is used, so a property mapped to several
            // columns is compared on one of them.
            var projectionColumns = CriterionUtil.GetColumnNames(projection.PropertyName, projection, criteriaQuery, criteria).First();
            var inValues = GetInValues();
            return new SqlStringBuilder()
                .Add(projectionColumns)
                .Add(invertExpression ? " not in " : " in ")
                .Add(inValues)
                .ToSqlString();
        }

        private static object[] ToArray(ICollection values)
        {
            var result = new object[values.Count];
            values.CopyTo(result, 0);
            return result;
        }

        private string GetInValues()
        {
            // The runtime type of the first value sets the format for the whole list. Strings are
            // quoted with embedded quotes doubled, e.g. a and O'Brien give ('a','O''Brien'); other
            // values are joined by their ToString, e.g. 1, 2, 3 give (1,2,3).
            var valType = Values.Cast<object>().First().GetType();
            if (valType == typeof (string))
            {
                return string.Format("('{0}')", string.Join("','", Values.Cast<object>().Select(value => Convert.ToString(value).Replace("'", "''"))));
            }
            return string.Format("({0})", string.Join(",", Values));
        }
    }
}
