using System.Windows;
using System.Windows.Controls;
using CyriLix.Utility;
using IxnoNo;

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
      

       

        DeliveryAdressPopup.HorizontalOffset = splitDistanceWidth;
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
        DeliveryAdressPopup.StaysOpen = true;

        WinApiHelpers.ToggleOnScreenKeyboard();
    }
}
