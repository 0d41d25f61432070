/*
 * Holds the low-level MDB link settings: an address, two timeouts, a poll idle interval and two
 * startup flags. The constructor applies the defaults through SetDefault. Set copies all six
 * properties, so a copied instance matches its source. The timeouts and interval are plain ints
 * that nothing here range-checks.
 */
namespace QUALARA.Configuration.App.Sections.MDB
{
    public class MDBLowLevelConfiguration : IConfigurationSection
    {
        public MDBLowLevelConfiguration()
        {
            SetDefault();
        }


        public void SetDefault()
        {
            CashlessAddress = 16;
            MasterTimeout = 200;
            InterbyteTimeout = 15;
            PollIdleInterval = 5000;
            AnswerPollDuringStartup = true;
            SuppressJustResetAfterWake = false;
        }

        public void Set(MDBLowLevelConfiguration copy)
        {
            CashlessAddress = copy.CashlessAddress;
            MasterTimeout = copy.MasterTimeout;
            InterbyteTimeout = copy.InterbyteTimeout;
            PollIdleInterval = copy.PollIdleInterval;
            AnswerPollDuringStartup = copy.AnswerPollDuringStartup;
            SuppressJustResetAfterWake = copy.SuppressJustResetAfterWake;
        }


        public byte CashlessAddress { get; set; }

        public int MasterTimeout { get; set; }

        public int InterbyteTimeout { get; set; }

        public int PollIdleInterval { get; set; }

        public bool AnswerPollDuringStartup { get; set; }

        public bool SuppressJustResetAfterWake { get; set; }


    }
}
