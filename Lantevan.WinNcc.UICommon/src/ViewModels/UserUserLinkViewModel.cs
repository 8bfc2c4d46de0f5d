using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ModelContracts.Enumerations;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// Модель представления связи пользователя с пользователем.
	/// </summary>
	/// <remarks>
	/// Требует наличия Context в качестве контекста моделей связей пользователей с пользователем.
	/// </remarks>
	[DefaultViewForType(ModelType = DomainModel.UsersLink)]
	public class UserUserLinkViewModel : BaseLinkViewModel
	{
		#region Fields

		private DtoContext network;

		private IModelContext<BaseDto> user;

		#endregion



		#region .ctor

		/// <summary>
		/// Инициализация модели представления связи объекта с пользователем.
		/// </summary>
		/// <param name="model">Связанный объект.</param>
		public UserUserLinkViewModel(BaseDto model) : base(model)
		{
		}

		/// <summary>
		/// Инициализация модели представления связи объекта с пользователем.
		/// </summary>
		/// <param name="context">Контекст связанного объекта.</param>
		public UserUserLinkViewModel(IModelContext<BaseDto> context) : base(context)
		{
		}

		#endregion



		#region Public properties

		/// <summary>
		/// Идентификатор пользователя во внутренней сети в формате: xxxx xxxx.
		/// </summary>
		[Column(@"Identifier",
			IsVisible = true,
			DisplayIndex = 2)]
		public string InnerNetworkId
		{
			// Each part is hex padded to at least four digits, e.g. network 26 and identifier 300
			// give "001A 012C"; larger values widen the part rather than being cut.
			get { return string.Format("{0:X4} {1:X4}", Network.Proxy.Number, User.Proxy.InnerNetworkIdentifier); }
		}

		/// <summary>
		/// Строка со всеми статусами связи объекта с пользователем.
		/// </summary>
		public string LinkStatusesString
		{
			get
			{
				// An empty or null status text is shown as the resource text for a link to a user
				// from the own network.
				var linkStatusText = LinkStatusText;
				if (string.IsNullOrEmpty(linkStatusText))
					return Resources.LinkToUserFromOwnNetwork;
				return linkStatusText;
			}
		}

		/// <summary>
		/// Название сети, к которой принадлежит пользователь.
		/// </summary>
		[Column(@"Network",
			IsVisible = true,
			CanFilter = false)]
		public string NetworkName
		{
			get { return Network.Proxy.Name; }
		}

		/// <summary>
		/// Описание объекта, с которым установлена связь.
		/// </summary>
		[Column(@"Description",
			IsVisible = false,
			CanChangeVisibility = true,
			ShowInContextMenu = true,
			DisplayIndex = 70)]
		public string ObjectDescription
		{
			get { return User.Proxy.Description; }
		}

		/// <summary>
		/// Имя объекта, с которым установлена связь.
		/// </summary>
		[Column(@"name",
			MappedColumnName = @"Name",
			TemplateName = @"UserNameTemplate",
			CanChangeVisibility = false,
			SortDirection = ColumnSortDirection.Ascending,
			CanFilter = true)]
		public string ObjectName
		{
			get { return User.Proxy.Name; }
		}

		#endregion



		#region Protected properties

		/// <summary>
		/// Сеть связанного пользователя.
		/// </summary>
		protected DtoContext Network
		{
			// Lazily cached; depends on User, so it must be cleared whenever the user may have
			// changed network.
			get { return network ?? (network = ContextFactory.GetContext(User.Proxy.NetworkId, DomainModel.Network)); }
		}

		#endregion



		#region Private properties

		/// <summary>
		/// Связь пользователя с пользователем.
		/// </summary>
		private UserUserLinkDto Link
		{
			// Null when the context value is not a UserUserLinkDto, which makes GetLinkedObjectId
			// throw.
			get { return Context.Value as UserUserLinkDto; }
		}

		/// <summary>
		/// Пользователь.
		/// </summary>
		private IModelContext<BaseDto> User
		{
			// Lazily cached; resolved from LinkedObjectId, which GetLinkedObjectId derives from
			// the link ends.
			get { return user ?? (user = ContextFactory.GetContext(LinkedObjectId, DomainModel.User)); }
		}

		#endregion



		#region Public methods

		/// <summary>
		/// Возвращает строку, представляющую текущий объект.
		/// </summary>
		/// <returns>
		/// Строка, представляющая текущий объект.
		/// </returns>
		public override string ToString()
		{
			return string.Format(@"{0}_{1}_{2}", GetType().Name, User.Proxy.Name,
								 Network.Proxy.Number);
		}

		#endregion



		#region Protected methods

		/// <summary>
		/// возвращает идентификатор связанного объекта.
		/// </summary>
		/// <returns>Идентификатор связанного объекта.</returns>
		protected override int GetLinkedObjectId()
		{
			// The context's own user may be either end of the link, so the other end is returned;
			// if the context matches neither end, the first linked user is returned.
			if (ContextId == Link.FirstLinkedUser)
			{
				return Link.SecondLinkedUser;
			}
			else
				return Link.FirstLinkedUser;
		}

		/// <summary>
		/// Обработать обновление данных в контексте модели.
		/// </summary>
		protected override void OnContextRefreshed()
		{
			// LinkStatusesString derives from LinkStatusText, so it is notified separately on
			// refresh.
			Notify(() => LinkStatusesString);
			base.OnContextRefreshed();
		}

		/// <summary>
		/// Обработка дополнительных действий в обработчике событий.
		/// </summary>
		/// <param name="eventsData">Список данных об изменениях.</param>
		protected override void ProcessAdditionalActions(IEnumerable<BaseEventData> eventsData)
		{
			// Clearing the cached user makes the next read of User fetch a fresh context for the
			// linked object.
			if (HasObjectEvent(DomainModel.User, new[] {LinkedObjectId}, eventsData))
			{
				user = null;
				Notify(() => ObjectName);
				Notify(() => ObjectDescription);
			}

			// The network id is read through Network, which builds the cached network from the
			// user's NetworkId if it was cleared just above.
			int[] networkIds = { Network.Proxy.Id };
			if (HasObjectEvent(DomainModel.Network, networkIds, eventsData))
			{
				// Clearing the cached network forces Network to re-resolve from the user's current
				// NetworkId on next access.
				network = null;
				Notify(() => NetworkName);
			}
		}

		#endregion
	}
}
