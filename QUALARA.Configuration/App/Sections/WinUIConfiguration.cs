/*
 * Holds the stored layout of four windows. Each is a WindowProperties object created in the
 * constructor before SetDefault resets them in place. Set copies into those same objects rather
 * than taking copy's references.
 */
namespace QUALARA.Configuration.App.Sections
{
    public class WinUIConfiguration : IConfigurationSection
    {
        public WinUIConfiguration()
        {
            MainWindowProperties = new WindowProperties();
            TraceWindowProperties = new WindowProperties();
            TLVEditorProperties = new WindowProperties();
            CommandEditorProperties = new WindowProperties();
            SetDefault();

            
        }
        public WindowProperties MainWindowProperties { get; set; }
        public WindowProperties TraceWindowProperties { get; set; }
        public WindowProperties TLVEditorProperties { get; set; }
        public WindowProperties CommandEditorProperties { get; set; }

        public void SetDefault()
        {
            // The main window uses the parameterless overload, giving 400 by 400. The others pass
            // height then width, so the trace and command editor windows are 400 high and 700
            // wide, and the TLV editor is 700 by 700.
            MainWindowProperties.SetDefault();
            TraceWindowProperties.SetDefault(400, 700);
            TLVEditorProperties.SetDefault(700, 700);
            CommandEditorProperties.SetDefault(400, 700);
        }

        public void Set(WinUIConfiguration copy)
        {
            MainWindowProperties.Set(copy.MainWindowProperties);
            TraceWindowProperties.Set(copy.TraceWindowProperties);
            TLVEditorProperties.Set(copy.TLVEditorProperties);
            CommandEditorProperties.Set(copy.CommandEditorProperties);
        }
    }
}
