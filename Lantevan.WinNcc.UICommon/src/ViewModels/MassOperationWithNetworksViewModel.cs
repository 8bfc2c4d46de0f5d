/*
 * Lists networks for a mass operation and adds a search-box child view on the same model. Changing
 * CommonFilter or CommonFilterText flags the list for reload, while ShowCommonFilter only notifies
 * the view. GetHash puts "Mass." before the base hash, so this view's hash never equals the base
 * value for the same model.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// ViewModel для массовых операций с выбранными сетями
    /// </summary>
    public class MassOperationWithNetworksViewModel : ChooseObjectsViewModel<NetworkDto, QueryObject>
    {
        private bool commonFilter;
        private string commonFilterText;
        /// <summary>
        /// Starts true, so the common filter is shown unless it is turned off.
        /// </summary>
        private bool showCommonFilter = true;

        public MassOperationWithNetworksViewModel(IModelContext<BaseDto> model)
            : base(model)
        {
            // The status view shares this model and is registered as a child through AddChildView.
            StatusView = new DtoObjectViewModel(model)
            {
                ViewModelTemplate = "SearchBoxTemplate"
            };
            AddChildView(StatusView);
        }

        public bool CommonFilter
        {
            get { return commonFilter; }
            set
            {
                commonFilter = value;
                Notify("CommonFilter");
                NeedsRefresh = true;
            }
        }

        public string CommonFilterText
        {
            get { return commonFilterText; }
            set
            {
                commonFilterText = value;
                Notify("CommonFilterText");
                NeedsRefresh = true;
            }
        }

        public bool ShowCommonFilter
        {
            get { return showCommonFilter; }
            set
            {
                showCommonFilter = value;
                Notify("ShowCommonFilter");
            }
        }

        public override string GetHash()
        {
            return "Mass." + base.GetHash();
        }
    }
}
