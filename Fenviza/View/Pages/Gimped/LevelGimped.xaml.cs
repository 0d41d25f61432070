/*
 * Code-behind whose constructor only builds the markup-defined elements; the page and tile load
 * handlers have empty bodies, so behavior comes from the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using CyriLix.ViewModel;
using Microsoft.Practices.ServiceLocation;

namespace Fenviza.View.Pages.Gimped
{
    public partial class LevelGimped
    {
        public LevelGimped()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Tile_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
