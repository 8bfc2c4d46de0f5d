/*
 * Declares a step that appends one property's filter to SQL query text and its parameter list.
 */
using System.Collections.Generic;
using Stubs.SqlServer;
using System.Text;


namespace Lantevan.WinNcc.Journals
{
	internal interface IPropertyProcessor
	{
		void Process(string propertyName, object propertyValue, StringBuilder queryString, IList<SqlParameter> parameters);
	}
}
