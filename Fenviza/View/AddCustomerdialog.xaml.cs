/*
 * Code-behind for a WPF page that only loads its XAML layout, adding no handlers or state.
 */
using System.Windows;
using System.Windows.Controls;
using QUALARA.Error;

namespace Fenviza.View { 
    /// <summary>
    /// Interaction logic for AddCustomerdialog.xaml
    /// </summary>
    public partial class AddCustomerdialog : Page {
        public AddCustomerdialog() {
            InitializeComponent();
          
        }

       
    }
}
