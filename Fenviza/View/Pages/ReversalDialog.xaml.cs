/*
 * Code-behind for a Metro-styled dialog window that only builds itself from its XAML, so its
 * behaviour comes from markup and bindings.
 */
using CyriLix.ViewModel;
using GalaSoft.MvvmLight.Command;
using MahApps.Metro.Controls;
using Microsoft.Practices.ServiceLocation;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace Fenviza.View.Pages
{
    /// <summary>
    /// Interaktionslogik für ReversalDialog.xaml
    /// </summary>
    public partial class ReversalDialog : MetroWindow
    {
        public ReversalDialog()
        {
            InitializeComponent();
        }
    }

}
