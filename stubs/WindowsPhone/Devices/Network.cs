// Stand-in for Microsoft.Phone.Net.NetworkInformation: the phone's network, first this machine's, then as the host sets it.
using System;
using Machine = System.Net.NetworkInformation;

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType
    {
        None,
        Unknown,
        Ethernet,
        Wireless80211,
        MobileBroadbandGsm,
        MobileBroadbandCdma
    }

    public enum NetworkInterfaceSubType
    {
        Unknown,
        Cellular_GPRS,
        Cellular_1XRTT,
        Cellular_EVDO,
        Cellular_EDGE,
        Cellular_3G,
        Cellular_HSPA,
        Cellular_EVDV,
        Desktop_PassThru,
        WiFi,
        Cellular_LTE,
        Cellular_EHRPD
    }

    public sealed class NetworkInterfaceInfo
    {
        internal NetworkInterfaceInfo(NetworkInterfaceSubType subtype) { InterfaceSubtype = subtype; }

        public NetworkInterfaceSubType InterfaceSubtype { get; }
    }

    public sealed class NetworkNotificationEventArgs : EventArgs
    {
        /// <summary>
        /// Carries only the subtype, with no NotificationType telling connect from disconnect as on
        /// the phone.
        /// </summary>
        internal NetworkNotificationEventArgs(NetworkInterfaceInfo info) { NetworkInterface = info; }

        public NetworkInterfaceInfo NetworkInterface { get; }
    }

    public static class NetworkInterface
    {
        /// <summary>
        /// Read once from this machine when the type loads and afterwards changed only by the host,
        /// whereas the phone's property looks up the current connection on each read.
        /// </summary>
        private static volatile NetworkInterfaceType s_Type = FromMachine();

        public static NetworkInterfaceType NetworkInterfaceType
        {
            get => s_Type;
            internal set => s_Type = value;
        }

        /// <summary>The first interface of this machine, other than loopback, that is up; None if there is none.</summary>
        private static NetworkInterfaceType FromMachine()
        {
            foreach (Machine.NetworkInterface n in Machine.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (n.OperationalStatus == Machine.OperationalStatus.Up && n.NetworkInterfaceType != Machine.NetworkInterfaceType.Loopback)
                    return n.NetworkInterfaceType == Machine.NetworkInterfaceType.Wireless80211 ? NetworkInterfaceType.Wireless80211 : NetworkInterfaceType.Ethernet;
            }
            return NetworkInterfaceType.None;
        }
    }

    public static class DeviceNetworkInformation
    {
        public static bool IsNetworkAvailable => NetworkInterface.NetworkInterfaceType != NetworkInterfaceType.None;

        public static event EventHandler<NetworkNotificationEventArgs> NetworkAvailabilityChanged;

        /// <summary>Host: the phone's connection becomes this one (None: no network).</summary>
        public static void Change(NetworkInterfaceType type, NetworkInterfaceSubType subtype)
        {
            NetworkInterface.NetworkInterfaceType = type;
            NetworkAvailabilityChanged?.Invoke(null, new NetworkNotificationEventArgs(new NetworkInterfaceInfo(subtype)));
        }
    }
}
