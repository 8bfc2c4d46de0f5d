/*
 * Shows a user group in a list. It re-declares the name column's display attributes and adds a
 * column with the number of users whose Division filter matches this group's Id, counted through
 * the service on demand.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.ModelContracts.Enumerations;
using Lantevan.WinNcc.UICommon.Attributes;

namespace Lantevan.WinNcc.UICommon.ViewModels.DivisionViewModels
{
	/// <summary>
	/// представление группы пользователей в списке.
	/// </summary>
	[DefaultViewForType(ModelType = DomainModel.Division)]
  public class DivisionInListViewModel : NetworkObjectInListViewModel
  {
    #region Fields

    /// <summary>
    /// количество зарегистрированных пользователей.
    /// </summary>
    private int registeredUsersCount;

    #endregion

    #region Constructor

    /// <summary>
    /// конструктор.
    /// </summary>
    /// <param name="model">группа пользователей.</param>
    public DivisionInListViewModel(DivisionDto model)
      : base(model)
    {
    }

    /// <summary>
    /// конструктор.
    /// </summary>
    /// <param name="context">контекст группы пользователей.</param>
    public DivisionInListViewModel(IModelContext<BaseDto> context)
      : base(context)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// наименование.
    /// </summary>
		[Column("name", DisplayIndex = 1, CanFilter = true, MappedColumnName = "Name", TemplateName = "DivisionNameTemplate",
      CanChangeVisibility = false, IsVisible = true, SortDirection = ColumnSortDirection.Ascending)]
    public override string ObjectName
    {
      // Only the column attribute changes; the value is the base one.
      get { return base.ObjectName; }
    }

    /// <summary>
    /// количество зарегистрированных пользователей.
    /// </summary>
		[Column("Users2", DisplayIndex = 60)]
		public int RegisteredUsersCount
    {
      get
      {
        // Each read queries the service again, so a list showing this column makes one count
        // request per row every time the value is read. The field only keeps the last result.
        RefreshDivision();
        return registeredUsersCount;
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// обновить количество пользователей группы.
    /// </summary>
    private void RefreshDivision()
    {
			var queryObject = new QueryObject { TargetType = DomainModel.User };
      // Filtering User objects by this group's Id gives the group's member count; for example, a
      // group with Id 7 counts users whose Division is 7.
      queryObject.Filters["Division"] = DtoProxy.Id;
      registeredUsersCount = service.GetObjectsCountByQuery(queryObject);
    }
    #endregion
  }
}
