/*
 * Declares the three query-backed collections behind the group's list tabs and, through
 * ObjectOperationModel, ties the class to NetworkGroupDto with the Edit operation type.
 * InitCollections creates the fields and the Init methods configure them.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// Вью модель состава группы
	/// </summary>
	[Attributes.ObjectOperationModel("NetworkGroupProperties2", ObjectType = typeof(NetworkGroupDto),
		OperationType = Enums.OperationType.Edit, ImageName = "imgNetworkGroup")]
	public partial class NetworkGroupDetailsViewModel : TabbedViewModel
	{
		private QueryCollectionViewModel<NetworkGroupDto, QueryLinkObject> linkedNetworkGroups;
		private QueryCollectionViewModel<NetworkNodeDto, QueryLinkObject> linkedNetworkNodes;
		private QueryCollectionViewModel<NetworkNodeDto, QueryLinkObject> networkNodes;
	}
}
