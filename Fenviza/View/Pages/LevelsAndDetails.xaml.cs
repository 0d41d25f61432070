namespace Fenviza.View.Pages
{
    public partial class LevelsAndDetails
    {
        public LevelsAndDetails()
        {
            InitializeComponent();
        }
    }
}
