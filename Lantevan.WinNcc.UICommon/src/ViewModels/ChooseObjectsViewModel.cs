/*
 * Base for dialogs that pick objects from a collection with network selection. It sets the list
 * and search-box templates, adds a status child view and exposes text properties that raise change
 * notifications. When the query is set, it builds the operation description and the filter overlay
 * text from the default data loader's target domain type. GetObjectType maps that type to a
 * localized plural name, and any unmapped type falls back to the enum name.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class ChooseObjectsViewModel<TModel, TQuery> : CollectionViewModelWithNetworkSelection<TModel, TQuery>
        where TModel : BaseDto
        where TQuery : QueryObject
    {
        private string helpText;
        private string operationDescription;
        private string overlayText;


        public ChooseObjectsViewModel(IModelContext<BaseDto> model, Type collectionInListViewModelType = null)
            : base(model, collectionInListViewModelType)
        {
            ViewModelTemplate = "ChooseObjectsTemplate";
            // The status view wraps the same model context but renders with the search-box
            // template, and it is registered as a child view of this one.
            StatusView = new DtoObjectViewModel(model) { ViewModelTemplate = "SearchBoxTemplate" };
            AddChildView(StatusView);
        }

        /// <summary>
        /// Gets a context for the DTO from ContextFactory and passes no list item view model type.
        /// </summary>
        public ChooseObjectsViewModel(BaseDto model)
            : this(ContextFactory.GetContextForDto(model))
        {
        }

        public string HelpText
        {
            get { return helpText; }
            set
            {
                helpText = value;
                Notify("HelpText");
            }
        }

        /// <summary>
        /// A plain auto-property that, unlike its neighbours, raises no Notify when it changes.
        /// </summary>
        public string InformationText { get; set; }
        public string OperationDescription
        {
            get { return operationDescription; }
            set
            {
                operationDescription = value;
                Notify("OperationDescription");
            }

        }
        public override string OverlayText { get { return overlayText; } set { overlayText = value; Notify("OverlayText"); } }

        public IViewModel StatusView { get; protected set; }

        protected override void NotifyQuerySet()
        {
            // Without a default data loader query the target type falls back to DomainModel.None,
            // whose name is used as the text.
            var objectType = GetObjectType(QueryOfDefaultDataLoader?.TargetType ?? DomainModel.None);
            // The null-coalescing operator keeps any description a caller has already assigned;
            // only user lists get their own dedicated resource text, and every other type formats
            // the generic sentence with the plural name.
            OperationDescription = OperationDescription ?? ((QueryOfDefaultDataLoader?.TargetType == DomainModel.User)
                ? Resources.selectUsersThatShouldBeAddedInList
                : string.Format(Resources.ChooseWhichHasToBeAddedInList, objectType));
            // Upper-cases the name's first character with Replace before inserting it into the
            // FindIn format for the column filter overlay.
            Columns.FilterOverlayText = string.Format(Resources.FindIn, objectType.Replace(objectType[0].ToString(), objectType[0].ToString().ToUpper()));
        }

        /// <summary>
        /// Types not listed fall through to the default branch and return their enum member name,
        /// unlocalized.
        /// </summary>
        private string GetObjectType(DomainModel domainType)
        {
            switch (domainType)
            {
                case DomainModel.Network: return Resources.Networks;
                case DomainModel.Coordinator: return Resources.Coordinators;
                case DomainModel.Workstation: return Resources.Clients;
                case DomainModel.NetworkNode: return Resources.NetworkNodes;
                case DomainModel.User: return Resources.Users;
                case DomainModel.Division: return Resources.Divisions;
                case DomainModel.NetworkGroup: return Resources.NodeGroups2;
                case DomainModel.AppliedTask: return Resources.Roles2;
                case DomainModel.TemplateContainer: return Resources.Templates;
                default:
                    return domainType.ToString();
            }
        }
    }
}
