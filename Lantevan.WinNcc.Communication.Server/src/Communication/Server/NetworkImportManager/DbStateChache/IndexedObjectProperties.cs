/*
 * Holds property names as string constants, each equal to its own identifier, for the string-keyed
 * index lookups of IIndexedCollection.
 */
namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.DbStateChache
{
  public static class IndexedObjectProperties
  {
    public const string CollectiveTypeIdentifierHashCode = "CollectiveTypeIdentifierHashCode";

    public const string FirstId = "FirstId";

    public const string Id = "Id";

    public const string InnerNetworkIdentifierHashCode = "InnerNetworkIdentifierHashCode";
  }
}
