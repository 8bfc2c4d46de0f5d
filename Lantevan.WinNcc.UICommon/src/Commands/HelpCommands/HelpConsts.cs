/*
 * Holds the file names of the help pages as public string constants, one per help topic, so code
 * that opens help can refer to a page by a symbolic name instead of a literal. The class has no
 * methods and no instance state, and each constant is only ever read. These are const fields, so
 * their values are compiled into every assembly that uses them. A changed value therefore reaches
 * another assembly only after that assembly is rebuilt.
 */
namespace Lantevan.WinNcc.UICommon.Commands.HelpCommands
{
    /// <summary>
    /// Набор констант для имён файлов справочной документации.
    /// </summary>
    public class HelpConsts
    {
        /// <summary>
        /// Each value is a bare page file name with the .htm extension and no folder. Words are
        /// joined with underscores and keep their own letter case, so a value must match the page's
        /// file name exactly as written.
        /// </summary>
        public const string AddingClient = "Adding_Client.htm";
        public const string AddingCoordinator = "Adding_Coordinator.htm";
        public const string AddingHostGroup = "Adding_Host_Group.htm";
        public const string AddingHostTemplate = "Adding_Host_Template.htm";
        public const string AddingUser = "Adding_User.htm";
        public const string AddingUserGroup = "Adding_User_Group.htm";
        public const string ChangingGatewayCoordinator = "Changing_Gateway_Coordinator.htm";
        public const string ChangingPassword = "Changing_Password.htm";
        /// <summary>
        /// Unlike most values, the last two words here are lower case. The value is used as
        /// written, not rebuilt from the constant name.
        /// </summary>
        public const string ChangingPermissionsLevel = "Changing_permissions_level.htm";
        public const string ConfiguringClient = "Configuring_Client.htm";
        public const string ConfiguringCoordinator = "Configuring_Coordinator.htm";
        public const string ConfiguringParametersIPsecRoles = "Configuring_Parameters_IPsec_roles.htm";
        public const string ConfiguringUserOptions = "Configuring_User_Options.htm";
        public const string Converting = "Converting.htm";
        public const string CreatingHostLinks = "Creating_Host_Links.htm";
        public const string CreatingNetworkByUsingWizard = "Creating_Network_by_Using_Wizard.htm";
        public const string CreatingUserAccount = "Creating_User_Account.htm";
        public const string DistributingLicenses = "Distributing_Licenses.htm";
        public const string DnsWinsServersSettings = "DNS_WINS_servers_settings.htm";
        public const string EstablishingPartnerNetworkConnection = "Establishing_Partner_Network_Connection.htm";
        public const string EventLog = "Event_Log.htm";
        public const string HostRoles = "Host_Roles.htm";
        /// <summary>
        /// The constant name and its value differ in word order and number (HostSetting versus
        /// Hosts_Security_Settings). Code that opens help uses the value, so the name is no guide
        /// to the page file.
        /// </summary>
        public const string HostSettingSecurity = "Hosts_Security_Settings.htm";
        public const string InitiatingPartnerNetworkConnection = "Initiating_Partner_Network_Connection.htm";
        public const string LoadPartnerNetworkInformation = "Load_Partner_Network_Information.htm";
        public const string MyNetworkView = "My_Network_View.htm";
        public const string PartnerNetworksView = "Partner_Networks_View.htm";
        public const string ProcessingPartnerNetworkInformation = "Processing_Partner_Network_Information.htm";
        public const string ProcessingPartnerNetworkInformationForSingleNetwork = "Processing_Partner_Network_Information_for_Single_Network.htm";
        public const string PropertiesClientFirewallOptions = "Properties_Client_Firewall_Options.htm";
        public const string PropertiesClientGeneral = "Properties_Client_General.htm";
        public const string PropertiesClientLinksWithUserGroups = "Properties_Client_Links_with_User_Groups.htm";
        public const string PropertiesClientLinksWithUsers = "Properties_Client_Links_with_Users.htm";

        /// <summary>
        /// The coordinator property pages follow. The Cross-Server value keeps a hyphen inside a
        /// word, so underscores and hyphens in these values are not interchangeable.
        /// </summary>
        public const string PropertiesCoordinatorClients = "Properties_Coordinator_Clients.htm";
        public const string PropertiesCoordinatorCrossServerChannels = "Properties_Coordinator_Cross-Server_Channels.htm";
        public const string PropertiesCoordinatorFirewallOptions = "Properties_Coordinator_Firewall_Options.htm";
        public const string PropertiesCoordinatorFirewallOptionsClient = "Properties_Coordinator_Firewall_Options_Client.htm";
        public const string PropertiesCoordinatorGeneral = "Properties_Coordinator_General.htm";
        public const string PropertiesCoordinatorTunneling = "Properties_Coordinator_Tunneling.htm";

