using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using System.Linq;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// модель представления коллекции доступных связей для групп хостов.
	/// </summary>
	/// <typeparam name="TQuery">тип запроса на получения отображаемых в модели данных.</typeparam>
	public class CountedNetworkGroupCollectionViewModel<TQuery> : CountedCollectionViewModel<NetworkGroupDto, TQuery>
    where TQuery : QueryObject
	{
    /// <summary>
    /// конструктор.
    /// </summary>
    /// <param name="model">модель, содержащая отображаемую в списке коллекцию.</param>
    public CountedNetworkGroupCollectionViewModel(IModelContext<BaseDto> model)
      : base(model)
    {
			HelpTopicIdentifier = "Working_with_Host_Groups.htm";
    }

		/// <summary>
		/// обработать событие о событии в системе.
		/// </summary>
		/// <param name="sender">источник события.</param>
		/// <param name="args">аргументы события.</param>
		protected override void OnEventsOccured(object sender, VipNetEventArgs args)
		{
			base.OnEventsOccured(sender, args);

			if (Context != null)
			{
				// Only changes to links between host groups and network nodes mark the list for
				// refresh; object changes alone do not.
				if (args.EventsData.OfType<CompositeAssociationEventData>().Any(
					arg => arg.AssociationType == AssociationType.NetworkNodeWithNetworkGroup))
				{
					NeedsRefresh = true;
				}
			}
		}
	}
}
