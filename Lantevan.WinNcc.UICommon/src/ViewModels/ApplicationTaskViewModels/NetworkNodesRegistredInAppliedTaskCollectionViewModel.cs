/*
 * Sets up the list of network nodes shown for one applied task. The constructor fills in the
 * captions, replaces the computed settings hash with a fixed string, stores the rules for which
 * columns are visible and how they look, and attaches a loader built from the default query and
 * the task id. The column rules are stored as a delegate for the base view model rather than
 * applied in the constructor.
 */
using System.ComponentModel;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels
{
    /// <summary>
    /// Класс, бизнес-логика для формы отображения списка сетевых узлов, зарегистрированных в роли.
    /// </summary>
    public class NetworkNodesRegistredInAppliedTaskCollectionViewModel : QueryCollectionViewModel<NetworkNodeDto, QueryObject>
    {
        #region .Ctors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="NetworkNodesRegistredInAppliedTaskCollectionViewModel"/>.
        /// </summary>
        public NetworkNodesRegistredInAppliedTaskCollectionViewModel(IModelContext<BaseDto> context, int appliedTaskId)
            : base(context)
        {
            Name = Resources.NetworkNodes2;
            Description = Resources.NetworkNodesRegisteredInRole;
            GroupName = Resources.General;

            UseHasError = false;
            // GetHash returns this fixed string whenever the delegate is set, so every instance of
            // this list shares one settings key instead of a SHA-256 value computed from the
            // context type, target type and ReadOnly.
            GetHashStringDelegate = () =>
                                    @"93A8D9AC-A7FB-4BFD-A303-415409968568";
            SetColumnsDelegate = columns =>
                                 {
                                     // Only columns named here are shown; any other column is
                                     // hidden, locked so the user cannot show it again, and left
                                     // out of the context menu.
                                     var showingColumns = new[]
                                                          {
                                                              "ObjectName",
                                                              "ObjectDescription",
                                                              "NetworkAddress",
                                                              "NodeType",
                                                              "InnerNetworkId"
                                                          };
                                     foreach (var col in Columns)
                                     {
                                         if (showingColumns.Contains(col.Name))
                                         {
                                             // Node type cells get the named display template.
                                             if (col.Name == "NodeType")
                                             {
                                                 col.TemplateName = "NccNodeTypeTemplate";
                                             }
                                             // The default sort is by object name, ascending.
                                             if (col.Name == "ObjectName")
                                             {
                                                 col.SortDirection = ListSortDirection.Ascending;

                                             }
                                             col.IsVisible = true;
                                         }
                                         else if (col.Name == "ObjectDescription")
                                         {
                                             col.CanChangeVisibility = true;
                                             col.IsVisible = false;
                                         }
                                         else
                                         {
                                             col.CanChangeVisibility = false;
                                             col.IsVisible = false;
                                             col.ShowInContextMenu = false;
                                         }


                                     }
                                 };
            HelpTopicIdentifier = "Host_Roles.htm";
            // The loader is built from the current default query plus the task id, so the task id
            // goes with the query into loading.
            AddDataLoader(new NetworkNodesRegistredInAppliedTaskDataLoader(QueryOfDefaultDataLoader, appliedTaskId));
        }

        #endregion
    }
}
