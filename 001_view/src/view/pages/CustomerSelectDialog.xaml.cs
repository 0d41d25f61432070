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

        private void BackButton_Click(object sender, RoutedEventArgs e) {
            if (ScrollViewer.HorizontalOffset > 0) {
                ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset - 100);
            }
        }

        private void ForewordButton_Click(object sender, RoutedEventArgs e) {
            if (ScrollViewer.ScrollableWidth > ScrollViewer.HorizontalOffset) {
                ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset + 100);
            }
        }

    }
}
