using System;

namespace TelveLix.Services
{
    /// <summary>
    /// The servers' addresses; TELVELIX_DISTRIBUTOR_URL and TELVELIX_TMT_URL point them elsewhere,
    /// such as at the server stand-in on this machine.
    /// </summary>
    public static class ServiceSettings
    {
        public static string DistributorURL => Environment.GetEnvironmentVariable("TELVELIX_DISTRIBUTOR_URL") ?? "https://m.distributor.example";

        public static string TMTServiceURL => Environment.GetEnvironmentVariable("TELVELIX_TMT_URL") ?? "https://apps-shared.distributor.example/tmt";
    }
}
