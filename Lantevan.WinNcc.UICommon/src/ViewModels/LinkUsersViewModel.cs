/*
 * Offers a chooser of users to link, backed by the one data loader added in the constructor, plus
 * a flag for also linking network nodes. The flag starts as true, is turned into an
 * ActionParameter on request, and is forced back to true whenever the view becomes read-only.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.DataLoaders;
using System.Runtime.CompilerServices;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class LinkUsersViewModel : ChooseObjectsViewModel<UserDto, QueryLinkObject>, IOptionalParametersView
    {
        private bool createLinksWithNodes;

        public LinkUsersViewModel(IModelContext<BaseDto> model) : base(model)
        {
            this.ViewModelTemplate = "LinkUsersTemplate";

            CreateLinksWithNodes = true;
            this.AddDataLoader(new NotLinkedUsersWithNetworkSelectionDataLoader(QueryOfDefaultDataLoader));
        }

        public LinkUsersViewModel(BaseDto model) : this(ContextFactory.GetCopyContext(model))
        {
        }

        public bool CreateLinksWithNodes
        {
            get { return createLinksWithNodes; }
            set
            {
                createLinksWithNodes = value;
                Notify();
            }
        }
        public bool IsCreateLinksWithNodesDisabled
        {
            // Disabled while read-only or when the own network filter is off.
            get { return ReadOnly || !UseOwnNetworkFilter; }
        }
        public ActionParameter GetOptionalParameters()
        {
            return createLinksWithNodes ? ActionParameter.LinkNetworkNodes : ActionParameter.None;
        }

        protected override void Notify([CallerMemberName] string propertyName = null)
        {
            base.Notify(propertyName);
            // The disabled state is re-raised on SelectedNetwork changes so bindings to it
            // refresh.
            if (propertyName == "SelectedNetwork")
            {
                Notify(() => IsCreateLinksWithNodesDisabled);
            }
        }

        protected override void OnReadOnlyChanged()
        {
            // Only entering read-only resets the flag; leaving read-only keeps its current value.
            if (ReadOnly)
            {
                CreateLinksWithNodes = true;
            }
        }
    }
}
