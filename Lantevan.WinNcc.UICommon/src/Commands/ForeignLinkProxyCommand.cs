/*
 * Groups the approve, disable and offer link commands under one proxy that takes a collection
 * parameter and stays enabled in read-only state. When the domain context changes, it relabels the
 * three child commands for the kind of link shown: users, user divisions or network nodes.
 * IsForOwnNetwork chooses between texts about several trusted networks and texts about one trusted
 * network. It is read only at that moment, so it must be set before the domain context arrives.
 * Each child gets a name and a confirmation message, and for user and division links also a dialog
 * title.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class ForeignLinkProxyCommand : ProxyCommand
    {
        #region Constructors (1)

        /// <summary>
        /// There is one instance of each child type. SetCommandNameAndConfirmMessage finds children
        /// by type, so a second instance of the same type would never be relabelled.
        /// </summary>
        public ForeignLinkProxyCommand()
            : base(new ObservableCollection<ICommandBase>
                   {
                       new ApproveForeignLinkCommand {EnabledInReadOnlyState = true},
                       new DisableForeignLinkCommand {EnabledInReadOnlyState = true},
                       new OfferForeignLinkCommand {EnabledInReadOnlyState = true}
                   })
        {
            // A collection parameter matches the children, whose CanExecute casts the parameter to
            // ICollectionViewModel.
            ParameterType = CommandParameterType.Collection;
            EnabledInReadOnlyState = true;
        }

        #endregion Constructors 

        #region Properties (1)

        /// <summary>
        /// Read only inside OnDomainContextChanged. Changing it later leaves the current labels in
        /// place until the next domain change.
        /// </summary>
        public bool IsForOwnNetwork { get; set; }

        #endregion Properties 

        #region Methods (2)

        // Protected Methods (1) 

        protected override void OnDomainContextChanged(DomainModel? value)
        {
            // A null domain, or any domain other than the three below, leaves the current names,
            // messages and titles unchanged.
            if (value != null)
            {
                switch (value.Value)
                {
                    // For user links, the own-network case uses the plural trusted-network texts
                    // and the other case the singular ones. The dialog title is the users-links
                    // text in both.
                    case DomainModel.UsersLink:
                    {
                        if (IsForOwnNetwork)
                        {
                            SetCommandNameAndConfirmMessage<ApproveForeignLinkCommand>(
                                Resources.confirmLinkWithUsers,
                                Resources.linksWithSelectedUsersOfTrustedNetworksWillBeConfirmed,
                                Resources.linksWithUsers
                                );
                            SetCommandNameAndConfirmMessage<DisableForeignLinkCommand>(
                                Resources.forbidTrustedNetworksToSetLinksWithUsers,
                                Resources.trustedNetworksWillBeForbiddenToSetLinkWithSelectedUsers,
                                Resources.linksWithUsers
                                );
                            SetCommandNameAndConfirmMessage<OfferForeignLinkCommand>(
                                Resources.offerTrustedNetworksLinksWithUsers,
                                Resources.trustedNetworksWillBeOfferedLinkWithSelectedUsers,
                                Resources.linksWithUsers
                                );
                        }
                        else
                        {
                            SetCommandNameAndConfirmMessage<ApproveForeignLinkCommand>(
                                Resources.confirmLinkWithUsers,
                                Resources.linksWtihSelectedUsersOfTrustedNetworkWillBeConfirmed,
                                Resources.linksWithUsers
                                );
                            SetCommandNameAndConfirmMessage<DisableForeignLinkCommand>(
                                Resources.forbidTrustedNetworkToSetLinkWithUsers,
                                Resources.trustedNetworkWillBeForbiddenToSetLinkWithSelectedUsers,
                                Resources.linksWithUsers
                                );
                            SetCommandNameAndConfirmMessage<OfferForeignLinkCommand>(
                                Resources.offerTrustedNetworkLinkWithUsers,
                                Resources.trustedNetworkWillBeOfferedLinkWithSelectedUsers,
                                Resources.linksWithUsers
                                );
                        }
                    }
                        break;
                    // Division links reuse the users-links dialog title, and for the offer command
                    // they reuse the user offer messages.
                    case DomainModel.UserDivisionLink:
                    {
                        if (IsForOwnNetwork)
                        {
                            SetCommandNameAndConfirmMessage<ApproveForeignLinkCommand>(
                                Resources.confirmLinksWithDivisions,
                                Resources.linksWtihSelectedUsersAndDivisionsWillBeConfirmed,
                                Resources.linksWithUsers
                                );
                            SetCommandNameAndConfirmMessage<DisableForeignLinkCommand>(
                                Resources.forbidTrustedNetworksToSetLinksWithDivisions,
                                Resources.trustedNetworksWillBeForbiddenToSetLinkWithSelectedUsersAndDivision,
                                Resources.linksWithUsers
                                );
                            SetCommandNameAndConfirmMessage<OfferForeignLinkCommand>(
                                Resources.offerTrustedNetworksLinksWithDivisions,
                                Resources.trustedNetworksWillBeOfferedLinkWithSelectedUsers,
                                Resources.linksWithUsers
                                );
                        }
                        else
                        {
                            // The approve name and message match the own-network branch. Only the
                            // disable and offer texts differ between the two branches.
                            SetCommandNameAndConfirmMessage<ApproveForeignLinkCommand>(
                                Resources.confirmLinksWithDivisions,
                                Resources.linksWtihSelectedUsersAndDivisionsWillBeConfirmed,
                                Resources.linksWithUsers
                                );
                            SetCommandNameAndConfirmMessage<DisableForeignLinkCommand>(
                                Resources.forbidTrustedNetworkToSetLinksWithDivisions,
                                Resources.trustedNetworkWillBeForbiddenToSetLinkWithSelectedUsersAndDivisions,
                                Resources.linksWithUsers
                                );
                            SetCommandNameAndConfirmMessage<OfferForeignLinkCommand>(
                                Resources.offerTrustedNetworkLinksWithDivisions,
                                Resources.trustedNetworkWillBeOfferedLinkWithSelectedUsers,
                                Resources.linksWithUsers
                                );
                        }
                    }
                        break;
                    // No dialog title is passed here, so each child keeps its previous title. That
                    // is the network-nodes default set in the base constructor, or the users-links
                    // title if a user or division domain was applied earlier.
                    case DomainModel.NetworkNodesLink:
                    {
                        if (IsForOwnNetwork)
                        {
                            SetCommandNameAndConfirmMessage<ApproveForeignLinkCommand>(
                                Resources.offerLinksWithNetworkNodes,
                                Resources.linksWithSelectedNetworkNodesWillBeConfirmed
                                );
                            // The disable and offer texts refer to network nodes, with plural and
                            // singular variants as in the user branches.
                            SetCommandNameAndConfirmMessage<DisableForeignLinkCommand>(
                                Resources.forbidTrustedNetworksToSetLinksWithNodes,
                                Resources.trustedNetworksWillBeForbiddenToSetLinkWithSelectedNetworkNodes
                                );
                            SetCommandNameAndConfirmMessage<OfferForeignLinkCommand>(
                                Resources.offerTrustedNetworksLinksWithNodes,
                                Resources.trustedNetworksWillBeOfferedLinkWithSelectedNetworksNodes
                                );
                        }
                        else
                        {
                            SetCommandNameAndConfirmMessage<ApproveForeignLinkCommand>(
                                Resources.offerLinksWithNetworkNodes,
                                Resources.linksWithSelectedNetworkNodesWillBeConfirmed
                                );
                            SetCommandNameAndConfirmMessage<DisableForeignLinkCommand>(
                                Resources.forbidTrustedNetworkToSetLinksWithNodes,
                                Resources.trustedNetworkWillBeForbiddenToSetLinkWithSelectedNetworkNodes
                                );
                            SetCommandNameAndConfirmMessage<OfferForeignLinkCommand>(
                                Resources.offerTrustedNetworkLinksWithNodes,
                                Resources.trustedNetworkWillBeOfferedLinkWithSelectedNetworkNodes
                                );
                        }
                    }
                        break;
                }
            }
        }

        #endregion Methods 

        #region Methods

        /// <summary>
        /// Takes the first child of type T and does nothing if there is none. A null dialogTitle
        /// leaves DialogTitle as it was, which is how the network-node case keeps its earlier
        /// title.
        /// </summary>
        private void SetCommandNameAndConfirmMessage<T>(string name, string confirmMessage, string dialogTitle = null)
            where T : ForeignLinkCommandBase
        {
            T temp = Commands.OfType<T>().FirstOrDefault();
            if (temp != null)
            {
                temp.Name = name;
                // The base ExecuteCommand starts the confirmation box from ConfirmMessage, so this
                // text becomes that child's main message.
                temp.ConfirmMessage = confirmMessage;
                if (dialogTitle != null)
                {
                    temp.DialogTitle = dialogTitle;
                }
            }
        }

        #endregion
    }
}