        /// <summary>
        /// These are the group, host, template and user property pages. PropertiesIpAddressesHost
        /// also carries a hyphen in IP-Addresses.
        /// </summary>
        public const string PropertiesGroupHosts = "Properties_Group_Hosts.htm";
        public const string PropertiesGroupLinksWithHostGroups = "Properties_Group_Links_with_Host_Groups.htm";
        public const string PropertiesGroupLinksWithHosts = "Properties_Group_Links_with_Hosts.htm";
        public const string PropertiesGroupLinksWithUsers = "Properties_Group_Links_with_Users.htm";
        public const string PropertiesGroupUsers = "Properties_Group_Users.htm";
        public const string PropertiesHostRoles = "Properties_Host_Roles.htm";
        public const string PropertiesHostUsers = "Properties_Host_Users.htm";
        public const string PropertiesIpAddressesHost = "Properties_IP-Addresses_Host.htm";
        public const string PropertiesLinksWithHostGroups = "Properties_Links_with_Host_Groups.htm";
        public const string PropertiesLinksWithHosts = "Properties_Links_with_Hosts.htm";
        public const string PropertiesPartnerNetworkHostsUsers = "Properties_Partner_Network_Hosts_Users.htm";
        public const string PropertiesTemplateAllOptions = "Properties_Template_All_Options.htm";
        public const string PropertiesUserAliases = "Properties_User_Aliases.htm";
        public const string PropertiesUserGeneral = "Properties_User_General.htm";
        public const string PropertiesUserListGroups = "Properties_User_List_Groups.htm";
        public const string PropertiesUserListHosts = "Properties_User_List_Hosts.htm";
        /// <summary>
        /// These three registration constants point to pages other than their names suggest.
        /// RegisterClientOnAnotherCoordinator names the page ending in _2,
        /// RegisterEndpointOnAnotherCoordinator the page without that suffix, and
        /// RegisterNccOnAnotherCoordinator the page naming NCC, so pick the constant by its value.
        /// </summary>
        public const string RegisterClientOnAnotherCoordinator = "Registering_Client_on_Another_Coordinator_2.htm";
        public const string RegisterEndpointOnAnotherCoordinator = "Registering_Client_on_Another_Coordinator.htm";
        public const string RegisterNccOnAnotherCoordinator = "Registering_Client_with_NCC_on_Another_Coordinator.htm";
        public const string SendingKeysHostLinks = "Sending_Keys_Host_Links.htm";
        public const string SendingPartnerNetworkInformation = "Sending_Partner_Network_Information.htm";
        public const string SettingEventLog = "Setting_Event_Log.htm";
        public const string SettingHostRoles = "Setting_Host_Roles.htm";
        public const string SettingLicenseSubordNetwork = "Setting_License_Subord_Network.htm";
        public const string SettingOptionsNetworkObjects = "Setting_Options_Network_Objects.htm";
        /// <summary>
        /// Two separate pages cover the client application: one for starting and stopping it, and
        /// one for starting it alone.
        /// </summary>
        public const string StartingAndStoppingClientApp = "Starting_and_Stopping_Client_App.htm";
        public const string StartingClientApplication = "Starting_Client_Application.htm";
        public const string TransportEnvelopesLog = "Transport_Envelopes_Log.htm";
        public const string UpdatingMyLicense = "Updating_My_License.htm";
        public const string UpdatingSoftware = "Updating_Software.htm";
        public const string UserAccounts = "User_Accounts.htm";
        public const string VerifyingNetworkConfiguration = "Verifying_Network_Configuration.htm";
        public const string ViewingCommonLicense = "Viewing_Common_License.htm";
        public const string ViewingMyLicense = "Viewing_My_License.htm";
        /// <summary>
        /// Like all entries above, the closing entries are in alphabetical order of constant names;
        /// keeping new constants in that order keeps them easy to find.
        /// </summary>
        public const string WorkingWithHostGroups = "Working_with_Host_Groups.htm";
        public const string WorkingWithHostTemplates = "Working_with_Host_Templates.htm";
        public const string WorkingWithUserGroups = "Working_with_User_Groups.htm";
    }
}
