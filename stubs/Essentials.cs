// Stand-in for Xamarin.Essentials' Connectivity and Browser, whose served netstandard build throws
// on every call: the network counts as Internet when a non-loopback interface is up, and the
// browser writes the address to the console.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess =>
            NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                && n.NetworkInterfaceType != NetworkInterfaceType.Loopback) ? NetworkAccess.Internet : NetworkAccess.None;
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine("Browser: " + uri);
            return Task.CompletedTask;
        }
    }
}
