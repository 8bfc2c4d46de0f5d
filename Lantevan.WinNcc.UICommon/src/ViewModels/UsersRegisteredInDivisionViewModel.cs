/*
 * Lists UserDivisionRegistrationDto records through one data loader built on the default loader's
 * query, and trims the grid to the IsOpen and UserName columns, sorting UserName ascending.
 */
using System.ComponentModel;

using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.DataLoaders;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class UsersRegisteredInDivisionViewModel : QueryCollectionViewModel<UserDivisionRegistrationDto, QueryObject>
    {
        #region Constructors

        public UsersRegisteredInDivisionViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            AddDataLoader(new UsersRegisteredInDivisionDataLoader(this.QueryOfDefaultDataLoader));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Настраивает определенные колонки в таблице<see cref="GridColumnModel"/> особым образом.
        /// </summary>
        /// <param name="columnCollection">Коллекция колонок в таблице.</param>
        protected override void SetColumns(ColumnModelCollection columnCollection)
        {
            foreach (var column in columnCollection)
            {
                // Every other column is hidden and locked: it cannot be filtered, offered in the
                // context menu or made visible by the user. The two kept columns only have
                // IsVisible forced on.
                if (column.Name != "IsOpen" && column.Name != "UserName")
                {
                    column.IsVisible = false;
                    column.CanFilter = false;
                    column.ShowInContextMenu = false;
                    column.CanChangeVisibility = false;
                }
                else
                {
                    column.IsVisible = true;
                }

                // This is checked apart from the branch above, so UserName gets its ascending sort
                // in addition to being made visible.
                if (column.Name == "UserName")
                {
                    column.SortDirection = ListSortDirection.Ascending;
                }
            }
        }

        #endregion
    }
}
