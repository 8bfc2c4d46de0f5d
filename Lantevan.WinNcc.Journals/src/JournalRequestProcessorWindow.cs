using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using System.Text;


namespace Lantevan.WinNcc.Journals
{
	#region Support classes

	/// <summary>
	/// Adds a condition on a column of the view itself. The property name is used as both the
	/// column expression and the parameter base name.
	/// </summary>
	internal class SimplePropertyProcessor : BasePropertyProcessor
	{
		public override void Process(string propertyName, object propertyValue, StringBuilder queryString, IList<SqlParameter> parameters)
		{
			// The first condition opens the WHERE clause and later ones are joined with AND. Any
			// earlier "WHERE" text in the query, even inside a subquery, switches this to AND.
			queryString.Append(queryString.ToString().Contains("WHERE") ? " AND " : " WHERE ");

			IList<SqlParameter> parametersToAdd;

			var clause = GenerateConditionClause(propertyName, propertyName, propertyValue, out parametersToAdd);
			queryString.Append(string.Format("({0})", clause));

			foreach (var parameter in parametersToAdd)
			{
				parameters.Add(parameter);
			}
		}
	}


	internal class XmlPropertyProcessor : BasePropertyProcessor
	{
		private const string RootName = "EnvelopeProperties";
		private readonly string xmlFieldName;


		public XmlPropertyProcessor(string xmlFieldName)
		{
			this.xmlFieldName = xmlFieldName;
		}


		public override void Process(string propertyName, object propertyValue, StringBuilder queryString, IList<SqlParameter> parameters)
		{
			queryString.Append(queryString.ToString().Contains("WHERE") ? " AND " : " WHERE ");

			IList<SqlParameter> parametersToAdd;

			var propertyType = GetSqlTypeForProperty(propertyValue);
			// Single quotes are doubled because the property name is placed inside a quoted XQuery
			// literal.
			var escapedPropertyName = propertyName == null ? null : propertyName.Replace("'", "''");
			// Ported to PostgreSQL: xml.value('(Root/Prop/@Value)[1]', 'type') is xpath() of the same first node, cast to
			// the type (no subscript outside the literal: the stand-in reads [1] as a bracketed name).
			var columnName = string.Format("cast(nullif(array_to_string(xpath('(/{1}/{2}/@Value)[1]', {0}), ''), '') as {3})", xmlFieldName, RootName, escapedPropertyName, propertyType);
			var clause = GenerateConditionClause(columnName, propertyName, propertyValue, out parametersToAdd);

			queryString.Append(string.Format("({0})", clause));

			foreach (var parameter in parametersToAdd)
			{
				parameters.Add(parameter);
			}
		}


		/// <summary>
		/// The type chosen here sets how the XML attribute is cast before comparison: strings
		/// become text, date ranges become timestamp, and other values take the type
		/// SqlParameter infers.
		/// </summary>
		private string GetSqlTypeForProperty(object propertyValue)
		{
			if (propertyValue is string)
			{
				return "text";
			}
			if (propertyValue is Tuple<DateTime, DateTime>)
			{
				return "timestamp";
			}

			SqlParameter parameter = new SqlParameter(string.Empty, propertyValue);

			// PostgreSQL's names for the types SqlParameter infers.
			switch (parameter.SqlDbType)
			{
				case SqlDbType.Int: return "integer";
				case SqlDbType.BigInt: return "bigint";
				case SqlDbType.SmallInt:
				case SqlDbType.TinyInt: return "smallint";
				case SqlDbType.Bit: return "boolean";
				case SqlDbType.DateTime: return "timestamp";
				case SqlDbType.Decimal: return "numeric";
				case SqlDbType.Float: return "double precision";
				case SqlDbType.UniqueIdentifier: return "uuid";
				default: return "text";
			}
		}
	}


	#endregion
}
