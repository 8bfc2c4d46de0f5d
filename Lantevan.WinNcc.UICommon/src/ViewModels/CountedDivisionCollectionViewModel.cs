using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using System.Linq;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// модель представления коллекции доступных связей для групп пользователей.
	/// </summary>
	/// <typeparam name="TQuery">тип запроса на получения отображаемых в модели данных.</typeparam>
	public class CountedDivisionCollectionViewModel<TQuery> : CountedCollectionViewModel<DivisionDto, TQuery>
    where TQuery : QueryObject
  {
    /// <summary>
    /// конструктор.
    /// </summary>
    /// <param name="model">модель, содержащая отображаемую в списке коллекцию.</param>
    public CountedDivisionCollectionViewModel(IModelContext<BaseDto> model)
      : base(model)
    {
			// Sets the help topic opened from this list.
			HelpTopicIdentifier = "Working_with_User_Groups.htm";
    }

    #region Overrides of CollectionContextViewModel

		/// <summary>
		/// обработать событие о событии в системе.
		/// </summary>
		/// <param name="sender">источник события.</param>
		/// <param name="args">аргументы события.</param>
		protected override void OnEventsOccured(object sender, VipNetEventArgs args)
		{
			base.OnEventsOccured(sender, args);

			// Without a context there is nothing to refresh, so events are ignored.
			if (Context != null)
			{
				// Any change to a user or a group can alter the counts, so the list is marked for
				// refresh rather than reloaded here.
				if (args.EventsData.OfType<CompositeObjectEventData>().Any(
					arg => arg.EntityType == DomainModel.User ||
					       arg.EntityType == DomainModel.Division))
				{
					NeedsRefresh = true;
				}
			}
		}

    #endregion
  }
}
