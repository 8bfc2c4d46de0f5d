/*
 * Attached property that mirrors a ListBox's SelectedItems into a bindable IList. Setting a
 * non-null value subscribes to SelectionChanged on the element. After each selection change the
 * property is set to the ListBox's own SelectedItems collection, so a two-way binding pushes the
 * current selection to its source.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Lantevan.WinNcc.UICommon.Helpers
{
    public static class ListBoxBehaviors
    {
        #region SelectedItems

        /// <summary>
        /// Default is null. The change callback adds or removes the SelectionChanged handler as the
        /// value moves between null and non-null.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.RegisterAttached(
                                                                                "SelectedItems", 
                                                                                typeof(IList), 
                                                                                typeof(ListBoxBehaviors), 
                                                                                new PropertyMetadata(null, SelectedItems_PropertyChanged));

        public static IList GetSelectedItems(UIElement element)
        {
            return (IList)element.GetValue(SelectedItemsProperty);
        }

        public static void SetSelectedItems(UIElement element, IList value)
        {
            element.SetValue(SelectedItemsProperty, value);
        }

        #endregion SelectedItems

        #region Private Static Methods

        private static void ListBox_SelectionChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            var lb = sender as ListBox;
            // Stores the ListBox's live SelectedItems collection itself, not a copy, in the
            // attached property.
            SetSelectedItems(lb, lb.SelectedItems);
        }

        private static void SelectedItems_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            
            // The handler is a static method, so a new delegate for it compares equal to the one
            // added earlier and RemoveHandler finds it. Removing before adding keeps exactly one
            // handler when one non-null list replaces another, and setting null detaches it.
            if (e.OldValue != null)
            {
               element.RemoveHandler(Selector.SelectionChangedEvent, new RoutedEventHandler(ListBox_SelectionChanged));
            }

            if (e.NewValue != null)
            {
                element.AddHandler(Selector.SelectionChangedEvent, new RoutedEventHandler(ListBox_SelectionChanged));
            }
        }

        #endregion Private Static Methods
    }
}
