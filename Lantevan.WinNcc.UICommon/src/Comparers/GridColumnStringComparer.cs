namespace Lantevan.WinNcc.UICommon.Comparers
{
    using System;
    using System.ComponentModel;

    using Lantevan.WinNcc.Contracts.Metadata;
    using Lantevan.WinNcc.UICommon.ViewModels;
    using Lantevan.WinNcc.UICommon.ViewModels.Journals;

    /// <summary>Компаратор для сортировки столбцов с типом данных.</summary>
    public class GridColumnStringComparer : GridColumnComparer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridColumnStringComparer"/> class.
        /// </summary>
        /// <param name="model">Модель столбца которой необходимо сортировать.</param>
        /// <param name="sortDirection">Направление в котором осуществляется сортировка.</param>
        public GridColumnStringComparer(GridColumnModel model, ListSortDirection? sortDirection)
            : base(model, sortDirection, false)
        {
        }

        /// <inheritdoc />
        protected override int InternalCompare(object x, object y)
        {
            // This comparer works only with JournalRowDtoProxy rows. Any other row type throws
            // InvalidCastException, and a column name missing from Properties throws
            // KeyNotFoundException.
            var firstVm = (JournalRowDtoProxy)x;
            var secondVm = (JournalRowDtoProxy)y;

            var firstMetadata = firstVm.Properties[this.model.Name];
            var secondMetadata = secondVm.Properties[this.model.Name];

            // 1 - прямой порядок, -1 - обратный
            var factor = this.sortDirection == ListSortDirection.Ascending ? 1 : -1;

            // Both values must be dates to be compared as dates; otherwise they are compared as
            // text.
            if (firstMetadata.GetValue() is DateTime && secondMetadata.GetValue() is DateTime)
            {
                var firstDateTime = (DateTime)firstMetadata.GetValue();
                var secondDateTime = (DateTime)secondMetadata.GetValue();
                // Dates are compared by time rather than by their text, which would depend on the
                // culture and format.
                return firstDateTime.CompareTo(secondDateTime) * factor;
            }

            // A null value is treated as an empty string, as the base class does.
            return this.AlphaNumericCompare((firstMetadata.GetValue() ?? string.Empty).ToString(), (secondMetadata.GetValue() ?? string.Empty).ToString()) * factor;
        }
    }
}
