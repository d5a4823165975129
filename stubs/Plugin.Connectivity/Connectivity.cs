// Stand-in for the Xam.Plugin.Connectivity package: the phone is connected until a run or a test
// sets IsConnected, which raises ConnectivityChanged as the real plugin does on a change.
using System;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }

    public class Connectivity
    {
        bool isConnected = true;

        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                isConnected = value;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = value });
            }
        }

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}
