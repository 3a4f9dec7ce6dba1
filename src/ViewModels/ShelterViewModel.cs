/*
 * Matches a position against a group's cached shelters and exposes the result as bound texts and
 * flags. GetShelter scans every shelter, keeps the nearest by great-circle distance and makes it
 * Site only within NearShelterYards. CheckInOutToShelter reports Site's id to the server, so Site
 * must already be set.
 */
using BradeNo.Models;
using BradeNo.Services;
using System;
using System.Threading.Tasks;

namespace BradeNo.ViewModels
{
    public class ShelterViewModel : BaseViewModel
    {
        /// <summary>
        /// The mean Earth radius of 6371000 metres times 1.09361 yards per metre, about 6967389
        /// yards.
        /// </summary>
        const double EarthRadiusYards = 6371000 * 1.09361;
        const double NearShelterYards = 100;

        SyncService syncService = new SyncService();

        string location;
        public string Location
        {
            get { return location; }
            set { SetProperty(ref location, value); }
        }

        string distToShelter;
        public string DistToShelter
        {
            get { return distToShelter; }
            set { SetProperty(ref distToShelter, value); }
        }

        string accuracy;
        public string Accuracy
        {
            get { return accuracy; }
            set { SetProperty(ref accuracy, value); }
        }

        bool isNearShelter;
        public bool IsNearShelter
        {
            get { return isNearShelter; }
            set { SetProperty(ref isNearShelter, value); }
        }

        bool isCheckedIn;
        public bool IsCheckedIn
        {
            get { return isCheckedIn; }
            set { SetProperty(ref isCheckedIn, value); }
        }

        Shelter site;
        public Shelter Site
        {
            get { return site; }
            set { SetProperty(ref site, value); }
        }

        /// <summary>
        /// Finds the group's nearest shelter on the device. Within 100 yards it becomes Site and
        /// CHECK IN is enabled.
        /// </summary>
        public async Task GetShelter(int appGroupId, double latitude, double longitude)
        {
            Shelter nearest = null;
            // With no shelters, MaxValue keeps the near check below false, so nearest is never
            // used while null.
            double nearestYards = double.MaxValue;

            foreach (var shelter in await App.ShelterRepo.GetSheltersAsync(appGroupId))
            {
                double yards = DistanceInYards(latitude, longitude, shelter.Latitude, shelter.Longitude);
                // Strict less-than keeps the first shelter among equal distances.
                if (yards < nearestYards)
                {
                    nearest = shelter;
                    nearestYards = yards;
                }
            }

            if (nearest != null)
                DistToShelter = "Distance: " + nearestYards.ToString("0") + " Yards";

            // Example: 0.0009 degrees of latitude is about 109 yards, so that shelter is not near;
            // 0.0008 degrees, about 97 yards, is.
            if (nearestYards <= NearShelterYards)
            {
                Site = nearest;
                IsNearShelter = true;
                Location = "Location: " + nearest.ShelterName;
            }
            else
            {
                // Site is left unchanged, so it still names the last shelter found nearby.
                IsNearShelter = false;
                Location = "Location: no shelter nearby";
            }
        }

        /// <summary>
        /// Tells the server; a failure is left to the log sync, which sends the saved log later.
        /// </summary>
        public async Task CheckInOutToShelter(int appGroupId, bool checkIn)
        {
            await syncService.CheckInOutToShelterAsync(appGroupId, Site.ShelterId, checkIn);
        }

        // The great-circle (haversine) distance between two points.
        static double DistanceInYards(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double dLat = ToRadians(latitude2 - latitude1);
            double dLong = ToRadians(longitude2 - longitude1);
            // a is the squared half-chord between the points, from 0 to 1. atan2 of its roots
            // gives half the central angle, which the radius turns into yards.
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(ToRadians(latitude1)) * Math.Cos(ToRadians(latitude2)) * Math.Sin(dLong / 2) * Math.Sin(dLong / 2);
            return EarthRadiusYards * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
