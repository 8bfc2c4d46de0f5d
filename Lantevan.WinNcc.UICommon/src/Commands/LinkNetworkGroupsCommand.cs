/*
 * Links one network group to other network groups through the CreateLinkCommand flow, using a
 * fixed NetworkGroupsLink cross type. It offers only groups whose InnerNetworkIdentifier is not 0,
 * hides network selection in the chooser, and sends just the ids of the selected groups to the
 * service.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class LinkNetworkGroupsCommand : CreateLinkCommand<NetworkGroupDto, NetworkGroupDto>
    {
        protected override bool ShowBusyWindow
        {
            get { return false; }
        }

        protected override System.Guid CreateLinksCore(NetworkGroupDto model,
            IOptionalParametersView optionalParametersView, List<NetworkObjectDto> res)
        {
            // Only the ids of the selected objects are sent; optional parameters are ignored even
            // when the view provides them.
            return Service.CreateLinksBetweenNetworkGroups(model.Id, res.Select(x => x.Id).ToList());
        }

        protected override ChooseObjectsViewModel<NetworkGroupDto, QueryLinkObject> CreateNetworkNodesView(NetworkGroupDto model,
            QueryLinkObject query)
        {
            var view = base.CreateNetworkNodesView(model, query);
            // With OverrideViewReadOnly left true, ExecuteCommand later replaces this value with
            // the command's ReadOnly.
            view.ReadOnly = true;
            view.IsNetworkSelectionEnabled = false;
            return view;
        }

        protected override QueryLinkObject CreateQueryLinkObject(NetworkGroupDto tmpModel, NetworkGroupDto target, NetworkGroupDto model)
        {
            var query = base.CreateQueryLinkObject(tmpModel, target, model);
            // Groups with InnerNetworkIdentifier 0 are filtered out of the chooser.
            query.Filters.SetProperty("InnerNetworkIdentifier",
                                     0,
                                     FilterOperator.NotEquals);
            return query;
        }

        protected override CrossType? GetLinkAssociationType(DomainModel first, DomainModel second)
        {
            return CrossType.NetworkGroupsLink;
        }

        protected override void SetColumnsFunc(ColumnModelCollection columns) {
            base.SetColumnsFunc(columns);
            // SingleOrDefault throws if more than one column is named ObjectName; with none,
            // nothing changes.
            var column = columns.SingleOrDefault(x => x.Name == "ObjectName");
            if (column != null) column.TemplateName = "NodeNameTemplate";
        }
    }
}
