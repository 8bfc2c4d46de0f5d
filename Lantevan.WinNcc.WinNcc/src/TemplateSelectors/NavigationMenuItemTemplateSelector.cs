/*
 * Chooses a navigation item's template from its view-model type. Own-network items get
 * NamedItemTemplate. Counted collections and the user, envelope-journal and audit-journal lists
 * get CountedItemTemplate. The key is looked up from the container's resources.
 */
using System.Windows;
using System.Windows.Controls;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Journals;

namespace Lantevan.WinNcc.WinNcc.TemplateSelectors {
    public class NavigationMenuItemTemplateSelector : DataTemplateSelector {
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            var result = string.Empty;

            if (item is OwnNetworkViewModel) {
                result = "NamedItemTemplate";
            }
            // Matches CountedCollectionViewModel<,> itself or a class whose direct base is built
            // from it; classes deriving from it further down are not matched.
            if (item.GetType().IsGenericType) {
                var genericTypeDef = item.GetType().GetGenericTypeDefinition();

                if (genericTypeDef == typeof(CountedCollectionViewModel<,>)) {
                    result = "CountedItemTemplate";
                } else if (item.GetType().BaseType.IsGenericType && typeof (CountedCollectionViewModel<,>).IsAssignableFrom(item.GetType().BaseType.GetGenericTypeDefinition())) {
                    result = "CountedItemTemplate";
                }
            }
            if (item is SystemUserListViewModel || item is EnvelopeJournalListViewModel ||
                item is AuditJournalListViewModel) {
                result = "CountedItemTemplate";
            }
            // Later checks overwrite earlier ones, and container must be a FrameworkElement or the
            // cast throws.
            return ((FrameworkElement)container).TryFindResource(result) as DataTemplate;
        }
    }
}
