/*
 * View model for creating or editing a coordinator node. The constructor sets the template name
 * and takes the create-user default from the settings manager. It limits dirty checking to Name
 * and Description and asks the service whether any template containers exist. CoordinatorName
 * reads and writes the DTO name, and name validation reports against it. GetOptionalParametersCore
 * requests user creation only in create mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.Settings;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	[ObjectOperationModel("NewCoordinator", ImageName = "imgCoordinator", ObjectType = typeof(CoordinatorDto))]
	public class CoordinatorViewModel : NetworkNodeViewModel
	{
		/// <summary>
		/// Resolved by the name "Settings" during field initialization, which runs before the
		/// constructor body reads ObjectOptionsSection.
		/// </summary>
		private readonly SettingsManager manager = ModelsFactory.Container.Resolve<SettingsManager>("Settings");

		public CoordinatorViewModel(IModelContext<BaseDto> model) : base(model)
		{
			ViewModelTemplate = "CoordinatorTemplate";
			CreateUserOnCreation = manager.ObjectOptionsSection.CreateUserOnNetworkNode;
			// Only changes to Name or Description count as dirty; every other changed property is
			// ignored.
			CheckIsDirty = () => ChangedProperties.Any(s => new List<string> {"Name", "Description"}.Contains(s));
			TemplateContainersExists = GetTemplateContainerExists();
		}

		[ContextDependentProperty]
		public string CoordinatorName
		{
			get
			{
				return DtoProxy.Name;
			}
			set
			{
				DtoProxy.Name = value;
				Notify("CoordinatorName");
			}
		}

		public bool CreateUserOnCreation { get; set; }

		public NetworkNodeAddress NetworkNodeAddress
		{
			get
			{
				var networkNumber = network.Number;
				// A missing node number becomes 0, and the third address part is always 0; for
				// example, network 5 and node 12 give (5, 12, 0).
				int numberInsideNetwork = ((int?)DtoProxy.NumberInsideNetwork).GetValueOrDefault();
				// NetworkDto и CoordinatorDto могут быть еще не созданы, поэтому используем Number и NumberInsideNetwork, вместо NetworkId, Id
				var coordinatorAddress = new NetworkNodeAddress(networkNumber, numberInsideNetwork ,0);
				return coordinatorAddress;
			}
		}

        protected override string NetworkObjectNameCantBeEmptyMessage => Resources.CoordinatorNameCantBeEmpty;

        protected override string NetworkObjectNameContainsInvalidSymbolsMessage => Resources.NameContainsInvalidSymbols;

        protected override string NetworkObjectNameMaxLengthMessage => Resources.CoordinatorNameLengthCantExceed50Symbols;

        protected override string NetworkObjectNameProperty
		{
			// This string must match the CoordinatorName property name so that validation messages
			// attach to that field.
			get { return "CoordinatorName"; }
		}

		protected override ActionParameter GetOptionalParametersCore()
		{
			// For example, with CreateUserOnCreation true the result is CreateUserOnNetworkNode
			// when creating, but None in edit mode.
			return CreateUserOnCreation && !IsInEditMode ? ActionParameter.CreateUserOnNetworkNode : ActionParameter.None;
		}

		protected override TemplateNodeType GetTemplateNodeType()
		{
			return TemplateNodeType.Coordinator;
		}

		protected override string ValidateProperty(string columnName)
		{
			return ValidateNameProperty(columnName);
		}

		/// <summary>
		/// The Coordinator count is queried first and the Endpoint count only if it is zero, so at
		/// most two queries run; any nonzero count gives true.
		/// </summary>
		private bool GetTemplateContainerExists()
		{
			var query = new QueryObject(DomainModel.TemplateContainer, false, false);
			query.Filters["NodeType"] = TemplateNodeType.Coordinator;
			if (ViewModel.service.GetObjectsCountByQuery(query) != 0)
			{
				return true;
			}
			query.Filters["NodeType"] = TemplateNodeType.Endpoint;
			if (ViewModel.service.GetObjectsCountByQuery(query) != 0)
			{
				return true;
			}
			return false;
		}
	}
}
