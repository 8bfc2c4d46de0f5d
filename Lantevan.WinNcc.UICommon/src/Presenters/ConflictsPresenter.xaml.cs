/*
 * User control that shows a ConflictsViewModel through two dependency properties. IsExpanded
 * starts as true and is set to false when the tree view finishes loading, so the conflicts first
 * appear collapsed.
 */
using System.Windows;
using System.Windows.Controls;
using Lantevan.WinNcc.UICommon.ViewModels.Conflicts;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    /// <summary>
    /// Interaction logic for ConflictsPresenter.xaml
    /// </summary>
    /// <remarks>Interaction logic for ConflictsPresenter.xaml</remarks>
    public partial class ConflictsPresenter : UserControl
    {
        /// <summary>
        /// The default is null, and every change calls OnModelChanged.
        /// </summary>
        public static readonly DependencyProperty ConflictsModelProperty =
            DependencyProperty.Register(
                "ConflictsModel",
                typeof(ConflictsViewModel),
                typeof(ConflictsPresenter),
                new UIPropertyMetadata(null, OnModelChanged));

        /// <summary>
        /// Defaults to true, so the tree starts expanded and is collapsed only when the Loaded
        /// handler runs.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
                DependencyProperty.Register(
                    "IsExpanded",
                    typeof(bool),
                    typeof(ConflictsPresenter),
                    new UIPropertyMetadata(true));

        public ConflictsPresenter()
        {
            // Must run before the subscription below, because it assigns the conflictsTreeView
            // field.
            InitializeComponent();

            // By default, collapse once the tree view is loaded.
            conflictsTreeView.Loaded += OnConflictsTreeViewLoaded;
        }

        public ConflictsViewModel ConflictsModel
        {
            get { return (ConflictsViewModel)GetValue(ConflictsModelProperty); }
            set { SetValue(ConflictsModelProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Loaded can fire again when the tree view re-enters the visual tree, so each reload
        /// collapses the tree again, replacing any expansion the user made.
        /// </summary>
        private void OnConflictsTreeViewLoaded(object sender, RoutedEventArgs e)
        {
            IsExpanded = false;
        }
    }
}
