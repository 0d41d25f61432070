namespace Fenviza.View.Pages
{
    public partial class CriticalStock
    {
        public CriticalStock()
        {
            InitializeComponent();
            // CloseWindowMessage("CriticalStock") schließt das Fenster über seinen Namen
            Name = "CriticalStock";
        }
    }
}
