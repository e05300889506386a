// Stand-in for the Plugin.Connectivity library, which no package registry serves here: only the members this app calls.
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }

    public class Connectivity
    {
        /// <summary>Read live: true when any network interface of this machine is up, loopback
        /// included (the back office may run on this machine).</summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up);
                }
                catch (NetworkInformationException)
                {
                    return false;
                }
            }
        }
    }
}
