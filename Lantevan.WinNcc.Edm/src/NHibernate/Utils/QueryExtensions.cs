using System.Data;
using NHibernate;
using NHibernate.Type;

namespace Lantevan.WinNcc.Edm.NHibernate.Utils
{
    /// <summary>
    /// Расширения для IQuery
    /// </summary>
    public static class QueryExtensions
    {
        /// <summary>
        /// These instances are shared across all queries and threads; they hold no per-call state
        /// beyond the fixed type name.
        /// </summary>
        private static readonly Sql2008Structured structuredIds = new Sql2008Structured("[Ncc].[IntArray]");
        private static readonly Sql2008Structured structuredKeyValues = new Sql2008Structured("[Ncc].[IntKeyValueArray]");
        private static readonly Sql2008Structured structuredRoleLicenseCount = new Sql2008Structured("[Ncc].[RoleLicenseInfo]");

        /// <summary>
        /// Установить параметр-набор идентификаторов
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <param name="name">Имя параметра</param>
        /// <param name="dataTable">Значение параметра</param>
        /// <returns>Запрос</returns>
        public static IQuery SetParameterStructuredId(this IQuery query, string name, DataTable dataTable)
        {
            // The DataTable columns must match the [Ncc].[IntArray] table type, or SQL Server
            // rejects the call at run time.
            return query.SetParameter(name, dataTable, structuredIds);
        }

        /// <summary>
        /// Установить пользовательский параметр
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <param name="name">Имя параметра</param>
        /// <param name="dataTable">Значение параметра</param>
        /// <returns>Запрос</returns>
        public static IQuery SetParameterStructuredKeyValue(this IQuery query, string name, DataTable dataTable)
        {
            // The DataTable must match [Ncc].[IntKeyValueArray] in number, order and type of
            // columns.
            return query.SetParameter(name, dataTable, structuredKeyValues);
        }

        /// <summary>
        /// Установить параметр подтверждения ролей
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <param name="name">Имя параметра</param>
        /// <param name="dataTable">Значение параметра</param>
        /// <returns>Запрос</returns>
        public static IQuery SetParameterStructuredRoleLicenseCount(this IQuery query, string name, DataTable dataTable)
        {
            // The DataTable must match the [Ncc].[RoleLicenseInfo] table type.
            return query.SetParameter(name, dataTable, structuredRoleLicenseCount);
        }
    }
}
