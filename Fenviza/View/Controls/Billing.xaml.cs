/*
 * Code-behind for the billing control. It hides the receipt-less print button and places the
 * delivery address popup at half the primary screen width. When the control becomes visible again
 * with a different active customer, it recalculates the sold products.
 */
using System.Windows;
using System.Windows.Controls;
using CyriLix.Interfaces;
using CyriLix.Utility;
using CyriLix.ViewModel;
using IxnoNo;
using Microsoft.Practices.ServiceLocation;

namespace Fenviza.View.Controls;

public partial class Billing
{
    public Billing()
    {
        InitializeComponent();
        PrintNoRecpeit.Visibility = Visibility.Hidden;

        var width = SystemParameters.PrimaryScreenWidth;
        var height = SystemParameters.PrimaryScreenHeight;

        var externalDisplayProjectSplit = 0.5;

        var splitDistanceWidth = width * externalDisplayProjectSplit;
      

       

        // For example, on a screen 1920 pixels wide the popup is offset by 960.
        DeliveryAdressPopup.HorizontalOffset = splitDistanceWidth;

        // wieder gezeigt mit einem anderen Kunden (im offenen Beleg gewählt oder angelegt): neu rechnen, damit die Summe die gebuchte ist
        IsVisibleChanged += (sender, e) =>
        {
            // The recalculation happens only while visible and only when the view model's customer
            // differs from the data service's active customer.
            if (IsVisible && DataContext is BillingViewModel billing && billing.ActiveCustomer != ServiceLocator.Current.GetInstance<IHttpDataService>().ActiveCustomer)
                billing.SetSoldProducts(billing.BillingItems, billing.Precursors);
        };
    }

    private void EcPayment_Click(object sender, RoutedEventArgs e)
    {
    }



    private void PrintNoRecpeit_OnClick(object sender, RoutedEventArgs e)
    {
        MessageBox.Show("FUNKTION NICHT AKTIVE");
    }

    private void ShippmentText_OnGotFocus(object sender, RoutedEventArgs e)
    {
        // Keeps the popup from closing when focus moves to the on-screen keyboard that is toggled
        // next.
        DeliveryAdressPopup.StaysOpen = true;

        WinApiHelpers.ToggleOnScreenKeyboard();
    }
}
