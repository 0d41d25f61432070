namespace Fenviza.View.Pages
{
    public partial class VariablePrice
    {
        public VariablePrice()
        {
            InitializeComponent();
        }
    }
}
