namespace CyreNia.View {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.Messaging;
    using CyreNia.ViewModel;

    /// <summary>Interaktionslogik für ShowsView.xaml</summary>
    public partial class ShowsView : UserControl {
        public ShowsView() {
            InitializeComponent();
        }

        /// <summary>
        /// Right-click alone does not select a tree item, so focus and selection are set here
        /// first. Any menu opened from the click then acts on the item under the mouse.
        /// </summary>
        private void TreeViewItem_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            var item = sender as TreeViewItem;
            if (item != null) {
                item.Focus();
                item.IsSelected = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Tab in the value editor moves focus down rather than along the default tab order. It is
        /// handled on key down, before the default tab navigation runs. The key is left unhandled
        /// when no focused element exists or the move fails.
        /// </summary>
        private void UIElement_OnPreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Tab) {
                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Down);
                // Gets the element with keyboard focus.
                UIElement element = Keyboard.FocusedElement as UIElement;
                if (element != null && element.MoveFocus(request)) {
                    e.Handled = true;
                }
            }
        }
    }
}
