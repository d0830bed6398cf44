// Stand-in for Plugin.Connectivity (Xam.Plugin.Connectivity): the device's network state. The stand-in phone is
// always connected (over WiFi) and its connectivity never changes, so the events are never raised.
using System;
using System.Collections.Generic;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType { WiFi }

    public class ConnectivityChangedEventArgs : EventArgs { }

    public class ConnectivityTypeChangedEventArgs : EventArgs { }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public delegate void ConnectivityTypeChangedEventHandler(object sender, ConnectivityTypeChangedEventArgs e);

    public interface IConnectivity
    {
        event ConnectivityChangedEventHandler ConnectivityChanged;
        event ConnectivityTypeChangedEventHandler ConnectivityTypeChanged;
        bool IsConnected { get; }
        IEnumerable<ConnectionType> ConnectionTypes { get; }
    }
}

namespace Plugin.Connectivity
{
    public class ConnectivityImplementation : IConnectivity
    {
        public event ConnectivityChangedEventHandler ConnectivityChanged;
        public event ConnectivityTypeChangedEventHandler ConnectivityTypeChanged;
        public bool IsConnected => true;
        public IEnumerable<ConnectionType> ConnectionTypes => new[] { ConnectionType.WiFi };
    }
}
