using System.Net.Sockets;
using LorsaLio.Module;
using IxnoNo;

namespace LorsaLio.Utility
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
