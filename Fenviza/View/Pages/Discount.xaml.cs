namespace Fenviza.View.Pages
{
    public partial class Discount
    {
        public Discount()
        {
            InitializeComponent();
        }
    }
}
