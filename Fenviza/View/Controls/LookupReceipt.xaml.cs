/*
 * Code-behind for the receipt lookup control. Its storno button handler does nothing.
 */
using System.Windows;

namespace Fenviza.View.Controls
{
    /// <summary>
    ///     Interaction logic for LookupReceipt.xaml
    /// </summary>
    public partial class LookupReceipt
    {
        public LookupReceipt()
        {
            InitializeComponent();
        }

        private void buttonStornOS_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
