/*
 * Turns integers into a one-column DataTable and wraps a sequence in a HashSet.
 */
namespace Lantevan.WinNcc.Core.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public static class EnumerableExtensions
    {
        /// <summary>
        /// A null source gives an empty table that still has the int column "ID". BeginLoadData and
        /// EndLoadData bracket the adds so notifications and constraints are suspended during the
        /// load.
        /// </summary>
        public static DataTable ToDataTable(this IEnumerable<int> source)
        {
            if (source == null)
            {
                source = Enumerable.Empty<int>();
            }

            var dataTable = new DataTable();
            dataTable.Columns.Add("ID", typeof(int));

            dataTable.BeginLoadData();
            Array.ForEach(source.ToArray(), integer => dataTable.Rows.Add(integer));
            dataTable.EndLoadData();

            return dataTable;
        }

        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source)
        {
            return new HashSet<T>(source);
        }
    }
}
