/*
 * MahApps MetroWindow code-behind that only loads its XAML layout and adds no logic of its own.
 */
using System.Windows;
using MahApps.Metro.Controls;

namespace Fenviza.View {
    /// <summary>
    /// Interaktionslogik für OrderProperties.xaml
    /// </summary>
    public partial class OrderProperties : MetroWindow {
        public OrderProperties() {
            InitializeComponent();
        }
    }
}
