/*
 * Dialog code-behind whose single button closes the window.
 */
using System.Windows;

namespace Fenviza.View.Controls;

public partial class RapidDiscount
{
    public RapidDiscount()
    {
        InitializeComponent();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
