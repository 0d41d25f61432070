using System.Windows;
using CyriLix.ViewModel;

namespace Fenviza.View.Pages
{
    public partial class LoginPage
    {
        public LoginPage()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((LoginViewModel)DataContext).UpdatePass.Execute(PasswordBox);
        }
    }
}
