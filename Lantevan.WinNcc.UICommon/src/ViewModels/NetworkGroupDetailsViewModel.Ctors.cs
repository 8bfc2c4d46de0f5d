/*
 * Builds the group's tabbed details view: the collections are created first, then the selected,
 * editable main properties view and the member nodes, linked nodes and linked groups views are
 * added in that order.
 */
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// Вью модель состава группы
	/// </summary>
	public partial class NetworkGroupDetailsViewModel : TabbedViewModel
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		public NetworkGroupDetailsViewModel(IModelContext<BaseDto> context) : base(context)
		{
			// Must run before the three Init calls below, which configure the fields it creates.
			InitCollections();

			AddChildView(new NetworkGroupViewModel(Context as DtoContext)
			{
				HelpTopicIdentifier = "Working_with_Host_Groups.htm",
				Name = Properties.Resources.MainProperties,
				Description = Properties.Resources.NetworkGroupMainProperties,
				GroupName = Properties.Resources.Properties,
				IsInEditMode = true,
				IsSelected = true
			});

			InitNetworkNodes();
			InitLinkedNetworkNodes();
			InitLinkedNetworkGroups();
		}
	}
}
