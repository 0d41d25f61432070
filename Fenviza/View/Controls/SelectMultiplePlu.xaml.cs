/*
 * Constructor only loads this control's XAML layout.
 */
namespace Fenviza.View.Controls;

public partial class SelectMultiplePlu
{
    public SelectMultiplePlu()
    {
        InitializeComponent();
    }
}
