using System.Windows;
using System.Windows.Controls;

namespace Fenviza.View.Pages
{
    /// <summary>
    /// Interaction logic for test_page.xaml
    /// </summary>
    public partial class test_page : Page
    {
        public test_page()
        {
            // Builds the page from test_page.xaml; named elements exist only afterwards.
            InitializeComponent();
        }
    }
}
