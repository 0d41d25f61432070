/*
 * Code-behind for a page that only loads its XAML layout, so what it shows and does comes from
 * markup.
 */
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.ServiceLocation;
using System.Windows;
using System.Windows.Controls;
using CyriLix.ViewModel;

namespace Fenviza.View.Pages
{
    /// <summary>
    /// Interaktionslogik für RksvActivation.xaml
    /// </summary>
    public partial class RksvActivation : Page
    {
        public RksvActivation()
        {
            InitializeComponent();
        }
    }
}
