/*
 * Code-behind for a WPF Page that does nothing beyond InitializeComponent, which creates and wires
 * up the elements declared in its markup.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.ServiceLocation;
using CyriLix.ViewModel;
using GalaSoft.MvvmLight.Ioc;



namespace Fenviza.View.Pages
{
    /// <summary>
    /// Interaction logic for TransferSelectLevel.xaml
    /// </summary>
    public partial class TransferSelectLevel : Page
    {
        public TransferSelectLevel()
        {
            InitializeComponent();
        }
    }
}
