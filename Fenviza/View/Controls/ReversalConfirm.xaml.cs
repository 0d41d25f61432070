/*
 * Constructor only loads the reversal confirmation's XAML.
 */
namespace Fenviza.View.Controls;

public partial class ReversalConfirm
{
    public ReversalConfirm()
    {
        InitializeComponent();
    }
}
