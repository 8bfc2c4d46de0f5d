/*
 * Sets up and refreshes three list tabs of a network group: its member nodes, the nodes linked
 * with it and the groups linked with it. InitCollections builds each query-backed collection for
 * the current group and the own network, and loads it. The Init methods then set captions, column
 * rules, help topics and commands, and add each collection as a child view. OnEventsOccured later
 * refreshes whichever collections the incoming events concern, clearing their checked items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Commands;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <content>
	/// Class methods
	/// </content>
	partial class NetworkGroupDetailsViewModel
	{
		/// <summary>
		/// SetColumnsVisibility keeps the columns listed here out of the column context menu.
		/// </summary>
		private static readonly string[] DisabledColumns = {
			"ReadableSummaryKeyInfoState",
			"ReadableLastStateChange",
			"NetworkName"
		};

		/// <summary>
		/// Only these columns start visible; SetColumnsVisibility hides any column not named here.
		/// </summary>
		private static readonly string[] VisibleColumns = {
			"NodeType",
			"ObjectName",
			"NetworkAddress",
		};

		/// <summary>
		/// Applies both arrays to each column. For example, NodeType becomes visible and listed in
		/// the menu, NetworkName is hidden and left out of the menu, and any other name, such as
		/// ObjectDescription, is hidden but still offered in the menu. It is used directly on the
		/// node lists and passed as SetColumns to the add commands.
		/// </summary>
		private static void SetColumnsVisibility(IEnumerable<GridColumnModel> columns)
		{
			foreach (var column in columns)
			{
				column.IsVisible = VisibleColumns.Contains(column.Name);

				column.ShowInContextMenu = !DisabledColumns.Contains(column.Name);
                // Drops any cell template set on ObjectName.
                if (column.Name == "ObjectName") column.TemplateName = null;
			}
        }

		/// <summary>
		/// Builds the add command for member nodes; string.Format substitutes the group name into
		/// the dialog title, so the resource text serves as a format string here.
		/// </summary>
		private CreateLinkCommand<NetworkGroupDto, NetworkNodeDto> GetCreateLinkCommand()
		{
			var command = new RegisterNodeInNetworkGroupCommand
			{
				Name = Properties.Resources.add2,
				DialogTitle = string.Format(Properties.Resources.NetworkNodesThatAreNotRegisteredInNetworkGroup, DtoProxy.Name),
				WarningDescription = Properties.Resources.AllNetworkNodesAreAlreadyIncludedInThisGroup,
				SetColumns = SetColumnsVisibility
			};

			return command;
		}

		private void InitCollections()
		{
			// Member nodes of this group; no AssociationType is set, unlike the two link queries
			// below.
			networkNodes = new QueryCollectionViewModel<NetworkNodeDto, QueryLinkObject>(Context as DtoContext)
			{
				QueryOfDefaultDataLoader = new QueryLinkObject
				{
					SourceType = DomainModel.NetworkGroup,
					TargetType = DomainModel.NetworkNode,
					IsLinked = true
				}
			};
			// Each query is bound to this group's Id and filtered to the own network's Id, then
			// loaded at once by Refresh, before any Init method configures the collection.
			networkNodes.QueryOfDefaultDataLoader.SourceId = DtoProxy.Id;
			networkNodes.QueryOfDefaultDataLoader.Filters["Network.Id"] =
				ViewModel.service.GetOwnNetwork().Id;
			networkNodes.Refresh();

			// Nodes joined to the group through NetworkGroupNodeLink associations.
			linkedNetworkNodes = new QueryCollectionViewModel<NetworkNodeDto, QueryLinkObject>(Context as DtoContext)
			{
				QueryOfDefaultDataLoader = new QueryLinkObject
				{
					SourceType = DomainModel.NetworkGroup,
					TargetType = DomainModel.NetworkNode,
					IsLinked = true,
					AssociationType = CrossType.NetworkGroupNodeLink
				}
			};
			linkedNetworkNodes.QueryOfDefaultDataLoader.SourceId = DtoProxy.Id;
			linkedNetworkNodes.QueryOfDefaultDataLoader.Filters["Network.Id"] =
				ViewModel.service.GetOwnNetwork().Id;
			linkedNetworkNodes.Refresh();

			// Other groups joined to this one through NetworkGroupsLink associations.
			linkedNetworkGroups = new QueryCollectionViewModel<NetworkGroupDto, QueryLinkObject>(Context as DtoContext)
			{
				QueryOfDefaultDataLoader = new QueryLinkObject
				{
					SourceType = DomainModel.NetworkGroup,
					TargetType = DomainModel.NetworkGroup,
					IsLinked = true,
					AssociationType = CrossType.NetworkGroupsLink
				}
			};
			linkedNetworkGroups.QueryOfDefaultDataLoader.SourceId = DtoProxy.Id;
			linkedNetworkGroups.QueryOfDefaultDataLoader.Filters["Network.Id"] =
				ViewModel.service.GetOwnNetwork().Id;
			linkedNetworkGroups.Refresh();
		}

		private void InitLinkedNetworkGroups()
		{
			linkedNetworkGroups.UseCheckingBehavior = true;
			linkedNetworkGroups.Name = Properties.Resources.LinkedNetworkGroups;
			linkedNetworkGroups.Description = Properties.Resources.GroupsLinkedWithGroup;
			linkedNetworkGroups.GroupName = Properties.Resources.Properties;
			// ObjectName is always shown and cannot be hidden. InnerNetworkId starts hidden and
			// ObjectDescription starts shown, and the user can switch both. Every other column is
			// hidden, fixed and absent from the context menu.
			linkedNetworkGroups.SetColumnsDelegate = columns =>
			{
				foreach (var column in columns)
				{
					if (column.Name.Equals("ObjectName"))
					{
						column.CanChangeVisibility = false;
						column.IsVisible = true;
						column.ShowInContextMenu = true;
					}
					else if (column.Name.Equals("InnerNetworkId"))
					{
						column.CanChangeVisibility = true;
						column.IsVisible = false;
						column.ShowInContextMenu = true;
					}
					else if (column.Name.Equals("ObjectDescription"))
					{
						column.CanChangeVisibility = true;
						column.IsVisible = true;
						column.ShowInContextMenu = true;
					}
					else
					{
						column.CanChangeVisibility = false;
						column.IsVisible = false;
						column.ShowInContextMenu = false;
					}
				}
			};
			linkedNetworkGroups.CheckIsDirty = null;
			// The add and remove commands are attached only when the context holds a value.
			if (Context.Value != null)
			{
				linkedNetworkGroups.Commands = new List<System.Windows.Input.ICommand>
				{
					new LinkNetworkGroupsCommand
					{
						// Here the group name is appended to the title text, not formatted into it
						// as in GetCreateLinkCommand.
						Name = Properties.Resources.add2,
						DialogTitle = Properties.Resources.NetworkGroupsNotLinkedWithTheGroup + DtoProxy.Name,
						WarningDescription = Properties.Resources.AllNetworkGroupsAlreadyHaveLinksWithTheGroup,
						SetColumns = SetColumnsVisibility
					},
					new DeleteNetworkGroupsLinkCommand
					{
						Name = Properties.Resources.Remove,
						WarningDescription = Properties.Resources.LinksWithTheSelectedGroupsWillBeDeleted
					}
				};
			}
			linkedNetworkGroups.HelpTopicIdentifier = "Properties_Group_Links_with_Host_Groups.htm";

			AddChildView(linkedNetworkGroups);
		}

		private void InitLinkedNetworkNodes()
		{
			linkedNetworkNodes.UseCheckingBehavior = true;
			linkedNetworkNodes.Name = Properties.Resources.LinkedNetworkNodes;
			linkedNetworkNodes.Description = Properties.Resources.NetworkNodesLinkedWithGroup;
			linkedNetworkNodes.GroupName = Properties.Resources.Properties;
			linkedNetworkNodes.SetColumnsDelegate = columns =>
			{
				foreach (var column in columns)
				{
				    // Only NodeType gets a template in this delegate; the linked node columns take
				    // their visibility from SetColumnsVisibility below.
				    if (column.Name == "NodeType") column.TemplateName = "NccNodeTypeTemplate";
				}
			};
			// Acts on the columns present now, while the delegate above is stored on the
			// collection for it to call.
			SetColumnsVisibility(linkedNetworkNodes.Columns);
			linkedNetworkNodes.CheckIsDirty = null;
			if (Context.Value != null)
			{
				linkedNetworkNodes.Commands = new List<System.Windows.Input.ICommand>
				{
					new LinkNodeWithNetworkGroupCommand
					{
						Name = Properties.Resources.add2,
						DialogTitle = Properties.Resources.NetworkNodesNotLinkedWithGroup + DtoProxy.Name,
						WarningDescription = Properties.Resources.AllNetworkNodesAlreadyHaveLinkWithGroup,
						SetColumns = SetColumnsVisibility
					},
					new DeleteNetworkGroupNodeLinkCommand
					{
						Name = Properties.Resources.Remove,
						WarningDescription = Properties.Resources.LinksWithSelectedNodesWillBeDeleted
					}
				};
			}
			linkedNetworkNodes.HelpTopicIdentifier = "Properties_Group_Links_with_Hosts.htm";

			AddChildView(linkedNetworkNodes);
		}

		private void InitNetworkNodes()
		{
			networkNodes.UseCheckingBehavior = true;
			networkNodes.Name = Properties.Resources.NetworkNodes2;
			networkNodes.Description = Properties.Resources.NodesIncludedInNetworkGroup;
			networkNodes.GroupName = Properties.Resources.Properties;
			networkNodes.SetColumnsDelegate = columns =>
			{
				foreach (var column in columns)
				{
					// Name loses its template, and NodeType is pinned visible with the node type
					// template, so the user cannot hide it.
					if (column.Name == "Name") column.TemplateName = null;
					else if (column.Name == "NodeType")
					{
						column.CanChangeVisibility = false;
						column.IsVisible = true;
					    column.TemplateName = "NccNodeTypeTemplate";
					}
				}
			};
			SetColumnsVisibility(networkNodes.Columns);
			networkNodes.CheckIsDirty = null;
			// Same rule as the link tabs: commands are set only when the context holds a value.
			if (Context.Value != null)
			{
				networkNodes.Commands = new List<System.Windows.Input.ICommand>
				{
					GetCreateLinkCommand(),
					new DeleteNodesFromGroupCommand()
				};
			}
			networkNodes.HelpTopicIdentifier = "Properties_Group_Hosts.htm";

			AddChildView(networkNodes);
		}

		/// <summary>
		/// Обработка событий
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		protected override void OnEventsOccured(object sender, VipNetEventArgs args)
		{
			// Without a context nothing is refreshed, so the events are ignored.
			if (Context == null)
			{
				return;
			}

			// добавление/удаление сетевых узлов из группы
			if (args.EventsData.OfType<CompositeAssociationEventData>().Any(arg => arg.ObjectIdentifiers.Contains(DtoProxy.Id) && arg.EntityType == DomainModel.NetworkGroup && arg.AssociationType == AssociationType.NetworkNodeWithNetworkGroup))
			{
				// Reached only for association events that name this group's Id. The three checks
				// are independent, so one batch of events can refresh several lists.
				networkNodes.ClearCheckedItemsWithRefresh();
			}

			// добавление/удаление связей с сетевыми узлами
			if (args.EventsData.OfType<CompositeObjectEventData>().Any(arg => arg.EntityType == DomainModel.NetworkGroupNodeLink))
			{
				// Matched by entity type alone, so a change to any group-node link, not only this
				// group's, reloads this list.
				linkedNetworkNodes.ClearCheckedItemsWithRefresh();
			}

			// добавление/удаление связей с сетевыми группами
			if (args.EventsData.OfType<CompositeObjectEventData>().Any(arg => arg.EntityType == DomainModel.NetworkGroupsLink))
			{
				// Likewise, any group-to-group link event reloads the linked groups list.
				linkedNetworkGroups.ClearCheckedItemsWithRefresh();
			}
		}
	}
}
