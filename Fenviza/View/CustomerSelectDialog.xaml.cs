/*
 * Code-behind for a WPF customer list page. When the page loads, it casts its DataContext to
 * CustomerSelectViewModel and asks it to refresh, so the DataContext must already be that type by
 * then or the cast throws. Two buttons scroll the ScrollViewer sideways in steps of 100.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Fenviza.View {
    /// <summary>
    /// Interaction logic for CustomerSelectDialog.xaml
    /// </summary>
    public partial class CustomerSelectDialog : Page {
        public CustomerSelectDialog() {
            InitializeComponent();
        }

        // die Liste, wie sie jetzt ist (auch mit einem eben angelegten Kunden)
        private void Page_Loaded(object sender, RoutedEventArgs e) {
            ((CyriLix.ViewModel.CustomerSelectViewModel)DataContext).RefreshCustomers();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e) {
            // Steps back only while the view is not at the left edge.
            if (ScrollViewer.HorizontalOffset > 0) {
                ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset - 100);
            }
        }

        private void ForewordButton_Click(object sender, RoutedEventArgs e) {
            // Steps forward only while content remains to the right, for example offset 200 of
            // scrollable width 300.
            if (ScrollViewer.ScrollableWidth > ScrollViewer.HorizontalOffset) {
                ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset + 100);
            }
        }

    }
}
