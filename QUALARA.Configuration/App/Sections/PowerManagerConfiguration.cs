/*
 * Holds the power manager settings: an idle loop interval, an app count and three wake-up
 * switches. The constructor applies defaults through SetDefault, and Set copies each value.
 * IdleLoopInterval and AmountOfApps are bytes, so they hold 0 to 255.
 */
namespace QUALARA.Configuration.App.Sections
{
    public class PowerManagerConfiguration : IConfigurationSection
    {
        public PowerManagerConfiguration()
        {
            SetDefault();
        }

        public byte IdleLoopInterval { get; set; }
        public byte AmountOfApps { get; set; }
        public bool SchedulerWakeUp { get; set; }
        public bool TapWakeUp { get; set; }
        public bool ExternReaderWakeUp { get; set; }


        public void SetDefault()
        {
            IdleLoopInterval = 75;
            AmountOfApps = 0;
            SchedulerWakeUp = true;
            TapWakeUp = false;
            ExternReaderWakeUp = true;
        }

        public void Set(PowerManagerConfiguration copy)
        {
            IdleLoopInterval = copy.IdleLoopInterval;
            AmountOfApps = copy.AmountOfApps;
            SchedulerWakeUp = copy.SchedulerWakeUp;
            TapWakeUp = copy.TapWakeUp;
            ExternReaderWakeUp = copy.ExternReaderWakeUp;
        }
    }
}
