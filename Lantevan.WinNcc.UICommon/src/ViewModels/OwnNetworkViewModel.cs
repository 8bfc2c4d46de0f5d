/*
 * Backs the view of the own network: it holds two child collections, one for applied tasks (roles)
 * and one for node templates, and exposes summaries built from the license.
 * UpdateLicenseDependentProperties does the central refresh. It reloads the visible applied tasks
 * and their Role-to-Id map, fetches the license, updates network statistics, rebuilds the Id
 * filter of the applied-task collection and raises change notifications. It runs when the view
 * becomes selected, on domain events that touch tasks, license, registrations or network, and when
 * model-component processing completes. Events about workstations, addresses, endpoints, templates
 * or nodes only update the statistics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class OwnNetworkViewModel : NetworkViewModel
    {
        public OwnNetworkViewModel(NetworkDto model)
            : base(model)
        {
            ViewModelTemplate = "OwnNetworkRightTemplate";
            HelpTopicIdentifier = "My_Network_View.htm";

            // Applied tasks are set up before templates, and IsSelected is set last. The selection
            // handler in this class refreshes appliedTasks, so both child collections must exist
            // by then.
            InitAppliedTasks("CommandCollectionTemplate");
            InitTemplates();
            IsSelected = true;
        }

        public QueryCollectionViewModel<AppliedTaskDto, QueryObject> AppliedTasks
        {
            get { return appliedTasks; }
        }

        public IEnumerable AppliedTasksLicenses
        {
            get
            {
                // Inner joins: a visible task appears only if a license entry matches both its
                // code and its license object attributes, and a registration count exists for its
                // Id. Entries with MaxInstallations of zero are then dropped.
                return 
                    from appTask in visibleAppliedTasks
                    join licenseItem in License.LicenseInfo.ApplicationTaskRegistration.RoleLicenseCount
                        on new { Code = appTask.Code, Attributes = appTask.GetLicenseObjectAttributes() }
                        equals new { Code = licenseItem.AppliedTaskNumber, Attributes = licenseItem.LicenseObjectAttributes }
                    join reg in NetworkStatistics.AppliedTaskRegistrationsCount
                        on appTask.Id equals reg.Key
                        where licenseItem.MaxInstallations > 0
                    let summary = appTask.GetLicenseObjectAttributes().GetSummary()
                    select new
                    {
                        Max = licenseItem.MaxInstallations,
                        Name = appTask.Name,
                        Summary = summary,
                        HasSummary = !string.IsNullOrEmpty(summary),
                        AlreadyInstalled = reg.Value,
                        IsMax = appTask.IsValid && reg.Value <= licenseItem.MaxInstallations && !appTask.IsExpiringSoon,
                        Count = licenseItem.IsUnlimited ? reg.Value.ToString() : string.Format(Resources.UsingCount, reg.Value, licenseItem.MaxInstallations)
                    };
            }
        }

        public IEnumerable AppliedTasksWithoutLicenses
        {
            get
            {
                // Left join over tasks whose code is not licensed: registrations.DefaultIfEmpty
                // keeps tasks that have no registration entry, pairing them with the default
                // element.
                return
                    from appTask in visibleAppliedTasks
                    where appTask.Code.IsNotLicensed(License.LicenseInfo)
                    join reg in NetworkStatistics.AppliedTaskRegistrationsCount on appTask.Id equals reg.Key
                        into registrations
                    from emptyRegistration in registrations.DefaultIfEmpty()
                    select new
                               {
                                   AppTaskName = appTask.Name,
                                   AlreadyInstalled = emptyRegistration.Value
                               };
            }
        }

        public string DependentNetworks
        {
            get
            {
                if (HasDependentNetworks)
                {
                    // Sorted ascending and joined with ", ", so numbers {7, 3} become "3, 7".
                    // Returns an empty string when there are none.
                    var dependentNetworkNumbers = License.LicenseInfo.NetworkInformation.DependentNetworksNumbers.OrderBy(number => number);
                    return string.Join(", ", dependentNetworkNumbers);
                }
                return string.Empty;
            }
        }

        public bool HasDependentNetworks
        {
            get { return License.LicenseInfo.NetworkInformation.DependentNetworksNumbers.Count > 0; }
        }

        public LicenseDto License
        {
            get { return license; }
        }

        public QueryCollectionViewModel<TemplateContainerDto, QueryObject> Templates
        {
            get { return templates; }
        }

        public DateTime? TerminationDate
        {
            get { return License.LicenseInfo.LicenseProperties.TerminationDate; }
        }

        protected override void IsSelectedChanged(bool isSelected)
        {
            if (isSelected)
            {
                UpdateLicenseDependentProperties(true);
            }
        }

        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // While the view is not selected, only batches that include a License event are
            // processed further.
            if (!IsSelected && !HasEventForDomainModels(args, DomainModel.License))
            {
                return;
            }

            // Any change to applied tasks, license, task registrations or the network can change
            // which tasks are shown and how they are counted, so a full refresh runs.
            if (HasEventForDomainModels(args,
                                        DomainModel.AppliedTask,
                                        DomainModel.License,
                                        DomainModel.AppliedTaskRegistration,
                                        DomainModel.Network))
            {
                UpdateLicenseDependentProperties(true);
            }

            var domainModelsForUpdateStatistics = new[]
                                                      {
                                                          DomainModel.Workstation,
                                                          DomainModel.OwnIPAddress,
                                                          DomainModel.Endpoint,
                                                          DomainModel.Workstation,
                                                          DomainModel.TemplateContainer,
                                                          DomainModel.NetworkNode
                                                      };

            // Changes to these entity types only affect the counts in NetworkStatistics, so only
            // the statistics are updated.
            if (args.EventsData.OfType<BaseCompositeEvent>().Any(compositeEvent => domainModelsForUpdateStatistics.Contains(compositeEvent.EntityType)))
            {
                UpdateNetworkStatistics();
            }

            IEnumerable<CompositeObjectEventData> compositeObjectEvents = args.EventsData.OfType<CompositeObjectEventData>();

            // Statistics are also updated when a batch links objects to the network and also
            // creates or deletes a network node. A batch that only modifies nodes does not trigger
            // this.
            if (args.EventsData.OfType<CompositeAssociationEventData>().Any(associationEventData => associationEventData.AssociationType == AssociationType.NetworkWithNetworkObject))
            {
                if (compositeObjectEvents.Any(compositeObjectEventData => compositeObjectEventData.EntityType == DomainModel.NetworkNode &&
                                                                          compositeObjectEventData.EventType != DomainEventType.Modified))
                {
                    UpdateNetworkStatistics();
                }
            }
        }

        protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
            // When model-component processing finishes, license and task data may have changed, so
            // everything is reloaded.
            if (args.OperationType == LongRunningOperationType.ProcessingModelComponents &&
                args.WorkState == WorkState.WorkCompleted)
            {
                UpdateLicenseDependentProperties(true);
            }
        }

        /// <summary>
        /// Maps each license entry with MaxInstallations above zero to the Id of the visible task
        /// with the same code and attributes. Entries with no matching visible task are skipped.
        /// Relies on visibleAppliedTasksIds having been built by RefreshAllAppliedTasks.
        /// </summary>
        private List<int> GetTasksHavingLicenses()
        {
            var tasksHavingLicense = new List<int>();
            foreach (RoleLicenseInfo licenseItem in License.LicenseInfo.ApplicationTaskRegistration.RoleLicenseCount.Where(x => x.MaxInstallations > 0))
            {
                var key = new Role(licenseItem.AppliedTaskNumber, licenseItem.LicenseObjectAttributes);
                if (visibleAppliedTasksIds.ContainsKey(key))
                {
                    tasksHavingLicense.Add(visibleAppliedTasksIds[key]);
                }
            }
            return tasksHavingLicense;
        }

        private bool HasEventForDomainModels(VipNetEventArgs args, params DomainModel[] domainModels)
        {
            // True if any composite event in the batch concerns one of the given entity types.
            // With no types given it is always false.
            return args.EventsData.OfType<BaseCompositeEvent>().Any(compositeEvent => domainModels.Contains(compositeEvent.EntityType));
        }

        private void InitAppliedTasks(string name)
        {
            // The field must be assigned here first, because the actions below read it back
            // through the AppliedTasks property.
            appliedTasks = new CountedCollectionViewModel<AppliedTaskDto, QueryObject>(Context);
            appliedTasks.AddDataLoader(new AppliedTaskDataLoader<QueryObject>());
            appliedTasks.ShowItemsContextMenu = true;
            appliedTasks.RestoreSelectionAfterUpdate = false;
            appliedTasks.Name = Resources.Roles;
            appliedTasks.ViewModelTemplate = name;
            appliedTasks.FilterByViewModel = true;
            appliedTasks.Icon = ResourceHelper.GetResource<ImageSource>("imgTasks");
            // Enter and a left double-click both open the selected task for editing.
            appliedTasks.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Enter),
                                                                new EditObjectCommand<AppliedTaskDto>(),
                                                                AppliedTasks,
                                                                string.Empty));
            appliedTasks.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick),
                                                                new EditObjectCommand<AppliedTaskDto>(),
                                                                AppliedTasks,
                                                                string.Empty));
            // Copied into a new list, so later changes to this collection's commands do not alter
            // the shared list.
            appliedTasks.Commands = new List<ICommand>(UICommandManager.AppliedTasksCommands);
            // Runs when the columns are set up. It shows the Name column first with its own
            // template, and makes the registered-node count column visible and user-toggleable.
            appliedTasks.SetColumnsDelegate = columnModelCollection =>
                                                  {
                                                      foreach (GridColumnModel item in AppliedTasks.Columns)
                                                      {
                                                          if (item.Name.Equals("Name"))
                                                          {
                                                              item.TemplateName = "TaskNameTemplate";
                                                              item.DisplayIndex = 0;
                                                          }
                                                          if (item.Name.Equals("NumberOfRegisteredNodes"))
                                                          {
                                                              item.IsVisible = true;
                                                              item.ShowInContextMenu = true;
                                                              item.CanChangeVisibility = true;
                                                          }
                                                      }
                                                  };
            appliedTasks.SelectionMode = DataGridSelectionMode.Single;
            appliedTasks.HelpTopicIdentifier = "Host_Roles.htm";
            AddChildView(appliedTasks);
        }

        private void InitTemplates()
        {
            templates = new CountedCollectionViewModel<TemplateContainerDto, QueryObject>(Context);
            // The query is set and loaded at once. Unlike applied tasks, templates keep this
            // unfiltered query.
            templates.QueryOfDefaultDataLoader = new QueryObject(DomainModel.TemplateContainer, false, false);
            Templates.Refresh();
            templates.Name = Resources.NetworkNodeTemplates;
            templates.ViewModelTemplate = "CommandCollectionTemplate";
            templates.Icon = ResourceHelper.GetResource<ImageSource>("imgTemplate");
            // Extended selection lets several templates be selected at once, unlike the
            // single-selection task grid.
            templates.SelectionMode = DataGridSelectionMode.Extended;
            templates.ShowItemsContextMenu = true;
            templates.Commands = new List<ICommand>(UICommandManager.TemplateCommands);
            templates.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Enter),
                                                             new EditObjectCommand<TemplateContainerDto>(),
                                                             Templates,
                                                             string.Empty));
            templates.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick),
                                                             new EditObjectCommand<TemplateContainerDto>(),
                                                             Templates,
                                                             string.Empty));
            templates.HelpTopicIdentifier = "Working_with_Host_Templates.htm";
            AddChildView(templates);
        }

        private void RefreshAllAppliedTasks()
        {
            // Loads all applied tasks shallowly and keeps only those visible to the client.
            // ToDictionary throws if two visible tasks share the same Role.
            var query = new QueryObject(DomainModel.AppliedTask, false, false) { IsDeepLoad = false };
            IEnumerable<AppliedTaskDto> allAppTasks = ViewModel.service.GetEntityObjectsByQuery(query).OfType<AppliedTaskDto>();
            visibleAppliedTasks = allAppTasks.Where(x => x.IsVisibleForClient);
            visibleAppliedTasksIds =
                visibleAppliedTasks.ToDictionary(x => new Role(x.Code, x.GetLicenseObjectAttributes()), x => x.Id);
        }

        private void RefreshApliedTasksDataLoader()
        {
            var query = new QueryObject(DomainModel.AppliedTask, false, false) {IsDeepLoad = false};

            // Without a license no Id filter is added, so the query is left unrestricted.
            if (License != null)
            {
                var allAppliedTaskIds = visibleAppliedTasks.Select(x => x.Id).ToList();
                var tasksHavingLicenses = GetTasksHavingLicenses();
                // Only tasks with at least one registration that are also visible are kept.
                var tasksHavingRegistration = NetworkStatistics.AppliedTaskRegistrationsCount.Where(x => x.Value > 0).Select(x => x.Key).Intersect(allAppliedTaskIds).ToList();
                var tasksShouldBeLicensed = visibleAppliedTasks.Where(item => !item.Code.IsLicensed(License.LicenseInfo)).Select(item => item.Id).ToList();
                // Shown tasks are those registered, licensed or with unlicensed codes, minus any
                // GrantingAccessToAddress task. Example: registered {1,2}, licensed {2,3},
                // unlicensed {4}, with task 1 being GrantingAccessToAddress, gives {2,3,4}.
                var taskIdsToDisplay =  tasksHavingRegistration.Union(tasksHavingLicenses).Union(tasksShouldBeLicensed).Except(
                    visibleAppliedTasks.Where(item => item.Code == AppliedTaskNumber.GrantingAccessToAddress).Select(x => x.Id)).
                    ToArray();
                query.Filters.AddProperty("Id", taskIdsToDisplay, FilterOperator.In);
            }

            appliedTasks.QueryOfDefaultDataLoader = query;
            appliedTasks.Refresh();
        }

        private void RefreshLicense()
        {
            license = ViewModel.service.GetOwnLicense();
        }

        private void UpdateLicenseDependentProperties(bool needsAppliedTasksRefresh)
        {
            // Order matters: the data loader filter and the projections read visibleAppliedTasks,
            // the license and NetworkStatistics, so all three are reloaded before the filter is
            // rebuilt and notifications are raised.
            RefreshAllAppliedTasks();
            RefreshLicense();
            UpdateNetworkStatistics();
            if (needsAppliedTasksRefresh)
            {
                RefreshApliedTasksDataLoader();
            }
            Notify(() => License);
            Notify(() => AppliedTasksLicenses);
            Notify(() => AppliedTasksWithoutLicenses);
        }

        private CountedCollectionViewModel<AppliedTaskDto, QueryObject> appliedTasks;
        private LicenseDto license;
        private QueryCollectionViewModel<TemplateContainerDto, QueryObject> templates;
        /// <summary>
        /// Null until RefreshAllAppliedTasks first runs. The license projections and the filter
        /// builder read it and the Id map below.
        /// </summary>
        private IEnumerable<AppliedTaskDto> visibleAppliedTasks;
        private Dictionary<Role, int> visibleAppliedTasksIds;

        /// <summary>
        /// Value key pairing a task code with its license object attributes. It is used to match
        /// license entries to visible tasks.
        /// </summary>
        private struct Role : IEquatable<Role>
        {
            public Role(AppliedTaskNumber taskNumber, LicenseObjectAttributes attributes)
            {
                this.taskNumber = taskNumber;
                this.attributes = attributes;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }
                // A boxed Role is never null, so a null argument returns false. Any other type
                // also returns false.
                return obj is Role && Equals((Role)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Unchecked lets the multiplication wrap on overflow. For example, a task
                    // number of 2 with null attributes hashes to 794.
                    return ((int)taskNumber * 397) ^ (attributes != null ? attributes.GetHashCode() : 0);
                }
            }

            public bool Equals(Role other)
            {
                // Attributes are compared with the == operator, which is the same comparison that
                // decides dictionary matches in visibleAppliedTasksIds.
                return taskNumber == other.taskNumber && attributes == other.attributes;
            }

            private readonly LicenseObjectAttributes attributes;
            private readonly AppliedTaskNumber taskNumber;
        }
    }
}
