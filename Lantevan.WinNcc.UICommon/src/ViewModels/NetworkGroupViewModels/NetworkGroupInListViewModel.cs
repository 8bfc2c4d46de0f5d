/*
 * Shows a network group as one row of a list grid, with column attributes setting which properties
 * appear and how. The node count is not cached: each read runs a linked-object count query through
 * the service.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.ModelContracts.Enumerations;


namespace Lantevan.WinNcc.UICommon.ViewModels.NetworkGroupViewModels
{
    [DefaultViewForType(ModelType = DomainModel.NetworkGroup)]
    public class NetworkGroupInListViewModel : NetworkObjectInListViewModel
    {
        /// <summary>
        /// Set by RefreshNetworkGroup and read right after it, so it holds only the latest count.
        /// </summary>
        private int? networkGroupCount;

        public NetworkGroupInListViewModel(NetworkGroupDto model)
            : base(model)
        { }

        public NetworkGroupInListViewModel(IModelContext<BaseDto> context)
            : base(context)
        { }

        [Column("Identifier", DisplayIndex = 20, IsVisible = false)]
        public string InnerNetworkId
        {
            get
            {
                // Example: network number 10 and inner identifier 255 give "000A 00FF".
                return string.Format("{0:X4} {1:X4}", Network.Proxy.Number, DtoProxy.InnerNetworkIdentifier);
            }
        }

        [Column("NetworkNodes2", DisplayIndex = 60)]
        public int NetworkNodesCount
        {
            get
            {
                RefreshNetworkGroup();
                return networkGroupCount.Value;
            }
        }

        /// <summary>
        /// Overridden only to attach this column setup; the getter returns the base name unchanged.
        /// </summary>
        [Column("name", DisplayIndex = 10, MappedColumnName = "Name", TemplateName = "NetworkGroupNameTemplate", CanFilter = true, CanChangeVisibility = false, IsVisible = true, SortDirection = ColumnSortDirection.Ascending)]
        public override string ObjectName
        {
            get
            {
                return base.ObjectName;
            }
        }

        private void RefreshNetworkGroup()
        {
            // Counts the NetworkNode objects linked to this group by its Id.
            var query = new QueryLinkObject()
            {
                SourceType = DomainModel.NetworkGroup,
                TargetType = DomainModel.NetworkNode | DomainModel.NetworkNode | DomainModel.NetworkNode,
                IsLinked = true,
                SourceId = (int)DtoProxy.Id
            };

            networkGroupCount = ViewModel.service.GetObjectsCountByQuery(query);
        }
    }
}
