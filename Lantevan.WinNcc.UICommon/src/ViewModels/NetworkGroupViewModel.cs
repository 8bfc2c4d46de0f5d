/*
 * Exposes a network group's name and description for editing through a DTO proxy. It supplies
 * network-group error texts and the bound property name to the name validation inherited from
 * NetworkObjectViewModel. The name can be checked for uniqueness against nodes and network groups
 * in the own network, with a message box shown on conflict.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Presenters;
using Lantevan.WinNcc.UICommon.Properties;
using System.ComponentModel;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    [ObjectOperationModel("NewNetworkGroup",ImageName = "imgNetworkGroup", OperationType = OperationType.Add, ObjectType = typeof(NetworkGroupDto))]
    public class NetworkGroupViewModel : NetworkObjectViewModel
    {
        public NetworkGroupViewModel(IModelContext<BaseDto> model)
            : base(model)
        {
            ViewModelTemplate = "NetworkGroupTemplate";
            // Dirty tracking looks only at changes to the DTO properties "Name" and "Description".
            CheckIsDirty = () => ChangedProperties.Any(s => new List<string> {"Name", "Description"}.Contains(s));
        }

        [ContextDependentProperty]
        public string NetworkGroupDescription
        {
            get { return DtoProxy.Description; }
            set { DtoProxy.Description = value; }
        }

        [ContextDependentProperty]
        public string NetworkGroupName
        {
            get { return DtoProxy.Name; }
            set { DtoProxy.Name = value; }
        }

        public override bool CheckNameUniquenessWithNotify()
        {
            var ownNetwork = ViewModel.service.GetOwnNetwork().Id;
            // Uniqueness is checked within the own network, passing this group's id along with the
            // name. On failure a message box is shown and false is returned.
            if (ViewModel.service.IsNodeOrNetworkGroupNameUniqueInNetwork(NetworkGroupName, Context.Value.Id, ownNetwork))
                return true;

            CustomMessageBox.Show(Resources.CannotCreateNodeGroupWithNameBecauseNetworkObjectWithNameAlreadyExists);
            return false;
        }

        protected override string NetworkObjectNameCantBeEmptyMessage
        {
            get { return Resources.NetworkGroupNameCantBeEmpty; }
        }

        protected override string NetworkObjectNameContainsInvalidSymbolsMessage
        {
            get { return Resources.NetworkGroupNameContainsInvalidSymbols; }
        }

        protected override string NetworkObjectNameMaxLengthMessage
        {
            get { return Resources.NetworkGroupNameLengthCantExceed50Symbols; }
        }

        protected override string NetworkObjectNameProperty
        {
            // Matches the NetworkGroupName property declared above.
            get { return "NetworkGroupName"; }
        }

        protected override string ValidateProperty(string columnName)
        {
			// Every column name is handed to ValidateNameProperty.
			return ValidateNameProperty(columnName);
        }
    }
}
