namespace Fenviza.View.Pages
{
    public partial class Level
    {
        public Level()
        {
            InitializeComponent();
        }
    }
}
