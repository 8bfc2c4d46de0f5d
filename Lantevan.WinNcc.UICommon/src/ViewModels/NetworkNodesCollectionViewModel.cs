using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;

namespace Lantevan.WinNcc.UICommon.ViewModels
{

    /// <summary>
    /// ViewModel for network nodes collection on "Network nodes" screen.
    /// </summary>
    public class NetworkNodesCollectionViewModel : QueryCollectionViewModel<NetworkNodeDto, QueryObject>
    {

        /// <summary>
        /// Initializes new instance of the <see cref="NetworkNodesCollectionViewModel"/> class.
        /// </summary>
        public NetworkNodesCollectionViewModel(IModelContext<BaseDto> context)
            : base(context, (System.Type)null)
        {
        }

        /// <summary>
        /// Assigns the node name display template to columns before outside setup.
        /// </summary>
        protected override void SetColumns(ColumnModelCollection columnCollection)
        {
            foreach (GridColumnModel el in columnCollection)
            {
                // The match is exact and case-sensitive; a column named differently keeps its
                // default template.
                if (el.Name == "Name")
                    el.TemplateName = "NodeNameTemplate";
            }
            // The external delegate runs after the template assignment, so any column setup it
            // supplies can override the "NodeNameTemplate" choice; when it is null, only the
            // template change applies.
            if (SetColumnsDelegate != null)
                SetColumnsDelegate(columnCollection);
        }

    }

}
