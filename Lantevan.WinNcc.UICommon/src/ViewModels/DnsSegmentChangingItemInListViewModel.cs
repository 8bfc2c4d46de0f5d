/*
 * Holds one row of the DNS segment change warning: the affected object's domain type, fixed at
 * construction, and its display name.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class DnsSegmentChangingItemInListViewModel : ViewModel
    {
        public DnsSegmentChangingItemInListViewModel(DomainModel domainModel, string name)
        {
            Model = domainModel;
            Name = name;
        }

        public DomainModel Model { get; private set; }
        public string Name { get; set; }
    }
}
