/*
 * Code-behind that sizes a page's billing flyout when it opens, basing the width on the primary
 * screen and the page.
 */
using CyriLix.ViewModel;
using MahApps.Metro.Controls;
using Microsoft.Practices.ServiceLocation;
using System.Windows;
using System.Windows.Controls;

namespace Fenviza.View.Pages
{
    /// <summary>
    /// Interaction logic for Split.xaml
    /// </summary>
    public partial class Split : System.Windows.Controls.Page
    {
        public Split()
        {
            InitializeComponent();
        }

        private void BillingFlyout_IsOpenChanged(object sender, RoutedEventArgs e)
        {
            // A primary screen narrower than 1000 units makes the flyout span the full screen
            // width.
            if (BillingFlyout.IsOpen == true && SystemParameters.PrimaryScreenWidth < 1000)
            {
                BillingFlyout.Width = SystemParameters.PrimaryScreenWidth;
                return;
            }
            // A screen exactly 1000 wide matches neither test, so the width stays as it was.
            if (BillingFlyout.IsOpen == true && SystemParameters.PrimaryScreenWidth > 1000)
            {
                // For example, a page 1600 wide with a flyout currently 400 wide sets the flyout
                // to 1200.
                BillingFlyout.Width = this.ActualWidth - BillingFlyout.ActualWidth;
            }
        }
    }
}
