/*
 * Opens a read-only dialog that lists the links between a selected user and users in other
 * networks, measured against the network given to the constructor. ExecuteCommand casts the
 * selected item to UserDto and passes it to InitLinkedUsers. InitLinkedUsers builds a collection
 * view model fed by a loader keyed on the user id and network id, and hides rows whose status is
 * EnabledInOwnNetwork. It then attaches add, delete and foreign-link commands, fixes the column
 * layout and shows the collection in a modal dialog. The three fields are rebuilt on every
 * execution, so they always hold the objects of the latest dialog.
 */
namespace Lantevan.WinNcc.UICommon.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.UICommon.Collections;
    using Lantevan.WinNcc.UICommon.Helpers;
    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.ViewModels;
    using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

    public class ShowAvailableUsersForExportCommand : CommandWithBusyIndication
    {
        /// <summary>
        /// Network whose id keys the data loader and which is handed to every
        /// CreateUsersLinkCommand this command builds.
        /// </summary>
        private readonly NetworkDto network;

        private CreateUserLinksByTemplateCommand createUsersLinkByTemplateUser;
        private CreateUsersLinkCommand createUsersLinkCommand;
        /// <summary>
        /// Collection shown in the dialog; it must be assigned before InitializeUsersLinkCommand
        /// runs, because that method copies it into CommandContext.
        /// </summary>
        private CollectionViewModelWithNetworkSelection<UserUserLinkDto, QueryObject> linkedUsers;

        public ShowAvailableUsersForExportCommand(NetworkDto network)
        {
            this.network = network;
            // The command receives the collection's selected item as its parameter, and it stays
            // enabled when the surrounding view is read-only.
            ParameterType = CommandParameterType.CollectionSelectedItem;
            Name = Resources.Links; 
            EnabledInReadOnlyState = true;
        }

        protected override void ExecuteCommand(object parameter)
        {
            // Expects a UserDto; a parameter of any other type throws InvalidCastException here.
            var user = (UserDto)parameter;
            InitLinkedUsers(user);
        }

        private void InitLinkedUsers(UserDto user)
        {
            // Built over a copy context of the user, with no query object and with dirty checking
            // switched off through a null CheckIsDirty.
            linkedUsers = new CollectionViewModelWithNetworkSelection<UserUserLinkDto, QueryObject>(
                ContextFactory.GetCopyContext(user),
                null) 
               {
                    DomainModelToSelectViewModel = DomainModel.User,
                    Name = Resources.linksWithUsers,
                    GroupName = Resources.Properties,
                    Description = Resources.UsersWithCreatedLinks,
                    CheckIsDirty = null
                };
            linkedUsers.AddDataLoader(new GetUsersLinkedWithUsersInOtherNetworkLoader(user.Id, network.Id));
            // The hash delegate returns one fixed string, so every user's dialog reports the same
            // value.
            linkedUsers.GetHashStringDelegate = () => "1A26EA91-2BF0-43CA-B387-0349FA492C5E"; 

            // Keeps every row except those with status EnabledInOwnNetwork; for example, a row
            // with any other LinkStatus stays visible.
            linkedUsers.Filter = dtoModel =>
                {
                    if (dtoModel.LinkStatus == LinkStatus.EnabledInOwnNetwork)
                    {
                        return false;
                    }

                    return true;
                };

            // Must come after linkedUsers is assigned above; otherwise the create command's
            // CommandContext would be null or the previous dialog's collection.
            createUsersLinkCommand = InitializeUsersLinkCommand(user.Name);
            createUsersLinkByTemplateUser = InitializeUsersLinkCommandByTemplate();
            createUsersLinkByTemplateUser.DefaultTemplateType = LinkTemplateType.User;

            // These names replace the Resources.add4 name set inside both initializer methods.
            createUsersLinkCommand.Name = Resources.linksWithUsers2;
            createUsersLinkByTemplateUser.Name = Resources.CommunicationModel2;

            var linksCreateCommands = new List<ICommandBase>
                                          {
                                              createUsersLinkCommand, 
                                              createUsersLinkByTemplateUser
                                          };

            // Groups the two create commands under a single add entry that stays available in
            // read-only state.
            var proxyCommand = new ProxyCommand(linksCreateCommands){Name = Resources.add4, EnabledInReadOnlyState = true};
            var foreignLinkProxyCommand = new ForeignLinkProxyCommand
                                              {
                                                  Name = Resources.Links2,
                                                  DomainContext = DomainModel.User
                                              };
            var deleteLinkCommand = new DeleteLinkCommand(){Name = Resources.delete2, EnabledInReadOnlyState = true};
            // Toolbar order is add, delete, then foreign links.
            linkedUsers.Commands = new List<ICommand>
                                       {
                                           proxyCommand,
                                           deleteLinkCommand,
                                           foreignLinkProxyCommand
                                       }; 

            linkedUsers.ReadOnly = true;
            // Seven named columns get display indexes 1 to 7. ObjectName, NetworkName and
            // LinkStatus are always shown, and the user cannot hide them. UpdateDateTime is shown
            // but can be hidden. InnerNetworkId, NetworkNumber and Description start hidden but
            // can be shown. Any other column is hidden, locked and left out of the context menu,
            // and it keeps its own DisplayIndex. Names are compared with case-sensitive Equals, so
            // "linkstatus" would fall through to the hidden branch.
            linkedUsers.SetColumnsDelegate = (columns) =>
                {
                    foreach (var column in columns)
                    {
                        if (column.Name.Equals("ObjectName"))
                        {
                            column.IsVisible = true;
                            column.CanChangeVisibility = false;
                            column.ShowInContextMenu = true;
                            column.DisplayIndex = 1;
                            continue;
                        }

                        if (column.Name.Equals("InnerNetworkId"))
                        {
                            column.IsVisible = false;
                            column.CanChangeVisibility = true;
                            column.ShowInContextMenu = true;
                            column.DisplayIndex = 2;
                            continue;
                        }

                        if (column.Name.Equals("NetworkName"))
                        {
                            column.IsVisible = true;
                            column.CanChangeVisibility = false;
                            column.ShowInContextMenu = true;
                            column.DisplayIndex = 3;
                            continue;
                        }

                        if (column.Name.Equals("LinkStatus"))
                        {
                            column.IsVisible = true;
                            column.CanChangeVisibility = false;
                            column.ShowInContextMenu = true;
                            column.DisplayIndex = 4;
                            continue;
                        }

                        if (column.Name.Equals("UpdateDateTime"))
                        {
                            column.IsVisible = true;
                            column.CanChangeVisibility = true;
                            column.ShowInContextMenu = true;
                            column.DisplayIndex = 5;
                            continue;
                        }

                        if (column.Name.Equals("NetworkNumber"))
                        {
                            column.IsVisible = false;
                            column.CanChangeVisibility = true;
                            column.ShowInContextMenu = true;
                            column.DisplayIndex = 6;
                            continue;
                        }

                        if (column.Name.Equals("Description"))
                        {
                            column.IsVisible = false;
                            column.CanChangeVisibility = true;
                            column.ShowInContextMenu = true;
                            column.DisplayIndex = 7;
                            continue;
                        }

                        column.IsVisible = false;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = false;
                    }
                };

            // The title is formatted with the user's name, and the collection becomes the dialog
            // content.
            var dialog = new DialogPageViewModel
                             {
                                 DialogTitle = string.Format(Resources.UserLinks, user.Name),
                                 ContextView = linkedUsers
                             };

            DialogService.ShowDialog(dialog);
        }

        /// <summary>
        /// Creates the direct-link command bound to the current network and collection. Its dialog
        /// title embeds the user name.
        /// </summary>
        private CreateUsersLinkCommand InitializeUsersLinkCommand(string userName)
        {
            var command = new CreateUsersLinkCommand(network)
                              {
                                  Name = Resources.add4,
                                  DialogTitle = string.Format(Resources.UsersWhichIsNotLinkedWithUser, userName),
                                  EnabledInReadOnlyState = true,
                                  CommandContext = linkedUsers
                              };

            // Each listed column gets a template name built from its own name. For example,
            // NetworkName becomes "GrayNetworkNameTemplate"; columns not in the list keep their
            // template.
            command.SetColumns += columns =>
                {
                    String[] inactiveColumn = { "UserName", "InnerNetworkId", "NetworkName", "NetworkNumber", "Description" };
                    foreach (var column in columns)
                    {
                        if (inactiveColumn.Contains(column.Name))
                        {
                            column.TemplateName = $"Gray{column.Name}Template";
                        }
                    }
                };
            return command;
        }

        /// <summary>
        /// Template-based variant. Unlike the direct-link command, it gets no network and no
        /// CommandContext, and its graying list starts with Name instead of UserName.
        /// </summary>
        private CreateUserLinksByTemplateCommand InitializeUsersLinkCommandByTemplate()
        {
            var command = new CreateUserLinksByTemplateCommand
            {
                Name = Resources.add4,
                DialogTitle = Resources.Users2,
                EnabledInReadOnlyState = true
            };

            // Same graying rule as the direct-link command. For example, InnerNetworkId becomes
            // "GrayInnerNetworkIdTemplate".
            command.SetColumns += columns =>
            {
                String[] inactiveColumn = { "Name", "InnerNetworkId", "NetworkName", "NetworkNumber", "Description" };
                foreach (var column in columns)
                {
                    if (inactiveColumn.Contains(column.Name))
                    {
                        column.TemplateName = $"Gray{column.Name}Template";
                    }
                }
            };
            return command;
        }
    }
}
