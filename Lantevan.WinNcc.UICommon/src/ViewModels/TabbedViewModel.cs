/*
 * Base class for property editors split into child pages. It gathers validation errors and dirty
 * state from all children, drives saving through them and keeps a status line. Saving first checks
 * a global interface lock and then finds the first dirty child. Every child then prepares to save,
 * the overridable CanSave hook is consulted, and the save is delegated to that child. Selecting a
 * child page updates the help topic and clears the checked items of collection pages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Microsoft.Practices.EnterpriseLibrary.Common.Utility;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class TabbedViewModel : DtoObjectViewModel
    {
        private string statusString = String.Empty;

        public TabbedViewModel(IModelContext<BaseDto> model)
            : base(model)
        {
        }

        public string StatusString
        {
            get { return statusString; }
            set
            {
                statusString = value;
                Notify("StatusString");
            }
        }

        public DataTemplate StatusStringTemplate { get { return ResourceHelper.GetResource<DataTemplate>("DefaultStatusStringTemplate"); } }
        public virtual bool ShowNavigation { get { return true; } }
        public virtual String SettingsFileKey { get { return String.Empty; } }
        public IViewModel SelectedPage { get; set; }

        public override IEnumerable<string> GetValidationErrors()
        {
            return Children.SelectMany(model => model.GetValidationErrors()).ToList();
        }

        /// <summary>
        /// Example: with children A (clean) and B (dirty), every child runs PrepareToSave, then
        /// CanSave decides whether B.SaveData runs. A false CanSave returns a failed result, and
        /// when no child is dirty the method returns success without saving anything.
        /// </summary>
        public override SaveDataResult SaveData()
        {
            if (!GlobalParams.IsInterfaceBlocked)
            {
                foreach (var viewModel in Children)
                {
                    if (viewModel.IsDirty)
                    {
                        Children.ForEach(x => x.PrepareToSave());
                        return CanSave() ? viewModel.SaveData() : new SaveDataResult(false);
                    }
                }
                return new SaveDataResult(true);
            }

            // While the interface is blocked, the save always fails. The blocked message box
            // appears only if some child holds unsaved changes.
            if (Children.Any(c => c.IsDirty)) CustomMessageBox.Show(new BlockedUIMessageBoxViewModel(GlobalParams.BlockType), 400d);
            return new SaveDataResult(false);
        }

        protected override void OnChildPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var childView = sender as ViewModel;
            if (childView != null && propertyChangedEventArgs.PropertyName == "IsSelected")
            {
                HelpTopicIdentifier = childView.HelpTopicIdentifier;
            }

            var collectionVM = sender as ICollectionViewModel;
            if (collectionVM != null && propertyChangedEventArgs.PropertyName == "IsSelected")
            {
                collectionVM.ClearCheckedItems();
            }
        }

        /// <summary>
        /// Child queries are refreshed only once the context actually carries a value.
        /// </summary>
        protected override void OnContextRefreshed()
        {
            if (Context.Value != null)
            {
                RefreshChildQueries();
            }
        }

        protected virtual void RefreshChildQueries()
        {
        }

        /// <summary>
        /// Returning false cancels SaveData after the children have prepared but before anything is
        /// saved.
        /// </summary>
        public virtual Boolean CanSave()
        {
            return true;
        }

        public virtual Boolean HasChanges()
        {
            return Children.Any(vm => vm.IsDirty);
        }
    }
}
