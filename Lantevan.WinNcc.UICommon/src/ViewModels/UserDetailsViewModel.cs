/*
 * Builds the tabbed properties editor for one user: a general tab, aliases, divisions the user is
 * registered in, network nodes the user is registered on, links with divisions and links with
 * other users. The constructor works out whether the user belongs to the own network, creates the
 * four collection view models and their queries, configures each one, and then ties the
 * linked-divisions filter to the loaded division registrations. RefreshChildQueries rebuilds every
 * collection's query from the current DtoProxy id. SaveData blocks saving on a duplicate name,
 * OnEventsOccured reloads the node list after matching association events, and OnReadOnlyChanged
 * removes editing affordances once the view turns read-only.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
	#region


	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Runtime.CompilerServices;
	using System.Windows.Controls;
	using System.Windows.Input;
	using Lantevan.WinNcc.Contracts;
	using Lantevan.WinNcc.Contracts.Dto;
	using Lantevan.WinNcc.Contracts.Enumerations;
	using Lantevan.WinNcc.Contracts.QueryObjects;
	using Lantevan.WinNcc.EventHandling.Common;
	using Lantevan.WinNcc.UICommon.Attributes;
	using Lantevan.WinNcc.UICommon.Commands;
	using Lantevan.WinNcc.UICommon.Converters;
	using Lantevan.WinNcc.UICommon.DataLoaders;
	using Lantevan.WinNcc.UICommon.Enums;
	using Lantevan.WinNcc.UICommon.Properties;

	using Unity;

	#endregion

	[ObjectOperationModel("UserProperties2", ObjectType = typeof(UserDto), ImageName = "imgUser", OperationType = OperationType.Edit)]
	public class UserDetailsViewModel : TabbedViewModel
	{
		/// <summary>
		/// True only when the context holds a UserDto whose NetworkId equals the own network's id.
		/// Every tab gets a help topic only when this is true, and null otherwise.
		/// </summary>
		private readonly bool isOwnUser;

		/// <summary>
		/// Kept as fields because OnReadOnlyChanged clears their column handlers later.
		/// </summary>
		private CreateUserLinksByTemplateCommand createUsersLinkByTemplateUser;
		private CreateUsersLinkCommand createUsersLinkCommand;
		private CollectionViewModelUserDivisionLink<UserDivisionLinkDto, QueryObject> linkedDivisions;
		private CollectionViewModelWithNetworkSelection<UserUserLinkDto, QueryObject> linkedUsers;
		private UserRegisteredInDivisionsViewModel registeredInDivisions;
		private QueryCollectionViewModel<NetworkNodeDto, QueryLinkObject> registeredOnNodes;
		private UserAliasesViewModel userAliases;

		public UserDetailsViewModel(IModelContext<BaseDto> context)
			: base(context)
		{
			// With a null context or a non-user value, isOwnUser stays false.
			if (context != null)
			{
				var user = context.Value as UserDto;
				if (user != null)
				{
					this.isOwnUser = ViewModel.service.GetOwnNetwork().Id == user.NetworkId;
				}
			}

			// Must run before any Init* call or filter assignment below, because those use the
			// collection fields it creates.
			InitCollections();

			// The general tab is the one added already selected and in edit mode.
			AddChildView(
				new UserViewModel(context)
					{
						HelpTopicIdentifier = this.isOwnUser ? "Properties_User_General.htm" : null,
						Name = Resources.MainProperties,
						Description = Resources.MainUserProperties,
						GroupName = Resources.Properties,
						IsInEditMode = true,
						IsSelected = true
					});

			// Assigned through the property so the change notification fires; InitUserAliases then
			// names this tab and adds it as a child view.
			UserAliases = new UserAliasesViewModel(context)
			{
				HelpTopicIdentifier = this.isOwnUser ? "Properties_User_Aliases.htm" : null,
				IsInEditMode = true
			};
			InitUserAliases();

			InitRegisteredInDivisions();
			InitRegisteredOnNodes();
			InitLinkedUsers();
			InitLinkedDivisions();

			// Loads the registrations now so that the filter below sees FilteredObjects. The
			// filter replaces the one set in InitLinkedDivisions, so from here on a division link
			// is hidden only when the user is registered in that division. For example, with
			// registrations in divisions 5 and 7, a link to division 7 is hidden and a link to
			// division 9 is shown.
			registeredInDivisions.ForceUpdate();
			linkedDivisions.Filter = dtoModel =>
			{
				// Before any registrations are loaded, every link is shown.
				if (registeredInDivisions.FilteredObjects == null)
				{
					return true;
				}

				// This query is lazy and is run again on every filter call, so it always reads the
				// current registrations.
				IEnumerable<int> registrationIds = registeredInDivisions.FilteredObjects.Select(ovm => ovm.DtoProxy)
					.OfType<UserDivisionRegistrationDto>()
					.Select(registration => registration.DivisionId);

				return !registrationIds.Contains(dtoModel.DivisionId);
			};

			// Both linked-user ids are compared with this user's id. The filter is added as a
			// sub-filter of the linked-users query, and the network filter is then applied again.
			var userFilters = new Filter(false, true);
			userFilters.SetProperty("FirstLinkedUserId", context.Value.Id, FilterOperator.Equals);
			userFilters.SetProperty("SecondLinkedUserId", context.Value.Id, FilterOperator.Equals);
			this.linkedUsers.QueryOfDefaultDataLoader.Filters.SubFiltersList.Add(userFilters);
			linkedUsers.RefreshNetworksFilter();
		}

		public UserAliasesViewModel UserAliases
		{
			get
			{
				return userAliases;
			}

			protected set
			{
				userAliases = value;
				Notify("UserAliases");
			}
		}

		/// <summary>
		/// Checks the name against users and divisions in the user's network before the base save
		/// runs.
		/// </summary>
		public override SaveDataResult SaveData()
		{
			var user = (UserDto)Context.Value;
			// The result is true when the name is unique; false stops the save.
			bool isNameUnique = ViewModel.service.IsUserOrDivisionNameUniqueInNetwork(user.Name, user.Id, user.NetworkId);

			// On a duplicate name a message is shown and a false result is returned, so the base
			// save never runs.
			if (!isNameUnique)
			{
				CustomMessageBox.Show(Properties.Resources.UserWithNameAlreadyExists);
				return new SaveDataResult(false);
			}

			return base.SaveData();
		}

		/// <summary>
		/// Ignores events when there is no context.
		/// </summary>
		protected override void OnEventsOccured(object sender, VipNetEventArgs args)
		{
			if (Context == null)
			{
				return;
			}

			// Keeps composite association events about user entities whose identifiers include
			// this user's id.
			IEnumerable<CompositeAssociationEventData> associationEvents = args.EventsData.OfType<CompositeAssociationEventData>().Where(
				arg => arg.ObjectIdentifiers.Contains(this.DtoProxy.Id)
				       && arg.EntityType == DomainModel.User);
			// Collective or user-with-division associations clear the checked rows and reload the
			// network-node list.
			if (associationEvents.Any(
				ed => ed.AssociationType == AssociationType.Collective || ed.AssociationType == AssociationType.UserWithDivision))
			{
				registeredOnNodes.ClearCheckedItemsWithRefresh();
			}
		}

		/// <summary>
		/// Acts only when the view becomes read-only. Nothing here restores the settings when it
		/// leaves read-only.
		/// </summary>
		protected override void OnReadOnlyChanged()
		{
			if (ReadOnly)
			{
				// Setting the delegate to null drops the handlers that give the listed columns
				// their gray templates.
				createUsersLinkCommand.SetColumns = null;
				createUsersLinkByTemplateUser.SetColumns = null;
				// For a user whose CollectiveTypeIdentifier is 0, the linked-users list gets a
				// user-to-user link query and an overlay text, and its commands stop working in
				// the read-only state.
				if (this.DtoProxy.CollectiveTypeIdentifier == 0)
				{
					linkedUsers.QueryOfDefaultDataLoader = new QueryLinkObject(
						DomainModel.User,
						DomainModel.User,
						CrossType.UsersLink);
					linkedUsers.OverlayText = Resources.CantSetLinksForUser;

					foreach (CommandBase command in linkedUsers.Commands.OfType<CommandBase>())
					{
						command.EnabledInReadOnlyState = false;
					}
				}

				this.userAliases.AddCommand.IsVisible = false;
				this.userAliases.DeleteCommand.IsVisible = false;
				this.userAliases.EditCommand.IsVisible = false;

				// Inside this branch ReadOnly is true, so the mode is always Single and each
				// negated flag below is false.
				DataGridSelectionMode selectionMode = ReadOnly ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;

				registeredInDivisions.UseCheckingBehavior = !ReadOnly;
				registeredInDivisions.SelectionMode = selectionMode;
				registeredInDivisions.IsSelectionEnabled = !ReadOnly;

				registeredOnNodes.UseCheckingBehavior = !ReadOnly;
				registeredOnNodes.IsSelectionEnabled = !ReadOnly;
				registeredOnNodes.SelectionMode = selectionMode;
			}
		}

		/// <summary>
		/// Rebuilds each collection's query from the current DtoProxy id and refreshes the lists
		/// that need it.
		/// </summary>
		protected override void RefreshChildQueries()
		{
			var sharedQuery = new QueryObject { TargetType = DomainModel.UsersLink };

			this.linkedUsers.QueryOfDefaultDataLoader = sharedQuery;
			this.linkedUsers.RefreshNetworksFilter();
			// Read back after RefreshNetworksFilter, so the data loader is given whatever query
			// that call leaves in place.
			sharedQuery = this.linkedUsers.QueryOfDefaultDataLoader;

			// Old loaders are removed first, so only one link loader feeds the list.
			linkedUsers.RemoveAllDataLoaders();
			linkedUsers.AddDataLoader(new UserLinksWithNetworkSelectionDataLoader(
				this.DtoProxy.Id,
				sharedQuery));

			// Linked divisions are limited to this user through the "User" filter key, and the
			// network filter is then applied.
			linkedDivisions.QueryOfDefaultDataLoader = new QueryObject(DomainModel.UserDivisionLink, false, false);
			linkedDivisions.QueryOfDefaultDataLoader.Filters["User"] = this.DtoProxy.Id;
			linkedDivisions.RefreshNetworksFilter();

			registeredInDivisions.QueryOfDefaultDataLoader = new QueryObject { TargetType = DomainModel.Division };
			registeredInDivisions.QueryOfDefaultDataLoader.Filters["User"] = this.DtoProxy.Id;
			registeredInDivisions.Refresh();

			// Limits node results to nodes linked to this user through a collective association.
			registeredOnNodes.QueryOfDefaultDataLoader = new QueryLinkObject
				{
					SourceType = DomainModel.User,
					TargetType = DomainModel.NetworkNode,
					AssociationType = CrossType.Collective,
					IsLinked = true,
					SourceId = this.DtoProxy.Id
				};
			registeredOnNodes.Refresh();
		}

		/// <summary>
		/// All four collections share the editor's Context. Their queries are built here, and
		/// names, commands and columns are set later by the Init* methods.
		/// </summary>
		private void InitCollections()
		{
			this.linkedDivisions = new CollectionViewModelUserDivisionLink<UserDivisionLinkDto, QueryObject>(Context);
			this.linkedUsers = new CollectionViewModelWithNetworkSelection<UserUserLinkDto, QueryObject>(Context, null);
			this.registeredInDivisions = new UserRegisteredInDivisionsViewModel(Context);
			this.registeredOnNodes = new QueryCollectionViewModel<NetworkNodeDto, QueryLinkObject>(Context);

			RefreshChildQueries();
		}

		/// <summary>
		/// Builds the direct user-link command bound to the linked-users list. Its column handler
		/// gives each listed column a template named after it. For example, "NetworkName" becomes
		/// "GrayNetworkNameTemplate", and columns not listed keep their template.
		/// </summary>
		private CreateUsersLinkCommand InitializeUsersLinkCommand()
		{
			var command = new CreateUsersLinkCommand
				{
					Name = Resources.add4,
					DialogTitle = string.Format(Resources.UsersWhichIsNotLinkedWithUser, DtoProxy.Name),
					EnabledInReadOnlyState = true,
					CommandContext = this.linkedUsers
				};
			command.SetColumns += columns =>
				{
					string[] columnNamesToModify = { "UserName", "InnerNetworkId", "NetworkName", "NetworkNumber", "Description" };
					foreach (GridColumnModel column in columns)
					{
						if (columnNamesToModify.Contains(column.Name))
						{
							column.TemplateName = string.Format("Gray{0}Template", column.Name);
						}
					}
				};
			return command;
		}

		/// <summary>
		/// Same column handling as the direct command, but "Name" replaces "UserName" and no
		/// command context is set. Each call makes a new instance, and the caller sets
		/// DefaultTemplateType afterwards.
		/// </summary>
		private CreateUserLinksByTemplateCommand InitializeUsersLinkCommandByTemplate()
		{
			var command = new CreateUserLinksByTemplateCommand
				{
					Name = Resources.add4,
					DialogTitle = Resources.Users2,
					EnabledInReadOnlyState = true
				};
			command.SetColumns += columns =>
				{
					string[] columnNamesToModify = { "Name", "InnerNetworkId", "NetworkName", "NetworkNumber", "Description" };
					foreach (GridColumnModel column in columns)
					{
						if (columnNamesToModify.Contains(column.Name))
						{
							column.TemplateName = string.Format("Gray{0}Template", column.Name);
						}
					}
				};
			return command;
		}

		/// <summary>
		/// Sets up the tab for links between the user and divisions. A link cannot be deleted, and
		/// is marked as having a technical reason, when the user is registered in its division.
		/// </summary>
		private void InitLinkedDivisions()
		{
			this.linkedDivisions.Name = Resources.DivisionLinks;
			this.linkedDivisions.Description = Resources.LinkedDivisions;
			this.linkedDivisions.GroupName = Resources.Properties;
			this.linkedDivisions.CheckIsDirty = null;
			this.linkedDivisions.EnabledInReadOnlyState = false;
			this.linkedDivisions.Filter = dtoModel => dtoModel.LinkStatus != LinkStatus.NotSet;
			this.linkedDivisions.CanDelete = dto =>
				{
					UserDivisionLinkDto dtoModel = dto;
					return !IsUserRegisteredInDivision(dtoModel.DivisionId);
				};
			this.linkedDivisions.ItemViewModelPostInitializer = (viewModel, dto) =>
				{
					var dvm = (UserDivisionLinkViewModel)viewModel;
					dvm.HasTechnicalReason = IsUserRegisteredInDivision(dto.DivisionId);
				};

			// The Name set here is overwritten further down.
			CreateLinkCommand<UserDto, DivisionDto> createLinkCommand = new CreateLinkCommand<UserDto, DivisionDto>
				{
					Name = Resources.add4,
					DialogTitle = string.Format(Resources.DivisionsWhichIsNotLinkedWithUser, DtoProxy.Name),
					EnabledInReadOnlyState = true
				};

			// Used here with the All template type; InitLinkedUsers makes a separate instance with
			// the User type.
			var createLinkWithUserCommand = InitializeUsersLinkCommandByTemplate();
			createLinkWithUserCommand.DefaultTemplateType = LinkTemplateType.All;

			createLinkCommand.Name = Resources.DivisionLinks2;
			createLinkWithUserCommand.Name = Resources.CommunicationModel2;

			var commands = new List<ICommandBase> { createLinkCommand, createLinkWithUserCommand };
			// Groups the two create commands under a single add command.
			var createLinksCommand = new ProxyCommand(commands) { Name = Resources.add4 };

			this.linkedDivisions.OverlayText = Resources.ThisSectionIsEmpty;
			this.linkedDivisions.Commands = new List<ICommand>
				{
					createLinksCommand,
					new DeleteLinkableNetworkObjectLinkCommand
						{
							Name = Resources.Remove,
							EnabledInReadOnlyState = true,
							WarningDescription = Resources.LinksWithSelectedUserGroupsWillBeDeleted
						},
					new ForeignLinkProxyCommand { Name = Resources.Links2, DomainContext = DomainModel.UserDivisionLink }
				};

			// Shows division name, network name, link status and update time, with display indexes
			// 1, 3, 4 and 5. Only update time can be hidden by the user. The network number column
			// starts hidden at index 6 but can be shown. Any other column is hidden and cannot be
			// shown.
			this.linkedDivisions.SetColumnsDelegate = columns =>
				{
					foreach (GridColumnModel colmodel in columns)
					{
						if (colmodel.Name.Equals("DivisionName"))
						{
							colmodel.IsVisible = true;
							colmodel.CanChangeVisibility = false;
							colmodel.ShowInContextMenu = true;
							colmodel.DisplayIndex = 1;
						}
						else if (colmodel.Name.Equals("DivisionNetworkName"))
						{
							colmodel.IsVisible = true;
							colmodel.CanChangeVisibility = false;
							colmodel.ShowInContextMenu = true;
							colmodel.CanFilter = true;
							// Filtering on this column is mapped to the "DivisionName" column.
							colmodel.MappedColumnName = "DivisionName";
							colmodel.DisplayIndex = 3;
						}
						else if (colmodel.Name.Equals("LinkStatus"))
						{
							colmodel.IsVisible = true;
							colmodel.CanChangeVisibility = false;
							colmodel.ShowInContextMenu = true;
							colmodel.DisplayIndex = 4;
						}
						else if (colmodel.Name.Equals("UpdateDateTime"))
						{
							colmodel.IsVisible = true;
							colmodel.CanChangeVisibility = true;
							colmodel.ShowInContextMenu = true;
							colmodel.DisplayIndex = 5;
						}
						else if (colmodel.Name.Equals("DivisionNetworkNumber"))
						{
							colmodel.IsVisible = false;
							colmodel.CanChangeVisibility = true;
							colmodel.ShowInContextMenu = true;
							colmodel.DisplayIndex = 6;
						}
						else
						{
							colmodel.IsVisible = false;
							colmodel.CanChangeVisibility = false;
							colmodel.ShowInContextMenu = false;
						}
					}
				};

			this.linkedDivisions.HelpTopicIdentifier = this.isOwnUser ? "Properties_Client_Links_with_User_Groups.htm" : null;
			AddChildView(this.linkedDivisions);
		}

		/// <summary>
		/// Sets up the tab for links between this user and other users, hiding links whose status
		/// is NotSet.
		/// </summary>
		private void InitLinkedUsers()
		{
			this.linkedUsers.Name = Resources.linksWithUsers;
			this.linkedUsers.GroupName = Resources.Properties;
			this.linkedUsers.Description = Resources.UsersWithCreatedLinks;
			this.linkedUsers.CheckIsDirty = null;
			this.linkedUsers.Filter =
				dtoModel =>
					{
						if (dtoModel.LinkStatus == LinkStatus.NotSet)
						{
							return false;
						}
						return true;
					};

			// Created here because OnReadOnlyChanged later clears the column handlers of these
			// instances.
			this.createUsersLinkCommand = InitializeUsersLinkCommand();
			this.createUsersLinkByTemplateUser = InitializeUsersLinkCommandByTemplate();
			this.createUsersLinkByTemplateUser.DefaultTemplateType = LinkTemplateType.User;
			this.createUsersLinkByTemplateUser.AutomationId = "CreateUsersLinkByTemplateUser";

			this.createUsersLinkCommand.Name = Resources.linksWithUsers2;
			this.createUsersLinkCommand.AutomationId = "CreateUserLink";
			this.createUsersLinkByTemplateUser.Name = Resources.CommunicationModel2;


			var commands = new List<ICommandBase> { this.createUsersLinkCommand, this.createUsersLinkByTemplateUser };
			var createLinksCommand = new ProxyCommand(commands)
										 {
											 Name = Resources.add4,
											 EnabledInReadOnlyState = true,
											 AutomationId = "CreateLinks"
										 };

			this.linkedUsers.OverlayText = Resources.ThisSectionIsEmpty;
			this.linkedUsers.Commands = new List<ICommand>
				{
					createLinksCommand,
					new DeleteLinkableNetworkObjectLinkCommand
						{
							Name = Resources.Remove,
							EnabledInReadOnlyState = true,
							WarningDescription = Resources.LinkesWithSelectedUsersWillBeDeleted
						},
					new ForeignLinkProxyCommand { Name = Resources.Links2, DomainContext = DomainModel.UsersLink }
				};

			// Display indexes run 1 to 7. Object name, network name and link status always stay
			// visible. Inner network id, network number and description start hidden but can be
			// shown, and any other column is hidden and cannot be shown.
			this.linkedUsers.SetColumnsDelegate = columns =>
				{
					foreach (GridColumnModel colmodel in columns)
					{
						if (colmodel.Name.Equals("ObjectName"))
						{
							colmodel.IsVisible = true;
							colmodel.CanFilter = true;
							// Filtering on this column is mapped to the "Name" column.
							colmodel.MappedColumnName = "Name";
							colmodel.CanChangeVisibility = false;
							colmodel.ShowInContextMenu = true;
							colmodel.DisplayIndex = 1;
						}
						else if (colmodel.Name.Equals("InnerNetworkId"))
						{
							colmodel.IsVisible = false;
							colmodel.CanChangeVisibility = true;
							colmodel.ShowInContextMenu = true;
							colmodel.DisplayIndex = 2;
						}
						else if (colmodel.Name.Equals("NetworkName"))
						{
							colmodel.IsVisible = true;
							colmodel.CanChangeVisibility = false;
							colmodel.ShowInContextMenu = true;
							colmodel.DisplayIndex = 3;
						}
						else if (colmodel.Name.Equals("LinkStatus"))
						{
							colmodel.IsVisible = true;
							colmodel.CanChangeVisibility = false;
							colmodel.ShowInContextMenu = true;
							colmodel.DisplayIndex = 4;
						}
						else if (colmodel.Name.Equals("UpdateDateTime"))
						{
							colmodel.IsVisible = true;
							colmodel.CanChangeVisibility = true;
							colmodel.ShowInContextMenu = true;
							colmodel.DisplayIndex = 5;
						}
						else if (colmodel.Name.Equals("NetworkNumber"))
						{
							colmodel.IsVisible = false;
							colmodel.CanChangeVisibility = true;
							colmodel.ShowInContextMenu = true;
							colmodel.DisplayIndex = 6;
						}
						else if (colmodel.Name.Equals("Description"))
						{
							colmodel.IsVisible = false;
							colmodel.CanChangeVisibility = true;
							colmodel.ShowInContextMenu = true;
							colmodel.DisplayIndex = 7;
						}
						else
						{
							colmodel.IsVisible = false;
							colmodel.CanChangeVisibility = false;
							colmodel.ShowInContextMenu = false;
						}
					}
				};

			this.linkedUsers.HelpTopicIdentifier = this.isOwnUser ? "Properties_Client_Links_with_Users.htm" : null;
			AddChildView(this.linkedUsers);
		}

		/// <summary>
		/// Sets up the tab for the divisions the user is registered in, with add and remove
		/// commands.
		/// </summary>
		private void InitRegisteredInDivisions()
		{
			this.registeredInDivisions.Name = Resources.Divisions2;
			this.registeredInDivisions.Description = Resources.DivisionsWithUser;
			this.registeredInDivisions.GroupName = Resources.Properties;
			this.registeredInDivisions.CheckIsDirty = null;
			this.registeredInDivisions.Commands = new List<ICommand>
				{
					new RegisterUserInDivisionsCommand { Name = Resources.add5 },
					new DeleteUserRegistrationCommand { Name = Resources.Remove }
				};
			this.registeredInDivisions.HelpTopicIdentifier = this.isOwnUser ? "Properties_User_List_Groups.htm" : null;
			AddChildView(this.registeredInDivisions);
		}

		/// <summary>
		/// Sets up the network-nodes tab, using the shared column setup for choosing network nodes.
		/// </summary>
		private void InitRegisteredOnNodes()
		{
			this.registeredOnNodes.Name = Resources.NetworkNodes2;
			this.registeredOnNodes.Description = Resources.UsersNetworkNodes;
			this.registeredOnNodes.GroupName = Resources.Properties;
			this.registeredOnNodes.CheckIsDirty = null;
			this.registeredOnNodes.Commands = new List<ICommand>
				{
					new RegisterUserOnNodesCommand { Name = Resources.add5 },
					new DeleteUserNodesRegistrationCommand { Name = Resources.Remove }
				};
			this.registeredOnNodes.SetColumnsDelegate = CollectionViewModelColumnExtensions.SetChooseNetworkNodesColumnsDelegate;
			this.registeredOnNodes.HelpTopicIdentifier = this.isOwnUser ? "Properties_User_List_Hosts.htm" : null;
			AddChildView(this.registeredOnNodes);
		}

		/// <summary>
		/// Names the aliases tab created in the constructor and adds it as a child view.
		/// </summary>
		private void InitUserAliases()
		{
			this.userAliases.Name = Resources.Aliases;
			this.userAliases.Description = Resources.UserAliases;
			this.userAliases.GroupName = Resources.Properties;
			AddChildView(this.userAliases);
		}

		/// <summary>
		/// Scans the loaded division registrations for the given division id. Both CanDelete and
		/// the item post-initializer of the linked-divisions list rely on it.
		/// </summary>
		private bool IsUserRegisteredInDivision(int divisionId)
		{
			return
				this.registeredInDivisions.FilteredObjects.Select(v => v.Context.Value)
					.OfType<UserDivisionRegistrationDto>()
					.Any(r => r.DivisionId == divisionId);
		}
	}
}
