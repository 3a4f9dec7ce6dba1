// Stand-in for Plugin.Geolocator, which no registry here serves: fixes come from Report (the
// phone stand-in's `gps` command) and reach PositionChanged only while listening.
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Accuracy { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public class PositionErrorEventArgs : EventArgs { }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static Geolocator Current { get; } = new Geolocator();
    }

    public class Geolocator
    {
        public bool IsListening { get; private set; }

        /// <summary>
        /// Fixed at true here, where the plugin reports whether the device supports location.
        /// </summary>
        public bool IsGeolocationAvailable => true;

        public event EventHandler<PositionEventArgs> PositionChanged;

#pragma warning disable CS0067 // no position error happens here
        public event EventHandler<PositionErrorEventArgs> PositionError;
#pragma warning restore CS0067

        /// <summary>
        /// Listening here only sets the flag, where the plugin starts device location updates.
        /// </summary>
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading)
        {
            IsListening = true;
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            IsListening = false;
            return Task.FromResult(true);
        }

        public void Report(Position position)
        {
            if (IsListening)
                PositionChanged?.Invoke(this, new PositionEventArgs(position));
        }
    }
}
