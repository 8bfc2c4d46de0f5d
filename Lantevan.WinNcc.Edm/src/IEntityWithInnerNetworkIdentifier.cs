/*
 * Contract for entities whose inner network identifier can be read and assigned.
 */
namespace Lantevan.WinNcc.Edm
{
    public interface IEntityWithInnerNetworkIdentifier
    {
        int InnerNetworkIdentifier { get; set; }
    }
}
