using System.Configuration;
using System.Text;
using Lantevan.WinNcc.ServerAuthentication;
using Lantevan.WinNcc.ServerDependencies;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

/// <summary>
/// Creates a system user through the server's ISecurityUserProcessor, set up as the server's start sets it up from
/// the server's configuration (its App.config is this program's): the first one of a fresh database, which nobody
/// can log in to make. Run it while the server is stopped (the server counts ids from the database at its start).
/// The user changes the password at the first login. Usage: CreateSystemUser login password
/// </summary>
internal static class Program
{
    private static void Main(string[] args)
    {
        ServiceLocatorManager.Initialize(
            ConfigurationManager.ConnectionStrings["WinNccContext"].ConnectionString,
            ConfigurationManager.ConnectionStrings["JournalDataContext"].ConnectionString);
        // The password's bytes as the client sends them (HashProvider.GetBytesFromSecureString: UTF-8).
        ServiceLocator.Current.Resolve<ISecurityUserProcessor>().CreateSystemUser(args[0], Encoding.UTF8.GetBytes(args[1]), null);
    }
}
