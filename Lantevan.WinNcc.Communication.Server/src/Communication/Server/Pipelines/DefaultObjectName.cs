/*
 * Gathers the English default names for each object kind, plus a one-space separator, as string
 * constants usable in switch cases and attribute arguments.
 */
namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
  public static class DefaultObjectName
  {
    public const string CoordinatorDefaultName = "Coordinator";

    public const string DefaultSeparator = " ";

    public const string DivisionDefaultName = "User Group";

    public const string DnsSegmentDefaultName = "DNS Servers Group";

    public const string EndpointDefaultName = "Coordinator Endpoint";

    public const string NetworkGroupDefaultName = "Host Group";

    public const string TemplateContainerDefaultName = "Template";

    public const string UserDefaultName = "User";

    public const string WorkstationDefaultName = "Client";    
  }
}
