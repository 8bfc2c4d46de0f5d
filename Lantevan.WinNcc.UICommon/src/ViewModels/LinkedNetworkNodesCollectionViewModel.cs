/*
 * Sets up the columns of a collection of network nodes linked to a given object. The collection is
 * built on a network-selection collection base that receives the model context and null.
 * SetColumns walks the column set once and changes columns by name. The node name gets a dedicated
 * template, and three state and network columns are hidden for good. Description is hidden and
 * moved to the end, with NetworkAddress shown just before it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling;
using Lantevan.WinNcc.EventHandling.Client;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Коллекция сетевых объектов
    /// </summary>
    public class LinkedNetworkNodesCollectionViewModel :
        CollectionViewModelWithNetworkSelection<NetworkNodeDto, QueryLinkObject>
    {
        public LinkedNetworkNodesCollectionViewModel(IModelContext<BaseDto> model)
            : base(model, null)
        {
        }

        protected override void SetColumns(ColumnModelCollection columnCollection)
        {
            foreach (var column in columnCollection)
            {
                if (column.Name == "Name")
                {
                    column.TemplateName = "NodeNameInUserDetailsTemplate";
                }

                // These three columns are hidden and locked: the user cannot switch them back on,
                // and they do not appear in the column context menu.
                if (new[]
                        {"ReadableSummaryKeyInfoState", "ReadableLastStateChange", "NetworkName"}
                        .Contains(column.Name))
                {
                    column.IsVisible = false;
                    column.CanChangeVisibility = false;
                    column.ShowInContextMenu = false;
                }
                // The display indexes of 100 for Description and 99 for NetworkAddress put both
                // after the other columns, with the address first. Description starts hidden but
                // can still be shown.
                if (column.Name.Equals("Description"))
                {
                    column.IsVisible = false;
                    column.DisplayIndex = 100;
                }
                if (column.Name.Equals("NetworkAddress"))
                {
                    column.IsVisible = true;
                    column.ShowInContextMenu = true;
                    column.DisplayIndex = 99;
                }
                if (SetColumnsDelegate != null)
                {
                    SetColumnsDelegate.Invoke(columns);
                }
            }
        }
    }
}
