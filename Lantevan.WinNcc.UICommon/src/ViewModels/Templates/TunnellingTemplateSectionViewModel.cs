/*
 * Edits the tunnelling section of an auto-configuration template, which holds a list of IP
 * addresses or ranges and a flag for removing old data. The constructor parses the section's
 * elements into DTOs, wraps each DTO in a TunnelIPRangeViewModel and only then subscribes to
 * collection changes. After that, adding to or removing from TunnelIpRanges is mirrored into the
 * section by the collection handler. Editing takes another path: a copy is edited in a dialog, and
 * on OK the matching section element is found using the item's old values and updated directly.
 * The section is reported dirty once RemoveAllData or TunnelIpRanges has been notified.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Windows;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.ViewModels.Templates
{
    /// <summary>
    /// Модель представления для работы с туннеллированием в шаблонах автонастроек
    /// </summary>
    public class TunnellingTemplateSectionViewModel : TemplateSectionViewModel
    {
        #region •–– Constructors ––
        public TunnellingTemplateSectionViewModel(IModelContext<TemplateSection> context) : base(context)
        {
            ViewModelTemplate = "TunnelingTemplateSection";
            Description = Resources.TunnelledConnectionsSetting;
            // These are the only two property names this class passes to Notify, so any change
            // made here marks the section dirty, while other notified names do not.
            CheckIsDirty = () => ChangedProperties.Any(prop => (new[] { "RemoveAllData", "TunnelIpRanges" }).Contains(prop));

            // Empty or whitespace addresses become null. A malformed address makes IPAddress.Parse
            // throw a FormatException, so construction fails.
            var tunnelDtos = TranslateFromTunnellingSectionTunnelIpRangesDtos(TunnelIpRangeTemplateSection);
            TunnelIpRanges = CreateTunnelIpRangeViewModels(tunnelDtos);
            // The handler is attached after the collection is filled, so the initial items are not
            // added to the section a second time.
            TunnelIpRanges.CollectionChanged += TunnelIpRangesOnCollectionChanged;
        }
        #endregion
        #region •–– Properties ––
        public CommandBase AddCommand
        {
            get
            {
                // The command is created lazily on first access and cached in the field.
                return addCommand ??
                       (addCommand = new DelegateCommand { ExecuteDelegate = AddTunnel });
            }
        }

        public CommandBase EditCommand
        {
            get
            {
                return editCommand ??
                       (editCommand = new DelegateCommand
                       {
                           ExecuteDelegate = EditTunnel,
                           CanExecuteDelegate = o => SelectedIpRangeViewModel != null
                       });
            }
        }

        public bool RemoveAllData
        {
            get { return Context.Value.RemoveOldData; }
            set
            {
                // Notify runs only on a real change, so assigning the same value does not mark the
                // section dirty.
                if (Context.Value.RemoveOldData != value)
                {
                    Context.Value.RemoveOldData = value;
                    Notify("RemoveAllData");
                }
            }
        }

        public CommandBase RemoveCommand
        {
            get
            {
                return removeCommand
                       ?? (removeCommand = new DelegateCommand
                       {
                           ExecuteDelegate = RemoveTunnel,
                           CanExecuteDelegate = o => SelectedIpRangeViewModel != null
                       });
            }
        }

        /// <summary>
        /// This property raises no change notification. The edit and remove commands read it only
        /// inside their CanExecute checks.
        /// </summary>
        public TunnelIPRangeViewModel SelectedIpRangeViewModel { get; set; }

        public TunnelIPRangeSection TunnelIpRangeTemplateSection
        {
            // The as-cast yields null when the context holds some other section type. The
            // constructor reads the section's elements straight away, so this view model needs a
            // TunnelIPRangeSection.
            get { return Context.Value as TunnelIPRangeSection; }
        }

        public ObservableCollection<TunnelIPRangeViewModel> TunnelIpRanges { get; set; }
        #endregion
        #region •–– Methods ––

        private static ObservableCollection<TunnelIPRangeViewModel> CreateTunnelIpRangeViewModels(
            IEnumerable<TunnelIPRangeDto> tunnelDtos)
        {
            return new ObservableCollection<TunnelIPRangeViewModel>(
                tunnelDtos.Select(
                    dto => new TunnelIPRangeViewModel(ContextFactory.GetCopyContext(dto))));
        }

        private static IEnumerable<TunnelIPRangeDto> TranslateFromTunnellingSectionTunnelIpRangesDtos(
            TunnelIPRangeSection section)
        {
            // The Select is lazy. It runs when the ObservableCollection constructor enumerates it,
            // so any parse error surfaces there.
            var res =
                section.TunnelIpRangeElements.Select(
                    element =>
                    new TunnelIPRangeDto
                    {
                        IPLeft =
                            !string.IsNullOrWhiteSpace(element.LeftIp)
                                ? IPAddress.Parse(element.LeftIp)
                                : null,
                        IPRight =
                            !string.IsNullOrWhiteSpace(element.RightIp)
                                ? IPAddress.Parse(element.RightIp)
                                : null
                    });

            return res;
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]

        private void AddTunnel(object obj)
        {
            // The new entry starts from an empty DTO and reaches the list only if the dialog
            // returns true.
            var tunnelDto = new TunnelIPRangeDto();
            var ipRangeViewModel = new TunnelIPRangeViewModel(ContextFactory.GetCopyContext(tunnelDto));
            var dialogModel = new IPRangeDialogModel
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                CanResize = false,
                ShowMaximizeButton = false,
                DialogTitle = Resources.IPAddressOrRange,
                Ranges = TunnelIpRanges.ToArray(),
                OkCommand = { CanExecuteDelegate = o => !ipRangeViewModel.GetValidationErrors().Any() },
                ContextView = ipRangeViewModel,
            };

            ipRangeViewModel.ViewModelTemplate = "IPRangeTemplate";
            if (AddCommand.DialogService.ShowDialog(dialogModel) == true)
            {
                // Adding to the collection fires TunnelIpRangesOnCollectionChanged, which writes
                // the entry into the section; a cancelled dialog leaves the section untouched.
                TunnelIpRanges.Add(ipRangeViewModel);
            }
        }

        private void CopyTunnelIPRangeViewModel(TunnelIPRangeViewModel source, TunnelIPRangeViewModel target)
        {
            // The mode is copied first, and then only the fields of that mode are copied. The
            // target's fields for the other mode keep their previous values.
            target.UseSingleIPAddress = source.UseSingleIPAddress;
            if (!target.UseSingleIPAddress)
            {
                target.IPLeft = source.IPLeft;
                target.IPRight = source.IPRight;
            }
            else
            {
                target.SingleIP = source.SingleIP;
            }
        }
        /// <summary>
        /// Обработчик команды открытия окна редактирования записи
        /// </summary>
        /// <param name="parameter"></param>
        private void EditTunnel(object parameter)
        {
            // Any parameter that is not a TunnelIPRangeViewModel is ignored.
            var source = parameter as TunnelIPRangeViewModel;
            if (source == null)
            {
                return;
            }
            var view = new DialogPageViewModel();
            view.OkCommand.ExecuteDelegate = o =>
            {
                var vm = view.ContextView as DtoObjectViewModel;

                var validationErrors = vm.GetValidationErrors().ToList();
                if (validationErrors.Count == 0)
                {
                    (o as Window).DialogResult = true;
                    return;
                }
                var messageBoxModel = new ValidationErrorMessageBoxViewModel(validationErrors)
                {
                    ShowAdditionalInfo = true
                };
                CustomMessageBox.Show(messageBoxModel, 400);
            };

            var dialogModel = new IPRangeDialogModel
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                CanResize = false,
                ShowMaximizeButton = false,
                DialogTitle = Resources.IPAddressOrRange,
                Ranges = TunnelIpRanges.Except(new[]{source}).ToArray()
            };

            // The dialog edits a separate view model, so cancelling leaves both the source item
            // and the section unchanged.
            var copy = new TunnelIPRangeViewModel(ContextFactory.GetCopyContext(new TunnelIPRangeDto()));
            CopyTunnelIPRangeViewModel(source, copy);

            dialogModel.OkCommand.CanExecuteDelegate = o => !copy.GetValidationErrors().Any();
            dialogModel.ContextView = copy;

            if (EditCommand.DialogService.ShowDialog(dialogModel) == true)
            {
                // The section element must be found before the values are copied back, because the
                // lookup uses the source's old address or range. If no element matches,
                // GetCurrentElement throws and the source stays unchanged.
                var item = GetCurrentElement(source);

                CopyTunnelIPRangeViewModel(copy, source);
                if (source.UseSingleIPAddress)
                {
                    // The element is updated in place because an edit does not change the
                    // collection, so the collection handler is never involved.
                    item.SetTunnel(source.SingleIP);
                }
                else
                {
                    item.SetTunnel(source.IPLeft, source.IPRight);
                }

                // DisplayValue is raised by hand so the row refreshes. Notifying TunnelIpRanges
                // adds it to the changed properties, which marks the section dirty.
                source.RaisePropertyChanged("DisplayValue");
                this.Notify(() => TunnelIpRanges);
            }
        }

        /// <summary>
        /// The lookup goes by single address or by left and right bounds, depending on the item's
        /// mode. When nothing matches, it throws an Exception carrying the TunnelAddressNotFound
        /// text.
        /// </summary>
        private TunnelIpRangeElement GetCurrentElement(TunnelIPRangeViewModel tunnelIpRangeViewModel)
        {
            TunnelIpRangeElement ipExceptionsSection;
            if (tunnelIpRangeViewModel.UseSingleIPAddress)
            {
                ipExceptionsSection = this.TunnelIpRangeTemplateSection.FindIpAddress(tunnelIpRangeViewModel.SingleIP);
            }
            else
            {
                ipExceptionsSection = TunnelIpRangeTemplateSection.FindIpRange(tunnelIpRangeViewModel.IPLeft,
                                                                               tunnelIpRangeViewModel.IPRight);
            }

            if (ipExceptionsSection == null)
            {
                throw new Exception(Resources.TunnelAddressNotFound);
            }
            return ipExceptionsSection;
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]

        private void RemoveTunnel(object obj)
        {
            // The parameter is expected to be a list of selected items, and any other parameter
            // type is silently ignored. Unlike editing, removal can handle several items at once.
            var tunnels = obj as IList;
            if (tunnels != null)
            {
                var messageViewModel = new MessageBoxViewModel
                {
                    ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
                    Message = Resources.SelectedIPAddressesAndRangesWillBeDeleted,
                    ShowAdditionalInfo = false,
                    YesButtonText = Resources.delete2,
                    IsCancelButtonVisible = true,
                    IsNoButtonVisible = false,
                };

                var result = CustomMessageBox.Show(messageViewModel, 400);
                // Only an explicit true proceeds; cancelling or closing the message box (a null or
                // false result) removes nothing.
                if (result != true)
                {
                    return;
                }

                // The items are copied into an array first, so the loop does not enumerate a
                // collection that may change while items are removed.
                foreach (var tunnel in tunnels.OfType<TunnelIPRangeViewModel>().ToArray())
                {
                    // Each Remove raises CollectionChanged, and the handler then deletes the
                    // matching address or range from the section.
                    TunnelIpRanges.Remove(tunnel);
                }
            }
        }

        private void TunnelIpRangesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Only Add and Remove are written to the section. Replace, Move and Reset change
            // nothing in the section, although Notify still runs afterwards.
            switch (notifyCollectionChangedEventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        foreach (var item in notifyCollectionChangedEventArgs.NewItems)
                        {
                            var ipRangeViewModel = item as TunnelIPRangeViewModel;
                            // The item's mode decides whether a single address or a left-to-right
                            // range is written to the section.
                            if (ipRangeViewModel.UseSingleIPAddress)
                            {
                                TunnelIpRangeTemplateSection.AddIpAddress(ipRangeViewModel.SingleIP);
                            }
                            else
                            {
                                TunnelIpRangeTemplateSection.AddIpRange(ipRangeViewModel.IPLeft, ipRangeViewModel.IPRight);
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        foreach (var item in notifyCollectionChangedEventArgs.OldItems)
                        {
                            var ipRangeViewModel = item as TunnelIPRangeViewModel;
                            if (ipRangeViewModel.UseSingleIPAddress)
                            {
                                TunnelIpRangeTemplateSection.RemoveIpAddress(ipRangeViewModel.SingleIP);
                            }
                            else
                            {
                                TunnelIpRangeTemplateSection.RemoveIpRange(ipRangeViewModel.IPLeft, ipRangeViewModel.IPRight);
                            }
                        }
                    }
                    break;
            }
            // This runs after every collection change, so TunnelIpRanges is recorded as changed
            // and CheckIsDirty then reports the section dirty.
            this.Notify(() => TunnelIpRanges);
        }
        #endregion
        #region •–– Data ––

        private CommandBase addCommand;

        private CommandBase editCommand;

        private CommandBase removeCommand;

        #endregion
    }
}
