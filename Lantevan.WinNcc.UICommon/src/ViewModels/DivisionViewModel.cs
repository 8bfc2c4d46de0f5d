/*
 * Exposes a division's name and description for editing through a DTO proxy. It supplies
 * division-specific error texts and the bound property name to the name validation inherited from
 * NetworkObjectViewModel. The name can be checked for uniqueness among users and divisions in the
 * own network, with a message box shown on conflict. Incoming events that register users in this
 * division raise a change notification for RegisteredUsersCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Presenters;
using System.ComponentModel;
using System.Windows.Controls;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.EventHandling.Client;
using Lantevan.WinNcc.UICommon.Enums;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    [ObjectOperationModel("NewDivision", ImageName = "imgNetworkUsersGroup", ObjectType = typeof(DivisionDto))]
    public class DivisionViewModel : NetworkObjectViewModel
    {
        public DivisionViewModel(IModelContext<BaseDto> model)
            : base(model)
        {
            ViewModelTemplate = "DivisionTemplate";
            // The object counts as dirty only when the changed-properties list contains the DTO
            // names "Name" or "Description". Changes to any other property do not mark it dirty.
            CheckIsDirty = () => ChangedProperties.Any(s => new List<string> { "Name", "Description" }.Contains(s));      
        }

        [ContextDependentProperty]
        public string DivisionDescription
        {
            get { return DtoProxy.Description; }
            set { DtoProxy.Description = value; }
        }

        [ContextDependentProperty]
        public string DivisionName
        {
            get { return DtoProxy.Name; }
            set { DtoProxy.Name = value; }
        }

        /// <summary>
        /// Текст сообщения об ошибке, возникающей, когда введённое имя подразделения пустое.
        /// </summary>
        protected override string NetworkObjectNameCantBeEmptyMessage
        {
            get { return Resources.DivisionNameCantBeEmpty; }
        }

        /// <summary>
        /// Текст сообщения об ошибке, возникающей, когда имя подразделения некорректно.
        /// </summary>
        protected override string NetworkObjectNameContainsInvalidSymbolsMessage
        {
            get { return Resources.DivisionNameContainsInvalidSymbols; }
        }

        /// <summary>
        /// Текст сообщения об ошибке, возникающей, когда длина имени подразделения превышена.
        /// </summary>
        protected override string NetworkObjectNameMaxLengthMessage
        {
            get { return Resources.DivisionNameLengthCantExceed50Symbols; }
        }

        /// <summary>
        /// Свойство, имя которого возвращается, когда имя подразделения некорректно.
        /// </summary>
        protected override string NetworkObjectNameProperty
        {
            get { return "DivisionName"; }
        }

        public override bool CheckNameUniquenessWithNotify()
        {
            // The check is scoped to the own network's id and also receives this division's own id
            // along with the name.
            var ownNetwork = ViewModel.service.GetOwnNetwork().Id;
            if (ViewModel.service.IsUserOrDivisionNameUniqueInNetwork(DivisionName, Context.Value.Id, ownNetwork))
                return true;
            // On a name conflict the user is told and false is returned, so callers only need to
            // check the result.
            CustomMessageBox.Show(Resources.UserGroupWithNameAlreadyExists);
            return false;
        }

        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // The refresh is triggered only by composite association events that refer to this
            // division's id, concern the Division entity type and are user-division registrations.
            // All other events are ignored.
            if(args.EventsData.OfType<CompositeAssociationEventData>().Any(arg => arg.ObjectIdentifiers.Contains(Context.Value.Id) && arg.EntityType == DomainModel.Division && arg.AssociationType == AssociationType.UserDivisionRegistration))
                Notify("RegisteredUsersCount");
        }

        protected override string ValidateProperty(string columnName)
        {	
			// Every column name is passed unchanged to ValidateNameProperty.
			return ValidateNameProperty(columnName);
        }
    }
}
