using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Attributes;

namespace Lantevan.WinNcc.UICommon.ViewModels.CoordinatorViewModels
{
	/// <summary>
	/// представление сетевого узла, отображаемого в модели списка, как координатор.
	/// </summary>
	[DefaultViewForType(ModelType = DomainModel.Coordinator)]
  public class CoordinatorInListViewModel : NetworkNodeInListViewModelBase
  {
    #region Constructor

    /// <summary>
    /// конструктор.
    /// </summary>
    /// <param name="dto">сетевой узел.</param>
    public CoordinatorInListViewModel(NetworkNodeDto dto)
      : base(dto)
    {
    }

    /// <summary>
    /// конструктор.
    /// </summary>
    /// <param name="context">контекст сетевого узла, отображаемого в списке, как координатор.</param>
    public CoordinatorInListViewModel(IModelContext<BaseDto> context)
      : base(context)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// количество защищенных туннелей между рабочими станциями.
    /// </summary>
    [Column("Tunnels", IsVisible = false, CanChangeVisibility = true, ShowInContextMenu = true, DisplayIndex = 40)]
		public int TunnelsCount
    {
      get
      {
				// Read straight from the DTO with no server query, unlike the user count in the
				// group list.
				return DtoProxy.TunnelsCount;
      }
    }
    #endregion

  }
}
