// Stand-in for Xamarin.Essentials (Connectivity): network access is read from this machine's network
// interfaces, and ConnectivityChanged is raised when the machine reports an address or availability change.

using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        private static readonly object Gate = new object();
        private static EventHandler<ConnectivityChangedEventArgs> changed;

        /// <summary>
        /// Internet when an interface other than loopback is up; Local when only loopback is there (Linux reports
        /// its state as Up or Unknown); None when there is neither.
        /// </summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                NetworkInterface[] interfaces;
                try
                {
                    interfaces = NetworkInterface.GetAllNetworkInterfaces();
                }
                catch (NetworkInformationException)
                {
                    return NetworkAccess.Unknown;
                }

                if (interfaces.Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                                        && n.OperationalStatus == OperationalStatus.Up))
                    return NetworkAccess.Internet;
                if (interfaces.Any(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback
                                        && (n.OperationalStatus == OperationalStatus.Up || n.OperationalStatus == OperationalStatus.Unknown)))
                    return NetworkAccess.Local;
                return NetworkAccess.None;
            }
        }

        // Listens to the machine's change notifications only while someone is subscribed.
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (Gate)
                {
                    if (changed == null)
                    {
                        NetworkChange.NetworkAddressChanged += OnAddressChanged;
                        NetworkChange.NetworkAvailabilityChanged += OnAvailabilityChanged;
                    }
                    changed += value;
                }
            }
            remove
            {
                lock (Gate)
                {
                    changed -= value;
                    if (changed == null)
                    {
                        NetworkChange.NetworkAddressChanged -= OnAddressChanged;
                        NetworkChange.NetworkAvailabilityChanged -= OnAvailabilityChanged;
                    }
                }
            }
        }

        private static void OnAddressChanged(object sender, EventArgs e) => Raise();

        private static void OnAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e) => Raise();

        private static void Raise()
        {
            EventHandler<ConnectivityChangedEventArgs> handlers;
            lock (Gate)
                handlers = changed;
            handlers?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess));
        }
    }
}
