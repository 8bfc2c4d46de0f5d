/*
 * Keeps a filter view model in step with a column set: when FilterColumns receives a new non-null
 * collection, the change callback builds a fresh FilterViewModel from it and stores it in
 * FilterModel, where bindings can read it. FilterModel can also be set directly, and the next
 * change of columns overwrites that value.
 */
namespace Lantevan.WinNcc.WinNcc
{
    using System.Windows;
    using System.Windows.Controls;

    using Lantevan.WinNcc.UICommon.ViewModels;

    /// <summary>
    /// Interaction logic for SearchControl.xaml
    /// </summary>
    public partial class SearchControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchControl"/> class.
        /// </summary>
        public SearchControl()
        {
            this.InitializeComponent();
        }

        public ColumnModelCollection FilterColumns
        {
            get { return (ColumnModelCollection) this.GetValue(FilterColumnsProperty); }
            set { this.SetValue(FilterColumnsProperty, value); }
        }

        public FilterViewModel FilterModel
        {
            get { return (FilterViewModel) this.GetValue(FilterModelProperty); }
            set { this.SetValue(FilterModelProperty, value); }
        }

        public static readonly DependencyProperty FilterColumnsProperty =
            DependencyProperty.Register("FilterColumns", typeof(ColumnModelCollection), typeof(SearchControl), new UIPropertyMetadata(null, OnCollectionChanged));

        public static readonly DependencyProperty FilterModelProperty =
            DependencyProperty.Register("FilterModel", typeof(FilterViewModel), typeof(SearchControl), new UIPropertyMetadata(null));

        protected void OnChanged(ColumnModelCollection columnModelCollection)
        {
            // Each call replaces the model outright, so any state held by the previous
            // FilterViewModel is dropped.
            this.FilterModel = new FilterViewModel(columnModelCollection);
        }
        private static void OnCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Clearing FilterColumns to null leaves the last FilterModel in place rather than
            // removing it.
            if ((e.NewValue != e.OldValue) && (e.NewValue != null))
            {
                var control = d as SearchControl;
                control.OnChanged(e.NewValue as ColumnModelCollection);
            }       
        }
    }
}
