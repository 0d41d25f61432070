using System.Windows.Controls;

namespace Fenviza.View.Pages
{
    /// <summary>
    /// Interaction logic for TransferOrders.xaml
    /// </summary>
    public partial class TransferOrders : Page
    {
        public TransferOrders()
        {
            // Builds the page content from TransferOrders.xaml before any other setup.
            InitializeComponent();
        }
    }
}
