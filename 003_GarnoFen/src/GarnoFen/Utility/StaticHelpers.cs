using System.Net.Sockets;
using GarnoFen.Module;
using IxnoNo;

namespace GarnoFen.Utility
{
    public static class StaticHelpers
    {
        private static Config _staticConfig;
        public static Config StaticConfig
        {
            get => _staticConfig ?? (_staticConfig = ConfigModule.GetConfig().Result);
            set => _staticConfig = value;
        }
    }
}
