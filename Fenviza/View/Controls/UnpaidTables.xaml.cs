namespace CyriLix.View.Controls
{
    /// <summary>
    /// Die offenen Tische (Fenster "Unpaid" aus dem Hauptfenster).
    /// </summary>
    public partial class UnpaidTables
    {
        public UnpaidTables()
        {
            InitializeComponent();
        }
    }
}
