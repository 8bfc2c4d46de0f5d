using System;
using System.Linq;

using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.DataLoaders;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Представляет модель представления для получения списка записей <see cref="UserDivisionRegistrationDto"/> -
    /// подразделения в которых зарегистрирован пользователь.
    /// </summary>
    public class UserRegisteredInDivisionsViewModel : QueryCollectionViewModel<UserDivisionRegistrationDto, QueryObject>
    {
        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="UserRegisteredInDivisionsViewModel"/>.
        /// </summary>
        /// <param name="context">
        /// Контекст модели данных <see cref="IModelContext{T}"/> 
        /// содержащий ссылку на объект взаимодействия с службами сервиса,
        /// используемый для сохранения модели данных между перезагрузками страницы.
        /// </param>
        public UserRegisteredInDivisionsViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            //Добавляем необходмые загрузчики данных
            AddDataLoader(new UsersRegisteredInDivisionDataLoader(this.QueryOfDefaultDataLoader));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Переопределяет установку колонок в таблице<see cref="GridColumnModel"/>.
        /// </summary>
        /// <param name="columnCollection">Коллекция колонок в таблице.</param>
        protected override void SetColumns(ColumnModelCollection columnCollection)
        {
            // Only the DivisionName column is shown and filterable; every other column of the
            // registration record is hidden and cannot be filtered.
            string[] columnsArray = new[] { "DivisionName" };
            foreach (var column in columnCollection)
            {
                //Если необходимо отображать колонку - то отображаем ее
                var isVisible = columnsArray.Contains(column.Name);
                column.IsVisible = isVisible;

                //И устанавливаем для нее возможность фильтрации
                column.CanFilter = isVisible;

                // UserName stays hidden by the loop above but keeps its mapping and is left out of
                // the context menu, so the user cannot switch it back on.
                if (column.Name.Equals("UserName"))
                {
                    column.ShowInContextMenu = false;
                    column.MappedColumnName = "UserName";
                }
            }
        }

        #endregion
    }
}
