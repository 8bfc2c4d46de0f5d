/*
 * Builds the tabbed edit view of a user group (DivisionDto) with three tabs: main properties,
 * users registered in the group, and user-to-group links. The constructor first works out whether
 * the group belongs to the own network, then creates and loads both child collections before
 * configuring them. The links collection's delete rule and row initializer both call
 * IsUserRegisteredInDivision, which scans the registered-users collection, so that collection must
 * exist before those delegates run. RefreshChildQueries rebuilds both queries filtered by the
 * group's Id and reloads them. OnReadOnlyChanged switches checking and selection on both lists
 * together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// ViewModel of user group. Includes collecion with user links, registered in user group.
    /// </summary>
    [ObjectOperationModel(
        "DivisionProperties2",
        ObjectType = typeof(DivisionDto),
        OperationType = OperationType.Edit, 
        ImageName = "imgNetworkUsersGroup")]
    public class DivisionDetailsViewModel: TabbedViewModel
    {
        #region Readonly fields
        /// <summary>
        /// True only when the edited group's NetworkId equals the own network's Id, and it decides
        /// whether each tab gets a help topic.
        /// </summary>
        private readonly bool isOwnDivision;
        #endregion

        #region Fields
        /// <summary>
        /// Collection of links between user and division
        /// </summary>
        private CollectionViewModelDivisionUserLink<UserDivisionLinkDto, QueryObject> linkedUsers;

        /// <summary>
        /// Collection of users registered in user group creatable
        /// </summary>
        private UsersRegisteredInDivisionViewModel registeredUsers;
        #endregion

        #region .ctors
        /// <summary>
        /// ViewModel constructor
        /// </summary>
        /// <param name="context"></param>
        public DivisionDetailsViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            // With no context, or with a value that is not a DivisionDto, isOwnDivision stays
            // false and no tab gets a help topic.
            if (context != null)
            {
                var divisionDto = context.Value as DivisionDto;
                if (divisionDto != null)
                {
                    var ownNetwork = ViewModel.service.GetOwnNetwork();
                    isOwnDivision = ownNetwork.Id == divisionDto.NetworkId;
                }
            }

            // The collections must exist, with their first queries loaded, before the tabs and
            // delegates below use them.
            InitCollections();
            // The main properties tab opens selected and in edit mode.
            AddChildView(new DivisionViewModel(Context)
            {
                HelpTopicIdentifier = isOwnDivision? "Working_with_User_Groups.htm" : null,
                Name = Resources.MainProperties,
                Description = Resources.UserGroupMainProperties,
                GroupName = Resources.Properties,
                IsInEditMode = true,
                IsSelected = true,
            });

            // Registered users are set up before links, so the tabs run properties, users, links.
            InitRegisteredUsers();
            InitLinkedUsers();

            // A link can be deleted unless its user is also registered in this group, and with no
            // registered users the scan is skipped. Example: with registered users 3 and 7, the
            // link for user 7 is blocked and the link for user 5 is deletable.
            linkedUsers.CanDelete =
                dtoModel => registeredUsers.Count != 0 ? !IsUserRegisteredInDivision(dtoModel.UserId) : true;
            // Each link row is flagged HasTechnicalReason when its user is registered in the
            // group. The cast requires the row view models to be UserDivisionLinkViewModel.
            linkedUsers.ItemViewModelPostInitializer =
                (IItemInListViewModel viewModel, UserDivisionLinkDto dto) =>
                {
                    var divisionViewModel = (UserDivisionLinkViewModel)viewModel;
                    divisionViewModel.HasTechnicalReason = IsUserRegisteredInDivision(dto.UserId);
                };
        }

        /// <summary>
        /// In read-only mode both lists drop checkboxes and selection, and the users grid falls
        /// back to single selection. Editable mode restores extended multi-row selection.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            registeredUsers.UseCheckingBehavior = !ReadOnly;
            registeredUsers.SelectionMode = ReadOnly
                ? System.Windows.Controls.DataGridSelectionMode.Single
                : System.Windows.Controls.DataGridSelectionMode.Extended;
            registeredUsers.IsSelectionEnabled = !ReadOnly;
            linkedUsers.IsSelectionEnabled = !ReadOnly;
            linkedUsers.UseCheckingBehavior = !ReadOnly;
        }

        /// <summary>
        /// Both queries use the filter key "Division" with the group's Id, so each list holds only
        /// this group's data. Each Refresh reloads its list with the new query right away.
        /// </summary>
        protected override void RefreshChildQueries()
        {
            // for users query
            registeredUsers.QueryOfDefaultDataLoader = new QueryObject
            {
                TargetType = DomainModel.User,
            };
            registeredUsers.QueryOfDefaultDataLoader.Filters["Division"] = DtoProxy.Id;
            registeredUsers.Refresh();

            // for linked users query
            linkedUsers.QueryOfDefaultDataLoader = new QueryObject(DomainModel.UserDivisionLink, false, false);
            linkedUsers.QueryOfDefaultDataLoader.Filters["Division"] = DtoProxy.Id;
            linkedUsers.Refresh();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Initialize collections
        /// </summary>
        private void InitCollections()
        {
            // Both collections are built on this view model's Context.
            registeredUsers = new UsersRegisteredInDivisionViewModel(Context);
            linkedUsers = new CollectionViewModelDivisionUserLink<UserDivisionLinkDto, QueryObject>(Context);
            // The queries are assigned and loaded here, before names, commands and columns are
            // configured.
            RefreshChildQueries();
        }

        /// <summary>
        /// Initialize linkedUsers child collection
        /// </summary>
        private void InitLinkedUsers()
        {
            linkedUsers.Description = Resources.UsersWithCreatedLinks;
            linkedUsers.Name = Resources.linksWithUsers;
            linkedUsers.GroupName = Resources.Properties;
            linkedUsers.CheckIsDirty = null;
            linkedUsers.IsNetworkSelectionEnabled = false;            

            // Links whose status is UserIsRegistered are hidden, so this tab lists only the links
            // of users the users tab does not already cover.
            linkedUsers.Filter = dtoModel => dtoModel.LinkStatus != LinkStatus.UserIsRegistered;

            var queryNetworkCurrent = new QueryObject
            {
                TargetType = DomainModel.Network
            };
            queryNetworkCurrent.Filters["Id"] = this.DtoProxy.NetworkId;

            // Looks up the group's network by Id. Single throws unless exactly one NetworkDto is
            // returned.
            ViewModel.service.GetEntityObjectsByQuery(queryNetworkCurrent).OfType<NetworkDto>().Single();

            // Add opens a picker of own-network users not yet linked to this group, with the
            // network selector disabled, and Remove deletes the selected links. Neither is
            // available in the read-only state.
            linkedUsers.Commands = new List<System.Windows.Input.ICommand>
                                   {
                                       new CreateLinkCommandWithDisableNetworkSelector<DivisionDto, UserDto>
                                       {
                                           Name = Resources.add,
                                           DialogTitle = string.Format(Resources.OwnNetworkUsersWhichAreNotLinkedToUserGroup, DtoProxy.Name),
                                           WarningDescription = Resources.AllUsersLinksAreAlreadySet,
                                           EnabledInReadOnlyState = false,
                                       },

                                       new DeleteDivisionUsersLinksCommand()
                                       {
                                           Name = Resources.Remove,
                                           WarningDescription = Resources.LinkesWithSelectedUsersWillBeDeleted,
                                           EnabledInReadOnlyState = false,
                                       }
                                   };
            // Shapes the links grid. UserName, UserInnerNetworkId, UpdateDateTime and LinkStatus
            // show by default, and UserNetworkName and UserDescription start hidden but can be
            // shown. UserName sorts ascending, and it and UserInnerNetworkId cannot be hidden.
            linkedUsers.SetColumnsDelegate = columns =>
                {
                    foreach (GridColumnModel columnModel in columns)
                    {
                        // Column names must match exactly, since string.Equals compares ordinally
                        // and case-sensitively.
                        if (columnModel.Name.Equals("UserName"))
                        {
                            columnModel.IsVisible = true;
                            columnModel.CanChangeVisibility = false;
                            columnModel.ShowInContextMenu = true;
                            columnModel.DisplayIndex = 1;
                            columnModel.SortDirection = ListSortDirection.Ascending;
                        }
                        else if (columnModel.Name.Equals("UserInnerNetworkId"))
                        {
                            columnModel.IsVisible = true;
                            columnModel.CanChangeVisibility = false;
                            columnModel.ShowInContextMenu = true;
                            columnModel.DisplayIndex = 2;
                        }
                        else if (columnModel.Name.Equals("UpdateDateTime"))
                        {
                            columnModel.IsVisible = true;
                            columnModel.CanChangeVisibility = true;
                            columnModel.ShowInContextMenu = true;
                            columnModel.DisplayIndex = 5;
                        }
                        else if (columnModel.Name.Equals("UserNetworkName"))
                        {
                            columnModel.IsVisible = false;
                            columnModel.CanChangeVisibility = true;
                            columnModel.ShowInContextMenu = true;
                            columnModel.DisplayIndex = 6;
                        }
                        else if (columnModel.Name.Equals("UserDescription"))
                        {
                            columnModel.IsVisible = false;
                            columnModel.CanChangeVisibility = true;
                            columnModel.ShowInContextMenu = true;
                            columnModel.DisplayIndex = 7;
                        }
                        else if (columnModel.Name.Equals("LinkStatus"))
                        {
                            columnModel.IsVisible = true;
                            columnModel.CanChangeVisibility = true;
                            columnModel.ShowInContextMenu = true;
                            columnModel.DisplayIndex = 8;
                        }
                        else
                        {
                            // Any other column is hidden, cannot be shown, and keeps its
                            // DisplayIndex.
                            columnModel.IsVisible = false;
                            columnModel.CanChangeVisibility = false;
                            columnModel.ShowInContextMenu = false;
                        }
                    }
                };

            // Help
            linkedUsers.HelpTopicIdentifier = isOwnDivision ? "Properties_Group_Links_with_Users.htm": null;
            // Added after the registered-users tab, so links are the last tab.
            AddChildView(linkedUsers);
        }

        /// <summary>
        /// Initialize registered users collection
        /// </summary>
        private void InitRegisteredUsers()
        {
            registeredUsers.Description = Resources.UsersIncludedInUserGroup;
            registeredUsers.Name = Resources.Users2;
            registeredUsers.GroupName = Resources.Properties;
            // Add registers further users in the group, and Remove deletes the selected
            // registrations.
            registeredUsers.Commands = new List<System.Windows.Input.ICommand>
                                       {
                                           new RegisterUsersInDivisionCommand { Name = Resources.add },
                                           new DeleteUserRegistrationCommand { Name = Resources.Remove }
                                       };
            AddChildView(registeredUsers);
            // The help topic is set after the tab is added, and stays null for groups from other
            // networks.
            registeredUsers.HelpTopicIdentifier = isOwnDivision? "Properties_Group_Users.htm" : null;
            registeredUsers.ForceUpdate();
        }


        /// <summary>
        /// Is user already registered in current user group
        /// </summary>
        /// <param name="userId">User id to compare</param>
        /// <returns>Whether user with specified id is registered in current user group</returns>
        private bool IsUserRegisteredInDivision(int userId)
        {
            // Evaluated fresh on every call over the list's FilteredObjects, keeping only User
            // entries. The answer therefore follows whatever the registered-users list currently
            // holds after loading and filtering.
            return registeredUsers
                    .FilteredObjects
                    .Where(
                        obj => obj.DtoProxy.DomainType == DomainModel.User)
                    .Select(registration => (int)registration.DtoProxy.UserId)
                    .Contains(userId);
        }
        #endregion
    }

}
