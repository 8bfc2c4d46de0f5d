using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.Properties
{
	/// <summary>
	/// Represents resources manager for localization.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	public partial class Resources
	{
		/// <summary>
		/// Starts null and is filled on the first read of ResourceManager. After that it always
		/// holds the same instance, because nothing in this class resets it.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceMan;

		/// <summary>
		/// Null means no override. ResourceManager then resolves each lookup against the calling
		/// thread's CurrentUICulture, so two threads with different UI cultures can get different
		/// text for the same key. This one field is shared by every thread.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;

		/// <summary>
		/// The constructor is never called because every member is static, so this suppresses the
		/// analyser warning about uncalled private code. It is internal so that only this assembly
		/// could create an instance.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Resources()
		{
		}

		/// <summary>
		/// Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager
		{
			// Lazy creation on first read. Every string property goes through here, so the manager
			// is built at the first text lookup, not when the type loads.
			get
			{
				// No lock guards this check. Two threads reading at the same moment can each build
				// a manager, and the later assignment wins. Both are built from the same base name
				// and assembly, and the reference assignment is atomic, so a caller never sees a
				// half-built instance.
				if (object.ReferenceEquals(resourceMan, null))
				{
					// The base name must equal the manifest name of the embedded neutral
					// resources, namespace plus file name, or every lookup fails.
					// typeof(Resources).Assembly ties the neutral resources to this assembly.
					// Localised text is then searched in satellite assemblies named by culture,
					// falling back toward the neutral set when a culture lacks a key.
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lantevan.WinNcc.UICommon.Properties.Resources", typeof(Resources).Assembly);
					// The manager is built in a local and only then published. Other threads
					// therefore read either null or a finished instance.
					resourceMan = temp;
				}
				// The same instance is returned on every later call. ResourceManager keeps its own
				// cache of loaded resource sets, so repeated lookups do not reload the resources.
				return resourceMan;
			}
		}

		/// <summary>
		/// Overrides the current thread's CurrentUICulture property for all
		/// resource lookups using this strongly typed resource class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture
		{
			// Null is the normal value and defers to the thread's UI culture.
			get { return resourceCulture; }
			// This applies to all threads and to every property in this class from the next lookup
			// on. Strings already fetched keep their old language. Assigning null brings back the
			// per-thread behaviour. Setting, for example, a German culture when only neutral
			// resources exist gives the neutral text, because ResourceManager falls back along the
			// parent chain.
			set { resourceCulture = value; }
		}

		/// <summary>
		/// Available roles for registration in template.
		/// </summary>
		public static string AbailableRolesForRegistrationInTemplate
		{
			// Each property passes a fixed key literal. Renaming the property does not rename the
			// key, and renaming the key without the matching resource entry makes the lookup find
			// nothing. Lookup is case-sensitive by default, so the key must match the entry name
			// exactly. GetString returns null when the key is absent from the chosen culture and
			// all its fallbacks. It throws MissingManifestResourceException when no resource set
			// can be found at all.
			get { return ResourceManager.GetString("AbailableRolesForRegistrationInTemplate", resourceCulture); }
		}

		/// <summary>
		/// Copyright warning, displayed from about wundow.
		/// </summary>
		public static string aboutCopyrightWarning
		{
			// The summary above each property shows the neutral English text only. The string
			// actually returned follows Culture or the thread UI culture.
			get { return ResourceManager.GetString("aboutCopyrightWarning", resourceCulture); }
		}

		/// <summary>
		/// Accept.
		/// </summary>
		public static string Accept
		{
			get { return ResourceManager.GetString("Accept", resourceCulture); }
		}

		/// <summary>
		/// Accepted.
		/// </summary>
		public static string Accepted
		{
			get { return ResourceManager.GetString("Accepted", resourceCulture); }
		}

		/// <summary>
		/// Accepted state.
		/// </summary>
		public static string AcceptedState
		{
			get { return ResourceManager.GetString("AcceptedState", resourceCulture); }
		}

		/// <summary>
		/// Acception.
		/// </summary>
		public static string acception
		{
			get { return ResourceManager.GetString("acception", resourceCulture); }
		}

		/// <summary>
		/// According to parameters from ViPNet Coordinator network node.
		/// </summary>
		public static string AccordingToParametersFromViPNetCoordinatorNetworkNode
		{
			get { return ResourceManager.GetString("AccordingToParametersFromViPNetCoordinatorNetworkNode", resourceCulture); }
		}

		/// <summary>
		/// Account is currently used.
		/// </summary>
		public static string AccountIsCurrentlyUsed
		{
			get { return ResourceManager.GetString("AccountIsCurrentlyUsed", resourceCulture); }
		}

		/// <summary>
		/// Account main properties.
		/// </summary>
		public static string AccountMainProperties
		{
			get { return ResourceManager.GetString("AccountMainProperties", resourceCulture); }
		}

		/// <summary>
		/// Accounts.
		/// </summary>
		public static string Accounts
		{
			get { return ResourceManager.GetString("Accounts", resourceCulture); }
		}

		/// <summary>
		/// Add.
		/// </summary>
		public static string add
		{
			// add, add2 to add6 are separate keys even though their neutral text is the same. A
			// translation, or a change to one entry, affects only the screens that read that key.
			get { return ResourceManager.GetString("add", resourceCulture); }
		}

		/// <summary>
		/// Add.
		/// </summary>
		public static string add2
		{
			get { return ResourceManager.GetString("add2", resourceCulture); }
		}

		/// <summary>
		/// Add.
		/// </summary>
		public static string add3
		{
			get { return ResourceManager.GetString("add3", resourceCulture); }
		}

		/// <summary>
		/// Add.
		/// </summary>
		public static string add4
		{
			get { return ResourceManager.GetString("add4", resourceCulture); }
		}

		/// <summary>
		/// Add.
		/// </summary>
		public static string add5
		{
			get { return ResourceManager.GetString("add5", resourceCulture); }
		}

		/// <summary>
		/// Add.
		/// </summary>
		public static string add6
		{
			get { return ResourceManager.GetString("add6", resourceCulture); }
		}

		/// <summary>
		/// Add attributes.
		/// </summary>
		public static string AddAttributes
		{
			get { return ResourceManager.GetString("AddAttributes", resourceCulture); }
		}

		/// <summary>
		/// Added from.
		/// </summary>
		public static string AddedFrom
		{
			get { return ResourceManager.GetString("AddedFrom", resourceCulture); }
		}

		/// <summary>
		/// Adding for '{0}'.
		/// </summary>
		public static string AddingForUser
		{
			// The text holds a {0} placeholder, so callers fill it with string.Format. For
			// example, a user named "Operator 1" gives "Adding for 'Operator 1'". Every
			// translation must keep {0}, or the name disappears from the message. An index higher
			// than the number of arguments passed makes string.Format throw FormatException.
			get { return ResourceManager.GetString("AddingForUser", resourceCulture); }
		}

		/// <summary>
		/// Adding links for '{0}'.
		/// </summary>
		public static string AddingLinksForUser
		{
			// Same placeholder rule as AddingForUser: {0} takes one argument, and translations
			// must keep the quotes around it.
			get { return ResourceManager.GetString("AddingLinksForUser", resourceCulture); }
		}

		/// <summary>
		/// Adding links for '{0}'.
		/// </summary>
		public static string AddingLinksForUser2
		{
			// Separate key from AddingLinksForUser with the same neutral text, so each can be
			// translated on its own. It still takes one format argument.
			get { return ResourceManager.GetString("AddingLinksForUser2", resourceCulture); }
		}

		/// <summary>
		/// You cannot add network nodes to your network. Your network will not operate correctly if you add network nodes to it using the import mechanism. You can create a trusted network and then import its data to your ViPNet Network Control Center.
		/// </summary>
		public static string AddingNetworkNodesIdForbidden
		{
			// A long multi-sentence message. The full text comes from the resources, and any line
			// wrapping is left to the control that shows it.
			get { return ResourceManager.GetString("AddingNetworkNodesIdForbidden", resourceCulture); }
		}

		/// <summary>
		/// Adding node to groups completed.
		/// </summary>
		public static string AddingNodeToGroupsCompleted
		{
			get { return ResourceManager.GetString("AddingNodeToGroupsCompleted", resourceCulture); }
		}

		/// <summary>
		/// Adding roles to network nodes after creation.
		/// </summary>
		public static string AddingRolesToNetworkNodesAfterCreation
		{
			get { return ResourceManager.GetString("AddingRolesToNetworkNodesAfterCreation", resourceCulture); }
		}

		/// <summary>
		/// Adding user links in progress.
		/// </summary>
		public static string AddingUserLinksInProgress
		{
			get { return ResourceManager.GetString("AddingUserLinksInProgress", resourceCulture); }
		}

		/// <summary>
		/// Add in list network nodes of your network which will be abailable for establishing links.
		/// </summary>
		public static string AddInListNetworkNodesYourNetworkWhichWillBeAbailableForEstablishing
		{
			get { return ResourceManager.GetString("AddInListNetworkNodesYourNetworkWhichWillBeAbailableForEstablishing", resourceCulture); }
		}

		/// <summary>
		/// Add in list users of your network which will be available for establishing links.
		/// </summary>
		public static string AddInListUsersOfYourNetworkWhichWillBeAvailableForEstablishing
		{
			get { return ResourceManager.GetString("AddInListUsersOfYourNetworkWhichWillBeAvailableForEstablishing", resourceCulture); }
		}

		/// <summary>
		/// IP-addresses.
		/// </summary>
		public static string AddIPAddress
		{
			get { return ResourceManager.GetString("AddIPAddress", resourceCulture); }
		}

		/// <summary>
		/// Additional.
		/// </summary>
		public static string Additional
		{
			get { return ResourceManager.GetString("Additional", resourceCulture); }
		}

		/// <summary>
		/// Addition process.
		/// </summary>
		public static string AdditionProcess
		{
			get { return ResourceManager.GetString("AdditionProcess", resourceCulture); }
		}

		/// <summary>
		/// Add link between group and nodes.
		/// </summary>
		public static string AddLinkBetweenGroupAndNodes
		{
			get { return ResourceManager.GetString("AddLinkBetweenGroupAndNodes", resourceCulture); }
		}

		/// <summary>
		/// Add link between node and groups.
		/// </summary>
		public static string AddLinkBetweenNodeAndGroups
		{
			get { return ResourceManager.GetString("AddLinkBetweenNodeAndGroups", resourceCulture); }
		}

		/// <summary>
		/// Add network nodes.
		/// </summary>
		public static string AddNetworkNodes
		{
			get { return ResourceManager.GetString("AddNetworkNodes", resourceCulture); }
		}

		/// <summary>
		/// Addresses are in external networks.
		/// </summary>
		public static string AddressesInExternalNetworks
		{
			get { return ResourceManager.GetString("AddressesInExternalNetworks", resourceCulture); }
		}

		/// <summary>
		/// Add to nodes.
		/// </summary>
		public static string AddToNodes
		{
			get { return ResourceManager.GetString("AddToNodes", resourceCulture); }
		}

		/// <summary>
		/// Add to nodes.
		/// </summary>
		public static string AddToNodes2
		{
			get { return ResourceManager.GetString("AddToNodes2", resourceCulture); }
		}

		/// <summary>
		/// Add users.
		/// </summary>
		public static string AddUsers
		{
			get { return ResourceManager.GetString("AddUsers", resourceCulture); }
		}

		/// <summary>
		/// Administration.
		/// </summary>
		public static string Administration
		{
			get { return ResourceManager.GetString("Administration", resourceCulture); }
		}

		/// <summary>
		/// Aliases.
		/// </summary>
		public static string Aliases
		{
			get { return ResourceManager.GetString("Aliases", resourceCulture); }
		}

		/// <summary>
		/// All.
		/// </summary>
		public static string All
		{
			get { return ResourceManager.GetString("All", resourceCulture); }
		}

		/// <summary>
		/// All clients of coordinators are linked with each other.
		/// </summary>
		public static string AllClientsOfCoordinatorsAreLinkedWithEachOther
		{
			get { return ResourceManager.GetString("AllClientsOfCoordinatorsAreLinkedWithEachOther", resourceCulture); }
		}

		/// <summary>
		/// All clients of each coordinators will be have protected channels.
		/// </summary>
		public static string AllClientsOfEachCoordinatorsWillBeHaveProtectedChannels
		{
			get { return ResourceManager.GetString("AllClientsOfEachCoordinatorsWillBeHaveProtectedChannels", resourceCulture); }
		}

		/// <summary>
		/// All files.
		/// </summary>
		public static string AllFiles
		{
			get { return ResourceManager.GetString("AllFiles", resourceCulture); }
		}

		/// <summary>
		/// All network groups already have links with the group.
		/// </summary>
		public static string AllNetworkGroupsAlreadyHaveLinksWithTheGroup
		{
			get { return ResourceManager.GetString("AllNetworkGroupsAlreadyHaveLinksWithTheGroup", resourceCulture); }
		}

		/// <summary>
		/// All network groups already linked.
		/// </summary>
		public static string AllNetworkGroupsAlreadyLinked
		{
			get { return ResourceManager.GetString("AllNetworkGroupsAlreadyLinked", resourceCulture); }
		}

		/// <summary>
		/// All network nodes already have link with group.
		/// </summary>
		public static string AllNetworkNodesAlreadyHaveLinkWithGroup
		{
			get { return ResourceManager.GetString("AllNetworkNodesAlreadyHaveLinkWithGroup", resourceCulture); }
		}

		/// <summary>
		/// All network are already added to list.
		/// </summary>
		public static string allNetworkNodesAreAlreadyAddedToList
		{
			get { return ResourceManager.GetString("allNetworkNodesAreAlreadyAddedToList", resourceCulture); }
		}

		/// <summary>
		/// All network nodes are already included in this group.
		/// </summary>
		public static string AllNetworkNodesAreAlreadyIncludedInThisGroup
		{
			get { return ResourceManager.GetString("AllNetworkNodesAreAlreadyIncludedInThisGroup", resourceCulture); }
		}

		/// <summary>
		/// All network nodes are already under this ViPNet Network Control Center.
		/// </summary>
		public static string AllNetworkNodesAreAlreadyUnderThisNcc
		{
			get { return ResourceManager.GetString("AllNetworkNodesAreAlreadyUnderThisNcc", resourceCulture); }
		}

		/// <summary>
		/// All selected users links are added.
		/// </summary>
		public static string AllSelectedUsersLinksAreAdded
		{
			get { return ResourceManager.GetString("AllSelectedUsersLinksAreAdded", resourceCulture); }
		}

		/// <summary>
		/// All users already included in the network.
		/// </summary>
		public static string AllUsersAlreadyIncludedInDivision
		{
			get { return ResourceManager.GetString("AllUsersAlreadyIncludedInDivision", resourceCulture); }
		}

		/// <summary>
		/// All users are already added in list.
		/// </summary>
		public static string allUsersAreAlreadyAddedInList
		{
			get { return ResourceManager.GetString("allUsersAreAlreadyAddedInList", resourceCulture); }
		}

		/// <summary>
		/// All users links are already set.
		/// </summary>
		public static string AllUsersLinksAreAlreadySet
		{
			get { return ResourceManager.GetString("AllUsersLinksAreAlreadySet", resourceCulture); }
		}

		/// <summary>
		/// Amount of Coordinators:.
		/// </summary>
		public static string AmountOfCoordinators
		{
			get { return ResourceManager.GetString("AmountOfCoordinators", resourceCulture); }
		}

		/// <summary>
		/// Any network node, client, coordinator will be have protected channel.
		/// </summary>
		public static string AnyNetworkNodeClientCoordinatorWillBeHaveProtectedChannel
		{
			get { return ResourceManager.GetString("AnyNetworkNodeClientCoordinatorWillBeHaveProtectedChannel", resourceCulture); }
		}

		/// <summary>
		/// Any network node is linked with any other network node.
		/// </summary>
		public static string AnyNetworkNodeIsLinkedWithAnyOtherNetworkNode
		{
			get { return ResourceManager.GetString("AnyNetworkNodeIsLinkedWithAnyOtherNetworkNode", resourceCulture); }
		}

		/// <summary>
		/// Any network node..
		/// </summary>
		public static string anyNetworkNodes
		{
			get { return ResourceManager.GetString("anyNetworkNodes", resourceCulture); }
		}

		/// <summary>
		/// Any users links with nullable collective type identifier will not created.
		/// </summary>
		public static string AnyUsersLinksWithNullableCollectiveTypeIdentifierNotCreate
		{
			// The neutral text is not a format string, so it can be shown as is without
			// string.Format.
			get { return ResourceManager.GetString("AnyUsersLinksWithNullableCollectiveTypeIdentifierNotCreate", resourceCulture); }
		}

		/// <summary>
		/// Applications of template {0}.
		/// </summary>
		public static string applicationsOfTemplate
		{
			// Takes one format argument, the template, at position {0}.
			get { return ResourceManager.GetString("applicationsOfTemplate", resourceCulture); }
		}

		/// <summary>
		/// Title.
		/// </summary>
		public static string ApplicationTitle
		{
			get { return ResourceManager.GetString("ApplicationTitle", resourceCulture); }
		}

		/// <summary>
		/// Apply.
		/// </summary>
		public static string Apply
		{
			get { return ResourceManager.GetString("Apply", resourceCulture); }
		}

		/// <summary>
		/// Apply changes.
		/// </summary>
		public static string ApplyChanges
		{
			get { return ResourceManager.GetString("ApplyChanges", resourceCulture); }
		}

		/// <summary>
		/// Apply changes of the general network security settings to all network nodes.
		/// </summary>
		public static string ApplyChangeSecuritySettingsForAllNodesInNetwork
		{
			get { return ResourceManager.GetString("ApplyChangeSecuritySettingsForAllNodesInNetwork", resourceCulture); }
		}

		/// <summary>
		/// Applying the template.
		/// </summary>
		public static string ApplyingTemplate
		{
			get { return ResourceManager.GetString("ApplyingTemplate", resourceCulture); }
		}

		/// <summary>
		/// Apply template.
		/// </summary>
		public static string applyTemplate
		{
			get { return ResourceManager.GetString("applyTemplate", resourceCulture); }
		}

		/// <summary>
		/// Apply templates.
		/// </summary>
		public static string ApplyTemplates
		{
			get { return ResourceManager.GetString("ApplyTemplates", resourceCulture); }
		}

		/// <summary>
		/// Apply templates to network nodes.
		/// </summary>
		public static string ApplyTemplatesToNetworkNodes
		{
			get { return ResourceManager.GetString("ApplyTemplatesToNetworkNodes", resourceCulture); }
		}

		/// <summary>
		/// Apply network node templates.
		/// </summary>
		public static string ApplyTemplatesUnderscore
		{
			get { return ResourceManager.GetString("ApplyTemplatesUnderscore", resourceCulture); }
		}

		/// <summary>
		/// Apply template to.
		/// </summary>
		public static string ApplyTemplateTo
		{
			get { return ResourceManager.GetString("ApplyTemplateTo", resourceCulture); }
		}

		/// <summary>
		/// Apply network node template.
		/// </summary>
		public static string ApplyTemplateUnderscore
		{
			get { return ResourceManager.GetString("ApplyTemplateUnderscore", resourceCulture); }
		}

		/// <summary>
		/// Are you sure you want to delete selected roles?.
		/// </summary>
		public static string AreYouSureYouWantToDeleteSelectedRoles
		{
			get { return ResourceManager.GetString("AreYouSureYouWantToDeleteSelectedRoles", resourceCulture); }
		}

		/// <summary>
		/// Are you sure you want to delete selected templates?.
		/// </summary>
		public static string AreYouSureYouWantToDeleteSelectedTemplates
		{
			get { return ResourceManager.GetString("AreYouSureYouWantToDeleteSelectedTemplates", resourceCulture); }
		}

		/// <summary>
		/// As marked on terminal.
		/// </summary>
		public static string AsMarkedOnTerminal
		{
			get { return ResourceManager.GetString("AsMarkedOnTerminal", resourceCulture); }
		}

		/// <summary>
		/// Associate user with users.
		/// </summary>
		public static string AssociateUserWithUsers
		{
			get { return ResourceManager.GetString("AssociateUserWithUsers", resourceCulture); }
		}

		/// <summary>
		/// Association type.
		/// </summary>
		public static string associationType
		{
			get { return ResourceManager.GetString("associationType", resourceCulture); }
		}

		/// <summary>
		/// At e-mail.
		/// </summary>
		public static string atEmail
		{
			get { return ResourceManager.GetString("atEmail", resourceCulture); }
		}

		/// <summary>
		/// Audit journal.
		/// </summary>
		public static string AuditJournal
		{
			get { return ResourceManager.GetString("AuditJournal", resourceCulture); }
		}

		/// <summary>
		/// Audit journals.
		/// </summary>
		public static string AuditJournals
		{
			get { return ResourceManager.GetString("AuditJournals", resourceCulture); }
		}

		/// <summary>
		/// Automatically.
		/// </summary>
		public static string Automatically
		{
			get { return ResourceManager.GetString("Automatically", resourceCulture); }
		}

		/// <summary>
		/// Automatic processing of network interaction.
		/// </summary>
		public static string AutomaticProcessingNetworkInteraction
		{
			get { return ResourceManager.GetString("AutomaticProcessingNetworkInteraction", resourceCulture); }
		}

		/// <summary>
		/// Availability of centre of authentication in the network.
		/// </summary>
		public static string AvailabilityCA
		{
			get { return ResourceManager.GetString("AvailabilityCA", resourceCulture); }
		}

		/// <summary>
		/// Available licenses.
		/// </summary>
		public static string AvailableLicenses
		{
			get { return ResourceManager.GetString("AvailableLicenses", resourceCulture); }
		}

		/// <summary>
		/// Before creation dictionaries resolve conflicts and raw data.
		/// </summary>
		public static string beforeCreationDictionariesResolveConflictsAndRawData
		{
			get { return ResourceManager.GetString("beforeCreationDictionariesResolveConflictsAndRawData", resourceCulture); }
		}

		/// <summary>
		/// On one side, the network node functioning as a VPN client is accessible only via specified addresses and ports.
		/// </summary>
		public static string BlockDialogPageViewModelDescription
		{
			get { return ResourceManager.GetString("BlockDialogPageViewModelDescription", resourceCulture); }
		}

		/// <summary>
		/// Block.
		/// </summary>
		public static string BlockDialogPageViewModelName
		{
			get { return ResourceManager.GetString("BlockDialogPageViewModelName", resourceCulture); }
		}

		/// <summary>
		/// Breaking the deployment.
		/// </summary>
		public static string BreakDeploymentProcess
		{
			get { return ResourceManager.GetString("BreakDeploymentProcess", resourceCulture); }
		}

		/// <summary>
		/// Breaking the installation.
		/// </summary>
		public static string BreakInstalling
		{
			get { return ResourceManager.GetString("BreakInstalling", resourceCulture); }
		}

		/// <summary>
		/// B-record.
		/// </summary>
		public static string BRecord
		{
			get { return ResourceManager.GetString("BRecord", resourceCulture); }
		}

		/// <summary>
		/// Browse.
		/// </summary>
		public static string browse
		{
			get { return ResourceManager.GetString("browse", resourceCulture); }
		}

		/// <summary>
		/// Continue.
		/// </summary>
		public static string btnContinue
		{
			get { return ResourceManager.GetString("btnContinue", resourceCulture); }
		}

		/// <summary>
		/// Business mail.
		/// </summary>
		public static string BusinessMail
		{
			get { return ResourceManager.GetString("BusinessMail", resourceCulture); }
		}

		/// <summary>
		/// Calculating.
		/// </summary>
		public static string Calculating
		{
			get { return ResourceManager.GetString("Calculating", resourceCulture); }
		}

		/// <summary>
		/// Calling message window with text.
		/// </summary>
		public static string CallMessageWindowWithText
		{
			get { return ResourceManager.GetString("CallMessageWindowWithText", resourceCulture); }
		}

		/// <summary>
		/// cancel.
		/// </summary>
		public static string cancel
		{
			// Differs from cancel2 only in the case of the neutral text. Because the key strings
			// differ, they stay separate entries with separate translations.
			get { return ResourceManager.GetString("cancel", resourceCulture); }
		}

		/// <summary>
		/// Cancel.
		/// </summary>
		public static string cancel2
		{
			get { return ResourceManager.GetString("cancel2", resourceCulture); }
		}

		/// <summary>
		/// Can not apply invalid template.
		/// </summary>
		public static string CanNotApplyInvalidTemplate
		{
			get { return ResourceManager.GetString("CanNotApplyInvalidTemplate", resourceCulture); }
		}

		/// <summary>
		/// Coordinator to which network nodes are linked cannot be deleted.
		/// </summary>
		public static string CannotBeDeleteCoordinatorWithLinkedNcc
		{
			get { return ResourceManager.GetString("CannotBeDeleteCoordinatorWithLinkedNcc", resourceCulture); }
		}

		/// <summary>
		/// Network group 'ViPNet network' can not be deleted.
		/// </summary>
		public static string CanNotBeDeletedNetworkGroupIsAllNetwork
		{
			get { return ResourceManager.GetString("CanNotBeDeletedNetworkGroupIsAllNetwork", resourceCulture); }
		}

		/// <summary>
		/// Coordinator, which traffic is also routed via this coordinator, cannot be changed.
		/// </summary>
		public static string CannotChangeCoordinator
		{
			get { return ResourceManager.GetString("CannotChangeCoordinator", resourceCulture); }
		}

		/// <summary>
		/// Failed to create a group named '{0}' because a network object with this name already exists..
		/// </summary>
		public static string CannotCreateNodeGroupWithNameBecauseNetworkObjectWithNameAlreadyExists
		{
			// {0} takes the requested group name. The message is for a name that clashes with any
			// network object, not only with another group.
			get { return ResourceManager.GetString("CannotCreateNodeGroupWithNameBecauseNetworkObjectWithNameAlreadyExists", resourceCulture); }
		}

		/// <summary>
		/// Failed to create a node named '{0}' because a network object with this name already exists..
		/// </summary>
		public static string CannotCreateNodeWithNameBecauseNetworkObjectWithNameAlreadyExists
		{
			// {0} takes the requested node name. Same clash rule as for groups: any network object
			// with that name blocks creation.
			get { return ResourceManager.GetString("CannotCreateNodeWithNameBecauseNetworkObjectWithNameAlreadyExists", resourceCulture); }
		}

		/// <summary>
		/// Failed to create a user named '{0}' because a network object with this name already exists..
		/// </summary>
		public static string CannotCreateUserWithNameBecauseUserWithNameAlreadyExists
		{
			// {0} takes the requested user name.
			get { return ResourceManager.GetString("CannotCreateUserWithNameBecauseUserWithNameAlreadyExists", resourceCulture); }
		}

		/// <summary>
		/// Networks can not be deleted. They correspond to outdated versions of Export information.
		/// </summary>
		public static string CanNotDeleteNetworksWithOldImportVersion
		{
			get { return ResourceManager.GetString("CanNotDeleteNetworksWithOldImportVersion", resourceCulture); }
		}

		/// <summary>
		/// Cannot delete workstation with registered ViPNet Policy Manager task.
		/// </summary>
		public static string CannotDeleteWorkstationWithRegisteredWinNccTask
		{
			get { return ResourceManager.GetString("CannotDeleteWorkstationWithRegisteredWinNccTask", resourceCulture); }
		}

		/// <summary>
		/// Cannot display modal window as modeless.
		/// </summary>
		public static string CanNotDisplayModalWindowAsModeless
		{
			get { return ResourceManager.GetString("CanNotDisplayModalWindowAsModeless", resourceCulture); }
		}

		/// <summary>
		/// ViPNet Network Control Center does not accept the command for unlinking the object. Ensure that link {0} is not technical or automatically created..
		/// </summary>
		public static string CannotRemoveTechnicalOrAutoLink
		{
			// {0} takes the link being unlinked. The text is shown in full in the current
			// language, with the placeholder filled by the caller.
			get { return ResourceManager.GetString("CannotRemoveTechnicalOrAutoLink", resourceCulture); }
		}

		/// <summary>
		/// Cannot creates dictionaries because following nodes has incomplete data: '{0}'..
		/// </summary>
		public static string CantCreateDictionariesForNodesWithIncompleteData
		{
			// {0} takes the list of nodes with incomplete data. A caller that joins several node
			// names into one argument still passes a single value at index 0.
			get { return ResourceManager.GetString("CantCreateDictionariesForNodesWithIncompleteData", resourceCulture); }
		}

		/// <summary>
		/// Cannot create new client, amount of network nodes in network will be greater than value, which supported with license.
		/// </summary>
		public static string cantCreateNewClientAmountOfClientsInNetworkGotValueThatLicenseSet
		{
			// The neutral text states the licence limit in general terms and names no number. Any
			// actual count is not part of this string.
			get { return ResourceManager.GetString("cantCreateNewClientAmountOfClientsInNetworkGotValueThatLicenseSet", resourceCulture); }
		}

		/// <summary>
		/// Cannot create new coordinator. The licence distribution options do not permit creating coordinators.
		/// </summary>
		public static string cantCreateNewCoordinatorAmountOfCoordinatorsInNetworkGotValueThatLicenseSet
		{
			get { return ResourceManager.GetString("cantCreateNewCoordinatorAmountOfCoordinatorsInNetworkGotValueThatLicenseSet", resourceCulture); }
		}

		/// <summary>
		/// Cannot create new endpoint, amount of network nodes in network will be greater than value, which supported with license.
		/// </summary>
		public static string cantCreateNewEndpointAmountOfEndpointsInNetworkGotValueThatLicenseSet
		{
			get { return ResourceManager.GetString("cantCreateNewEndpointAmountOfEndpointsInNetworkGotValueThatLicenseSet", resourceCulture); }
		}

		/// <summary>
		/// Can not create new user, amount of users in network will be greater than value, which supported with license.
		/// </summary>
		public static string CantCreateNewUserAmountOfUsersInNetworkGotValueThatLicenseSet
		{
			get { return ResourceManager.GetString("CantCreateNewUserAmountOfUsersInNetworkGotValueThatLicenseSet", resourceCulture); }
		}

		/// <summary>
		/// Cannot load information about changes variants of network nodes keys..
		/// </summary>
		public static string CantLoadInformationAboutChangesVariantsOfNetworkNodesKeys
		{
			get { return ResourceManager.GetString("CantLoadInformationAboutChangesVariantsOfNetworkNodesKeys", resourceCulture); }
		}

		/// <summary>
		/// Cannot save Export information because not all network nodes has correct tunnelling node. Export information can not save if filter for creation of network objects are come into effect. Deselect all filters for creation of network objects and try again..
		/// </summary>
		public static string CantSaveExportInformation
		{
			// A multi-sentence message with no placeholder.
			get { return ResourceManager.GetString("CantSaveExportInformation", resourceCulture); }
		}

		/// <summary>
		/// Cannot sends dictionaries because following nodes has incomplete data: '{0}'..
		/// </summary>
		public static string CantSendDictionariesForNodesWithIncompleteData
		{
			// {0} takes the list of nodes, as in CantCreateDictionariesForNodesWithIncompleteData,
			// but for sending rather than creating.
			get { return ResourceManager.GetString("CantSendDictionariesForNodesWithIncompleteData", resourceCulture); }
		}

		/// <summary>
		/// Cannot create links for user.
		/// </summary>
		public static string CantSetLinksForUser
		{
			get { return ResourceManager.GetString("CantSetLinksForUser", resourceCulture); }
		}

		/// <summary>
		/// Change coordinator.
		/// </summary>
		public static string ChangeCoordinator
		{
			get { return ResourceManager.GetString("ChangeCoordinator", resourceCulture); }
		}

		/// <summary>
		/// Select a new coordinator in the list.
		/// </summary>
		public static string ChangeCoordinatorHelpText
		{
			get { return ResourceManager.GetString("ChangeCoordinatorHelpText", resourceCulture); }
		}

		/// <summary>
		/// Keep in mind that changing the coordinator requires manual reconfiguration of the network.
		/// </summary>
		public static string ChangeCoordinatorWarning1
		{
			get { return ResourceManager.GetString("ChangeCoordinatorWarning1", resourceCulture); }
		}

		/// <summary>
		/// Automatic creation of one-way links will be cancelled.
		/// </summary>
		public static string ChangeCoordinatorWarning2
		{
			get { return ResourceManager.GetString("ChangeCoordinatorWarning2", resourceCulture); }
		}

		/// <summary>
		/// Keep in mind that changing the coordinator associated with ViPNet Network Control Center requires manual network reconfiguration.
		/// </summary>
		public static string ChangeCoordinatorWithNccWarning1
		{
			get { return ResourceManager.GetString("ChangeCoordinatorWithNccWarning1", resourceCulture); }
		}

		/// <summary>
		/// Automatic links establishing and switching between one-way and two-way links will be canceled..
		/// </summary>
		public static string ChangeCoordinatorWithNccWarning2
		{
			get { return ResourceManager.GetString("ChangeCoordinatorWithNccWarning2", resourceCulture); }
		}

		/// <summary>
		/// Change the network structure or send the request for a new license..
		/// </summary>
		public static string ChangeNetworkStructureOrSendRequestForNewLicense
		{
			get { return ResourceManager.GetString("ChangeNetworkStructureOrSendRequestForNewLicense", resourceCulture); }
		}

		/// <summary>
		/// Save changes.
		/// </summary>
		public static string ChangeStateDictionaryAndKeys
		{
			// The neutral text reads "Save changes", the same as ChangeStateDictionaryAndKeysFor.
			// The key name, not the text, decides which entry is read.
			get { return ResourceManager.GetString("ChangeStateDictionaryAndKeys", resourceCulture); }
		}

		/// <summary>
		/// Save changes.
		/// </summary>
		public static string ChangeStateDictionaryAndKeysFor
		{
			get { return ResourceManager.GetString("ChangeStateDictionaryAndKeysFor", resourceCulture); }
		}

		/// <summary>
		/// Changing in import information.
		/// </summary>
		public static string ChangingInImportInformation
		{
			get { return ResourceManager.GetString("ChangingInImportInformation", resourceCulture); }
		}

		/// <summary>
		/// Changing password.
		/// </summary>
		public static string changingPassword
		{
			get { return ResourceManager.GetString("changingPassword", resourceCulture); }
		}

		/// <summary>
		/// Changing of the network node addresses to which another ViPNet administrator from the network made import, will cause problems with network interaction.
		/// </summary>
		public static string ChaningWhichAdministratorOfOtherNetworkViPNetMade
		{
			get { return ResourceManager.GetString("ChaningWhichAdministratorOfOtherNetworkViPNetMade", resourceCulture); }
		}

		/// <summary>
		/// FQDN or IP-address is required..
		/// </summary>
		public static string CheckDnsOrIPCorrectness
		{
			get { return ResourceManager.GetString("CheckDnsOrIPCorrectness", resourceCulture); }
		}

		/// <summary>
		/// Check information on import.
		/// </summary>
		public static string CheckingImportInformation
		{
			get { return ResourceManager.GetString("CheckingImportInformation", resourceCulture); }
		}

		/// <summary>
		/// Check information on import.
		/// </summary>
		public static string CheckingImportInformation2
		{
			get { return ResourceManager.GetString("CheckingImportInformation2", resourceCulture); }
		}

		/// <summary>
		/// Checking of the network configuration.
		/// </summary>
		public static string CheckingNetworkConfiguration
		{
			get { return ResourceManager.GetString("CheckingNetworkConfiguration", resourceCulture); }
		}

		/// <summary>
		/// Check your licence distribution options.
		/// </summary>
		public static string CheckLicenceDistributionParams
		{
			get { return ResourceManager.GetString("CheckLicenceDistributionParams", resourceCulture); }
		}

		/// <summary>
		/// Check permissions on writing or select another folder..
		/// </summary>
		public static string CheckPermissionsOnWritingOrSelectAnotherFolder
		{
			get { return ResourceManager.GetString("CheckPermissionsOnWritingOrSelectAnotherFolder", resourceCulture); }
		}

		/// <summary>
		/// Choose.
		/// </summary>
		public static string Choose
		{
			get { return ResourceManager.GetString("Choose", resourceCulture); }
		}

		/// <summary>
		/// Select the DNS servers from which the network node can obtain the current IP addresses of other nodes.
		/// </summary>
		public static string ChooseDnsServersDialogDescription
		{
			get { return ResourceManager.GetString("ChooseDnsServersDialogDescription", resourceCulture); }
		}

		/// <summary>
		/// Choose license file.
		/// </summary>
		public static string ChooseLicenseFile
		{
			get { return ResourceManager.GetString("ChooseLicenseFile", resourceCulture); }
		}

		/// <summary>
		/// Choose network node.
		/// </summary>
		public static string ChooseNetworkNode
		{
			get { return ResourceManager.GetString("ChooseNetworkNode", resourceCulture); }
		}

		/// <summary>
		/// Choose network objects.
		/// </summary>
		public static string ChooseNetworkObjects
		{
			get { return ResourceManager.GetString("ChooseNetworkObjects", resourceCulture); }
		}

		/// <summary>
		/// Select objects to which template will be applied.
		/// </summary>
		public static string ChooseObjectsToApplyTemplateTo
		{
			get { return ResourceManager.GetString("ChooseObjectsToApplyTemplateTo", resourceCulture); }
		}

		/// <summary>
		/// Choose template to apply to selected nodes.
		/// </summary>
		public static string ChooseTemplateToApplyToSelectedNodes
		{
			get { return ResourceManager.GetString("ChooseTemplateToApplyToSelectedNodes", resourceCulture); }
		}

		/// <summary>
		/// Select trusted networks.
		/// </summary>
		public static string ChooseTrustedNetworks
		{
			get { return ResourceManager.GetString("ChooseTrustedNetworks", resourceCulture); }
		}

		/// <summary>
		/// Select trusted networks to which you want to export information.
		/// </summary>
		public static string ChooseTrustedNetworksToSendExport
		{
			get { return ResourceManager.GetString("ChooseTrustedNetworksToSendExport", resourceCulture); }
		}

		/// <summary>
		/// Select trusted network whose import information to be processed.
		/// </summary>
		public static string ChooseTrustedNetworkWhoseImportToBeProcessed
		{
			get { return ResourceManager.GetString("ChooseTrustedNetworkWhoseImportToBeProcessed", resourceCulture); }
		}

		/// <summary>
		/// Select in list which has to be added.
		/// </summary>
		public static string ChooseWhichHasToBeAddedInList
		{
			get { return ResourceManager.GetString("ChooseWhichHasToBeAddedInList", resourceCulture); }
		}

		/// <summary>
		/// Select the WINS servers from which the network node can obtain the IP addresses of other nodes by their names.
		/// </summary>
		public static string ChooseWinsServersDialogDescription
		{
			get { return ResourceManager.GetString("ChooseWinsServersDialogDescription", resourceCulture); }
		}

		/// <summary>
		/// Clear cache of the internetwork information.
		/// </summary>
		public static string clearCacheOfInternetworkInformation
		{
			get { return ResourceManager.GetString("clearCacheOfInternetworkInformation", resourceCulture); }
		}

		/// <summary>
		/// Clear cache of the internetwork information.
		/// </summary>
		public static string clearCacheOfInternetworkInformationForSelectedNetwork
		{
			get { return ResourceManager.GetString("clearCacheOfInternetworkInformationForSelectedNetwork", resourceCulture); }
		}

		/// <summary>
		/// Click on cell to edit license constraint.
		/// </summary>
		public static string ClickOnCellToEditLicenseConstraint
		{
			get { return ResourceManager.GetString("ClickOnCellToEditLicenseConstraint", resourceCulture); }
		}

		/// <summary>
		/// '{0}': Client name cannot be empty..
		/// </summary>
		public static string ClientNameCantBeEmpty
		{
			// {0} takes the client being checked, so one message can be reused for any client.
			// With an empty name the argument itself may be empty, leaving the quotes with nothing
			// between them.
			get { return ResourceManager.GetString("ClientNameCantBeEmpty", resourceCulture); }
		}

		/// <summary>
		/// '{0}': The first and last characters in the name cannot be spaces..
		/// </summary>
		public static string ClientNameFormat
		{
			// {0} takes the client. The rule stated is that the name must not start or end with a
			// space.
			get { return ResourceManager.GetString("ClientNameFormat", resourceCulture); }
		}

		/// <summary>
		/// '{0}': Client name format contains invalid symbols. Name can not contains symbols < , > , : , * , ?, | , &quot;{ {1}}..
		/// </summary>
		public static string ClientNameFormatContainsInvalidSymbols
		{
			// This is a composite format string, so literal braces in it are read by string.Format
			// as format syntax. Change the braces only with that parsing in mind.
			get { return ResourceManager.GetString("ClientNameFormatContainsInvalidSymbols", resourceCulture); }
		}

		/// <summary>
		/// '{0}': Client name cannot exceed 50 symbols..
		/// </summary>
		public static string ClientNameLengthCantExceed50Symbols
		{
			// {0} takes the client. The limit of 50 is written into the text itself, so every
			// translation carries it as a literal number.
			get { return ResourceManager.GetString("ClientNameLengthCantExceed50Symbols", resourceCulture); }
		}

		/// <summary>
		/// Clients.
		/// </summary>
		public static string ClientPlural
		{
			get { return ResourceManager.GetString("ClientPlural", resourceCulture); }
		}

		/// <summary>
		/// Clients.
		/// </summary>
		public static string ClientPlural2
		{
			get { return ResourceManager.GetString("ClientPlural2", resourceCulture); }
		}

		/// <summary>
		/// Clients.
		/// </summary>
		public static string ClientPlural3
		{
			get { return ResourceManager.GetString("ClientPlural3", resourceCulture); }
		}

		/// <summary>
		/// Clients.
		/// </summary>
		public static string ClientPlural4
		{
			get { return ResourceManager.GetString("ClientPlural4", resourceCulture); }
		}

		/// <summary>
		/// Client properties.
		/// </summary>
		public static string ClientProperties
		{
			get { return ResourceManager.GetString("ClientProperties", resourceCulture); }
		}

		/// <summary>
		/// Client properties.
		/// </summary>
		public static string ClientProperties2
		{
			get { return ResourceManager.GetString("ClientProperties2", resourceCulture); }
		}

		/// <summary>
		/// T_Client.
		/// </summary>
		public static string Clients
		{
			// The neutral text is "T_Client", not "Clients", unlike Clients2. The two keys are not
			// interchangeable.
			get { return ResourceManager.GetString("Clients", resourceCulture); }
		}

		/// <summary>
		/// Clients.
		/// </summary>
		public static string Clients2
		{
			get { return ResourceManager.GetString("Clients2", resourceCulture); }
		}

		/// <summary>
		/// Clients after coordinator.
		/// </summary>
		public static string ClientsAfterCoordinator
		{
			get { return ResourceManager.GetString("ClientsAfterCoordinator", resourceCulture); }
		}

		/// <summary>
		/// Clients of protected ViPNet network.
		/// </summary>
		public static string ClientsOfProtectedNetworkViPNet
		{
			get { return ResourceManager.GetString("ClientsOfProtectedNetworkViPNet", resourceCulture); }
		}

		/// <summary>
		/// Only for clients.
		/// </summary>
		public static string clientsOnly
		{
			get { return ResourceManager.GetString("clientsOnly", resourceCulture); }
		}

		/// <summary>
		/// Close.
		/// </summary>
		public static string close
		{
			get { return ResourceManager.GetString("close", resourceCulture); }
		}

		/// <summary>
		/// Closes the application..
		/// </summary>
		public static string CloseApplicationButtonDescription
		{
			get { return ResourceManager.GetString("CloseApplicationButtonDescription", resourceCulture); }
		}

		/// <summary>
		/// Closing the program.
		/// </summary>
		public static string CloseProgramm
		{
			get { return ResourceManager.GetString("CloseProgramm", resourceCulture); }
		}

		/// <summary>
		/// Name.
		/// </summary>
		public static string columnName
		{
			get { return ResourceManager.GetString("columnName", resourceCulture); }
		}

		/// <summary>
		/// Command parameter must be a collection of network objects..
		/// </summary>
		public static string CommandParameterMustBeCollection
		{
			// This text describes a requirement on a command parameter: it must be a collection of
			// network objects.
			get { return ResourceManager.GetString("CommandParameterMustBeCollection", resourceCulture); }
		}

		/// <summary>
		/// Common template parameters.
		/// </summary>
		public static string CommonTemplateParameters
		{
			get { return ResourceManager.GetString("CommonTemplateParameters", resourceCulture); }
		}

		/// <summary>
		/// Communications.
		/// </summary>
		public static string CommunicationDescription
		{
			get { return ResourceManager.GetString("CommunicationDescription", resourceCulture); }
		}

		/// <summary>
		/// Communication model.
		/// </summary>
		public static string CommunicationModel
		{
			get { return ResourceManager.GetString("CommunicationModel", resourceCulture); }
		}

		/// <summary>
		/// Communication model.
		/// </summary>
		public static string CommunicationModel2
		{
			get { return ResourceManager.GetString("CommunicationModel2", resourceCulture); }
		}

		/// <summary>
		/// Complete the data required for correct network operation.
		/// </summary>
		public static string CompleteDataForCorrectNetworkWork
		{
			get { return ResourceManager.GetString("CompleteDataForCorrectNetworkWork", resourceCulture); }
		}

		/// <summary>
		/// Configure after creation.
		/// </summary>
		public static string configureAfterCreation
		{
			get { return ResourceManager.GetString("configureAfterCreation", resourceCulture); }
		}

		/// <summary>
		/// Confirm all links offered by trusted networks.
		/// </summary>
		public static string ConfirmAllLinksOfferedByTrustedNetworks
		{
			get { return ResourceManager.GetString("ConfirmAllLinksOfferedByTrustedNetworks", resourceCulture); }
		}

		/// <summary>
		/// Confirm all links offered by trusted networks.
		/// </summary>
		public static string ConfirmAllLinksOfferedByTrustedNetworks2
		{
			get { return ResourceManager.GetString("ConfirmAllLinksOfferedByTrustedNetworks2", resourceCulture); }
		}

		/// <summary>
		/// Confirmation.
		/// </summary>
		public static string Confirmation
		{
			get { return ResourceManager.GetString("Confirmation", resourceCulture); }
		}

		/// <summary>
		/// Must cancel?.
		/// </summary>
		public static string ConfirmCancellation
		{
			// Each property performs a new lookup on every read. A caller that keeps the returned
			// string does not pick up a later change of Culture.
			get { return ResourceManager.GetString("ConfirmCancellation", resourceCulture); }
		}

		/// <summary>
		/// Confirm removing links when removing a node from the group.
		/// </summary>
		public static string ConfirmDeletionLinksWhileDeletingNodeFromGroup
		{
			get { return ResourceManager.GetString("ConfirmDeletionLinksWhileDeletingNodeFromGroup", resourceCulture); }
		}

		/// <summary>
		/// Confirmed.
		/// </summary>
		public static string Confirmed
		{
			get { return ResourceManager.GetString("Confirmed", resourceCulture); }
		}

		/// <summary>
		/// Confirm links.
		/// </summary>
		public static string confirmLinks
		{
			get { return ResourceManager.GetString("confirmLinks", resourceCulture); }
		}

		/// <summary>
		/// Confirm links with divisions.
		/// </summary>
		public static string confirmLinksWithDivisions
		{
			get { return ResourceManager.GetString("confirmLinksWithDivisions", resourceCulture); }
		}

		/// <summary>
		/// Confirm links with users.
		/// </summary>
		public static string confirmLinkWithUsers
		{
			get { return ResourceManager.GetString("confirmLinkWithUsers", resourceCulture); }
		}

		/// <summary>
		/// Conflicts and imcomplete data exists in selected import information. Import cannot be performed..
		/// </summary>
		public static string ConflictsAndImcompleteDataCantImportData
		{
			get { return ResourceManager.GetString("ConflictsAndImcompleteDataCantImportData", resourceCulture); }
		}

		/// <summary>
		/// Prohibited situations were found when forming changes to network nodes keys. Generation of updates is not possible. Resolve the conflicts and create a dictionary with changes to network nodes keys again..
		/// </summary>
		public static string ConflictsAndImcompleteDataFound
		{
			get { return ResourceManager.GetString("ConflictsAndImcompleteDataFound", resourceCulture); }
		}

		/// <summary>
		/// Conflicts and incomplete data exists. The Export information cannot be created..
		/// </summary>
		public static string ConflictsAndIncompleteDataCantCreateDictionaries
		{
			get { return ResourceManager.GetString("ConflictsAndIncompleteDataCantCreateDictionaries", resourceCulture); }
		}

		/// <summary>
		/// Conflicts and incomplete data exists. The Export information cannot be sent..
		/// </summary>
		public static string ConflictsAndIncompleteDataCantSendDictionaries
		{
			get { return ResourceManager.GetString("ConflictsAndIncompleteDataCantSendDictionaries", resourceCulture); }
		}

		/// <summary>
		/// Conflicts exists. The export information cannot be created..
		/// </summary>
		public static string ConflictsCantCreateDictionaries
		{
			get { return ResourceManager.GetString("ConflictsCantCreateDictionaries", resourceCulture); }
		}

		/// <summary>
		/// Import information contains conflicts. Import result can get wrong..
		/// </summary>
		public static string ConflictsCantImportData
		{
			get { return ResourceManager.GetString("ConflictsCantImportData", resourceCulture); }
		}

		/// <summary>
		/// Conflicts exist. The export information cannot be sent..
		/// </summary>
		public static string ConflictsCantSendDictionaries
		{
			get { return ResourceManager.GetString("ConflictsCantSendDictionaries", resourceCulture); }
		}

		/// <summary>
		/// Conflicts found.
		/// </summary>
		public static string ConflictsFound
		{
			get { return ResourceManager.GetString("ConflictsFound", resourceCulture); }
		}

		/// <summary>
		/// The connection has not been established.
		/// </summary>
		public static string connectionFailed
		{
			get { return ResourceManager.GetString("connectionFailed", resourceCulture); }
		}

		/// <summary>
		/// Connection state.
		/// </summary>
		public static string ConnectionState
		{
			get { return ResourceManager.GetString("ConnectionState", resourceCulture); }
		}

		/// <summary>
		/// Connection to ViPNet Network Control Center server is lost.
		/// </summary>
		public static string ConnectionToNccServerIsLost
		{
			get { return ResourceManager.GetString("ConnectionToNccServerIsLost", resourceCulture); }
		}

		/// <summary>
		/// Connection to the server.
		/// </summary>
		public static string ConnectionToServer
		{
			get { return ResourceManager.GetString("ConnectionToServer", resourceCulture); }
		}

		/// <summary>
		/// Contains illegal characters.
		/// </summary>
		public static string ContainsIllegalCharacters
		{
			get { return ResourceManager.GetString("ContainsIllegalCharacters", resourceCulture); }
		}
	}
}
