/*
 * Code-behind whose constructor only loads the page's markup-defined elements, so all behavior
 * comes from the XAML.
 */
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using CyriLix.ViewModel;

namespace Fenviza.View.Pages
{
    /// <summary>
    /// Interaction logic for SupplementSelect.xaml
    /// </summary>
    public partial class SupplementSelect
    {
        public SupplementSelect()
        {
            InitializeComponent();
        }

              
    }
}
