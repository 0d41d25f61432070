/*
 * Groups the low-level, state machine and application sections of the MDB terminal under one
 * object. The constructor creates all three before calling SetDefault, which resets each in turn.
 * Set copies values into the existing sub-objects instead of taking the references from copy, so
 * code holding those sub-objects keeps seeing current values.
 */
namespace QUALARA.Configuration.App.Sections.MDB
{
    public class MDBTerminalConfiguration : IConfigurationSection
    {
        public MDBTerminalConfiguration()
        {
            MDBLowLevelConfiguration = new MDBLowLevelConfiguration();

            MDBStateMachineConfiguration = new MDBStateMachineConfiguration();

            MDBApplicationConfiguration = new MDBApplicationConfiguration();

            SetDefault();
        }

        public void SetDefault()
        {
            MDBLowLevelConfiguration.SetDefault();
            MDBStateMachineConfiguration.SetDefault();
            MDBApplicationConfiguration.SetDefault();
        }

        public void Set(MDBTerminalConfiguration copy)
        {
            MDBLowLevelConfiguration.Set(copy.MDBLowLevelConfiguration);
            MDBStateMachineConfiguration.Set(copy.MDBStateMachineConfiguration);
            MDBApplicationConfiguration.Set(copy.MDBApplicationConfiguration);
        }


        public MDBLowLevelConfiguration MDBLowLevelConfiguration { get; set; }

        public MDBStateMachineConfiguration MDBStateMachineConfiguration { get; set; }

        public MDBApplicationConfiguration MDBApplicationConfiguration { get; set; }

    }
}
