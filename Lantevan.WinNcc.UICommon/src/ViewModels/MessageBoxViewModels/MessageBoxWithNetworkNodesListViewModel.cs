/*
 * Notification dialog that shows network node view models sorted by name, plus optional extra text
 * outside an expander.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels
{
    /// <summary>
    /// ViewModel диалога-оповещения со списком сетевых узлов
    /// </summary>
    public class MessageBoxWithNetworkNodesListViewModel : MessageBoxViewModel
    {
        private IEnumerable<DtoObjectViewModel> networkNodes;

        public MessageBoxWithNetworkNodesListViewModel()
        {
            ViewModelTemplate = "MessageBoxWithNetworkNodesListTemplate";
            ShowAdditionalInfoInExpander = false;
            ShowAdditionalInfo = true;
            AdditionalInfoText = string.Empty;
            networkNodes = Enumerable.Empty<DtoObjectViewModel>();
        }

        public string AdditionalInfoText { get; set; }

        /// <summary>
        /// False for null or empty text, so it reports text only once a non-empty string is set.
        /// </summary>
        public bool HasAdditionalText
        {
            get
            {
                if (string.IsNullOrEmpty(AdditionalInfoText))
                {
                    return false;
                }

                return true;
            }
        }

        public IEnumerable<DtoObjectViewModel> NetworkNodes
        {
            // Sorts on every read, so the nodes come out ordered by Name whatever order the setter
            // received.
            get { return networkNodes.OrderBy(coord => coord.Name); }

            set
            {
                // Null becomes an empty sequence, so the getter never enumerates null.
                if (value != null)
                {
                    networkNodes = value;
                }
                else
                {
                    networkNodes = Enumerable.Empty<DtoObjectViewModel>();
                }
            }
        }
    }
}
