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
			var columnName = string.Format("{0}.value('({1}/{2}/@Value)[1]', '{3}')", xmlFieldName, RootName, escapedPropertyName, propertyType);
			var clause = GenerateConditionClause(columnName, propertyName, propertyValue, out parametersToAdd);

			queryString.Append(string.Format("({0})", clause));

			foreach (var parameter in parametersToAdd)
			{
				parameters.Add(parameter);
			}
		}


		/// <summary>
		/// The type chosen here sets how the XML attribute is cast before comparison: strings
		/// become Nvarchar(max), date ranges become DateTime, and other values take the type
		/// SqlParameter infers.
		/// </summary>
		private string GetSqlTypeForProperty(object propertyValue)
		{
			if (propertyValue is string)
			{
				return "Nvarchar(max)";
			}
			if (propertyValue is Tuple<DateTime, DateTime>)
			{
				return SqlDbType.DateTime.ToString();
			}

			SqlParameter parameter = new SqlParameter(string.Empty, propertyValue);

			return parameter.SqlDbType.ToString();
		}
	}


	#endregion
}
