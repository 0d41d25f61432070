/*
 * Code-behind for a WPF Page whose constructor only runs InitializeComponent to build the elements
 * declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using CyriLix.ViewModel;

using Microsoft.Practices.ServiceLocation;


namespace Fenviza.View.Pages
{
    /// <summary>
    /// Interaction logic for TransferDetailSelect.xaml
    /// </summary>
    public partial class TransferDetailSelect : Page
    {
        public TransferDetailSelect()
        {
            InitializeComponent();
        }
    }
}
