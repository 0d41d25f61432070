namespace Fenviza.View.Pages
{
    public partial class LevelDetailsSelect
    {
        public LevelDetailsSelect()
        {
            InitializeComponent();
        }
    }
}
