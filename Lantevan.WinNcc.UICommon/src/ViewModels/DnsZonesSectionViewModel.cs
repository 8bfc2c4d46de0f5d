/*
 * Backs the DNS zones section of a DNS segment editor by mirroring the segment DTO's DnsZones list
 * as an observable collection of zone view models, shown through a sorted, filterable collection
 * view. Add and edit open a dialog seeded with a DnsZoneValidationContext. On OK, the handlers
 * update both the DTO list and the view-model list, remove any zones the dialog reports in
 * ZonesToReplace, and record "DnsZones" as changed so the section counts as dirty. The two lists
 * must stay in step, because edits and deletes find entries by zone name.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    using Commands;
    using Lantevan.WinNcc.Contracts.Dto;
    using ViewModels.DnsSegments;
    using Factories;
    using Dialogs;
    using ViewModels.DnsSegments.DnsZonesValidation;
    using Attributes;
    using Enums;
    using Properties;

    [ObjectOperationModel("DnsZonesPropertiesSectionTitle", ImageName = "imgDnsSegment", ObjectType = typeof(DnsSegmentDto), OperationType = OperationType.Add)]
    public class DnsZonesSectionViewModel : DtoObjectViewModel
    {        
        /// <summary>
        /// Add is refused once the section holds 300 or more zones, so the add command cannot go
        /// past 300; edits do not check this limit.
        /// </summary>
        private const int MaxDnsZonesCount = 300;
        private string filter;

        public DnsZonesSectionViewModel(IModelContext<BaseDto> model)
            : base(model)
        {
            ViewModelTemplate = "DnsZonesSectionTemplate";
            // The section counts as dirty only when "DnsZones" has been recorded in
            // ChangedProperties, which the add, edit and delete handlers do after a change.
            CheckIsDirty = () => ChangedProperties.Any(s => new List<string> { "DnsZones" }.Contains(s));
            InitCommands();
            // InitializeDnsZones sets up the collection view that the Filter setter refreshes, so
            // the view exists once construction ends.
            InitializeDnsZones();            
        }

        public ICommandBase AddDnsZoneCommand { get; protected set; }

        public ICommandBase DeleteDnsZoneCommand { get; protected set; }

        public ICollectionView DnsCollectionView { get; set; }

        public ICommandBase EditDnsZoneCommand { get; protected set; }

        public string Filter
        {
            get
            {
                return this.filter;
            }

            // Each change re-runs DnsZonesFilter over every row and then recomputes the
            // empty-section overlay from the filtered result.
            set
            {
                this.filter = value;
                this.DnsCollectionView.Refresh();
                this.UpdateOverlay();
            }
        }

        public bool IsOverlayTextVisible { get; set; }

        public string OverlayText { get; set; }

        public string SearchPlaceholderText
        {
            get
            {
                return Resources.Search;
            }
        }

        private DnsSegmentDto DnsSegment
        {
            get
            {
                return this.Context.Value as DnsSegmentDto;
            }
        }

        [ContextDependentProperty]
        private ObservableCollection<DnsZoneViewModel> DnsZones { get; set; }

        private bool IsFilterPresents
        {
            get
            {
                return !string.IsNullOrEmpty(this.Filter);
            }
        }

        public override IEnumerable<string> GetValidationErrors()
        {
            // Because this method is an iterator, HasError is updated only when the sequence is
            // enumerated; an empty zone list yields a single required-zone message.
            this.HasError = !this.DnsZones.Any();
            if (this.HasError)
            {
                yield return Resources.DnsZoneRequired;
            }
        }

        protected override void OnContextRefreshed()
        {
            // A refreshed context may hold a different segment, so the collection and its view are
            // rebuilt and the view is announced again to bindings.
            this.InitializeDnsZones();

            this.Notify(() => this.DnsCollectionView);
        }

        private bool CanExecuteDeleteZone(object arg)
        {
            var selectedDnsZones = arg as IList;

            return selectedDnsZones != null && selectedDnsZones.Count > 0;
        }

        /// <summary>
        /// Edit works on exactly one selected zone, while delete accepts any non-empty selection.
        /// </summary>
        private bool CanExecuteEditZone(object arg)
        {
            var selectedDnsZones = arg as IList;

            return selectedDnsZones != null && selectedDnsZones.Count == 1;
        }

        private bool DnsZonesFilter(object item)
        {
            if (string.IsNullOrEmpty(this.Filter))
            {
                return true;
            }

            var currentDnsZone = (DnsZoneViewModel)item;
            // Matching is a case-insensitive substring test: filter "corp" keeps
            // "mail.CORP.local", because the two become "CORP" and "MAIL.CORP.LOCAL" after
            // upper-casing.
            return currentDnsZone.Value.ToUpper().Contains(this.Filter.ToUpper());
        }

        private void ExecuteAddZone(object obj)
        {
            if (DnsZones.Count >= MaxDnsZonesCount)
            {
                CustomMessageBox.Show(Resources.DnsZonesMaxCountExceeded);
                return;
            }

            var dnsZone = ModelsFactory.Create<DnsZoneDto>();
            var viewModel = new DnsZoneViewModel(ContextFactory.GetCopyContext(dnsZone))
            {
                ViewModelTemplate = "DnsZoneTemplate"
            };

            // The validation context gets the segment's own current zone list, which includes
            // every existing zone, together with the segment id used for the intersection check.
            var context = new DnsZoneValidationContext
            {
                AddOrEditDnsZone = dnsZone,
                OtherSegmentDnsZones = DnsSegment.DnsZones,
                DnsSegmentId = this.DnsSegment.Id,
                ClientService = ViewModel.service
            };

            var dialogViewModel = new DnsZoneDialogViewModel(context)
            {
                CanResize = false,
                ShowMaximizeButton = false,
                SizeToContent = SizeToContent.WidthAndHeight,
                DialogTitle = Resources.DnsZone
            };

            // OK stays disabled while the zone view model reports any validation error.
            dialogViewModel.OkCommand.CanExecuteDelegate = o => !viewModel.GetValidationErrors().Any();
            dialogViewModel.ContextView = viewModel;
            if (this.AddDnsZoneCommand.DialogService.ShowDialog(dialogViewModel) ?? false)
            {
                // The new DTO joins the segment only when the dialog returns true; cancelling or
                // closing leaves both lists untouched.
                DnsSegment.DnsZones.Add(dnsZone);
                DnsZones.Add(viewModel);

                // удаляем те, с которыми был conflict
                this.RemoveDnsZones(dialogViewModel.ZonesToReplace);

                if (!this.ChangedProperties.Contains("DnsZones"))
                {
                    this.ChangedProperties.Add("DnsZones");
                }

                this.Notify(() => this.DnsCollectionView);
                this.UpdateOverlay();
            }
        }

        private void ExecuteDeleteZone(object obj)
        {
            // The selection is copied first, so that removals from DnsZones, which can change the
            // passed-in selection list, do not disturb the loop.
            var selectedDnsZones = (obj as IList).OfType<DnsZoneViewModel>().ToArray();
            var currentSegment = DnsSegment;

            if (CustomMessageBox.Show(Resources.RemoveSelectedDnsZones, Resources.RemovingConfirmation, MessageBoxButton.YesNo) ?? false)
            {
                var dnsZones = DnsZones;
                foreach (var selectedModel in selectedDnsZones)
                {
                    // DTO entries are removed by name, so every zone with that name is removed,
                    // not just one instance.
                    currentSegment.DnsZones.RemoveAll(zone => zone.Name == selectedModel.Value);
                    dnsZones.Remove(selectedModel);
                }

                DnsZones = dnsZones;
                this.Notify(() => this.DnsCollectionView);
                this.UpdateOverlay();

                if (!this.ChangedProperties.Contains("DnsZones"))
                {
                    this.ChangedProperties.Add("DnsZones");
                }
            }
        }

        private void ExecuteEditZone(object obj)
        {
            var list = obj as IList;
            var model = list[0] as DnsZoneViewModel;
            var selectedZone = model.Context.Value as DnsZoneDto;
            // The dialog edits a separate DTO built from the selected zone's fields, so cancelling
            // leaves the selected zone unchanged.
            var dnsZone = new DnsZoneDto
            {
                Name = selectedZone.Name,
                ActionType = selectedZone.ActionType,
                ChangeStamp = selectedZone.ChangeStamp,
                Id = selectedZone.Id
            };

            // The zone being edited is dropped from a copy of the segment's list, so the dialog's
            // context holds only the other zones.
            var otherDnsZones = DnsSegment.DnsZones.ToList();
            otherDnsZones.Remove(selectedZone);

            var context = new DnsZoneValidationContext
            {
                AddOrEditDnsZone = dnsZone,
                OtherSegmentDnsZones = otherDnsZones,
                DnsSegmentId = this.DnsSegment.Id,
                ClientService = ViewModel.service
            };

            var dialogViewModel = new DnsZoneDialogViewModel(context)
            {
                CanResize = false,
                ShowMaximizeButton = false,
                SizeToContent = SizeToContent.WidthAndHeight,
                DialogTitle = Resources.DnsZone
            };

            var viewModel = new DnsZoneViewModel(ContextFactory.GetCopyContext(dnsZone))
            {
                ViewModelTemplate = "DnsZoneTemplate"
            };

            dialogViewModel.ContextView = viewModel;
            if (this.EditDnsZoneCommand.DialogService.ShowDialog(dialogViewModel) ?? false)
            {
                var value = (dialogViewModel.ContextView as DnsZoneViewModel).Value;
                // The DTO and its row are both found by the old name held in model.Value and
                // renamed to the value entered in the dialog.
                this.DnsSegment.DnsZones.FirstOrDefault(zone => zone.Name == model.Value).Name = value;
                this.DnsZones.FirstOrDefault(zone => zone.Value == model.Value).Value = value;

                // удаляем те, с которыми был conflict
                this.RemoveDnsZones(dialogViewModel.ZonesToReplace);

                if (!this.ChangedProperties.Contains("DnsZones"))
                {
                    this.ChangedProperties.Add("DnsZones");
                }

                this.Notify(() => this.DnsCollectionView);
                this.UpdateOverlay();
            }
        }

        private void InitCommands()
        {
            this.AddDnsZoneCommand = new DelegateCommand { ExecuteDelegate = ExecuteAddZone };
            this.EditDnsZoneCommand = new DelegateCommand { ExecuteDelegate = ExecuteEditZone, CanExecuteDelegate = CanExecuteEditZone };
            this.DeleteDnsZoneCommand = new DelegateCommand { ExecuteDelegate = ExecuteDeleteZone, CanExecuteDelegate = CanExecuteDeleteZone };
        }

        private void InitializeDnsZones()
        {
            var currentDnsSegment = this.DnsSegment;

            // Each DTO in the segment gets its own row view model, and the collection is built
            // anew on every call.
            DnsZones = new ObservableCollection<DnsZoneViewModel>(currentDnsSegment.DnsZones.Select(zone => new DnsZoneViewModel(zone)));

            // GetDefaultView returns the view WPF shares for this collection instance, so sorting
            // and filtering must be attached again whenever the collection is replaced.
            this.DnsCollectionView = CollectionViewSource.GetDefaultView(this.DnsZones);
            this.DnsCollectionView.SortDescriptions.Add(new SortDescription("Value", ListSortDirection.Ascending));
            this.DnsCollectionView.Filter = DnsZonesFilter;
            this.UpdateOverlay();
        }

        private void RemoveDnsZones(List<DnsZoneDto> zonesToReplace)
        {
            foreach (DnsZoneDto dnsZoneToRemove in zonesToReplace)
            {
                // Rows are matched to the zones to replace by DTO name, while the DTO itself is
                // removed from the segment list by reference.
                var useModel = this.DnsZones.First(x => x.DtoProxy.Name == dnsZoneToRemove.Name);
                this.DnsZones.Remove(useModel);
                this.DnsSegment.DnsZones.Remove(dnsZoneToRemove);
            }
        }

        private void UpdateOverlay()
        {
            // The overlay text depends on whether a filter is active, and the overlay shows
            // whenever the filtered view has no rows, for example when the filter matches nothing.
            this.OverlayText = this.IsFilterPresents ? Resources.ThisSectionIsEmpty : Resources.ThisSectionIsEmpty2;
            this.IsOverlayTextVisible = this.DnsCollectionView.IsEmpty;
            this.Notify(() => this.OverlayText);
            this.Notify(() => this.IsOverlayTextVisible);
        }
    }
}
