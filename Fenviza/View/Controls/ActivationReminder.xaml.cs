namespace Fenviza.View.Controls
{
    using System.Windows.Controls;
    using Fenviza;

    /// <summary>
    /// Interaktionslogik für ActivationReminder.xaml
    /// </summary>
    public partial class ActivationReminder : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationReminder"/> class.
        /// </summary>
        public ActivationReminder()
        {
            // Loads the ActivationReminder.xaml markup; without it the control stays empty and
            // named elements remain null.
            this.InitializeComponent();
        }
    }
}
