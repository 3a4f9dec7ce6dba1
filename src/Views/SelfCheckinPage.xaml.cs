/*
 * Tracks the device's position while the page is visible, uses each fix to look up the nearby
 * shelter through the view model, and records check-ins and check-outs as shelter logs. Appearing
 * starts location listening and subscribes to position events. Disappearing resets the prompt flag
 * and stops listening, so each visit to the page can start a new session. Position updates go
 * through PositionChanged on the main thread into GetShelter. The latest position is kept for the
 * check-in and check-out handlers. On a successful save, both handlers update IsCheckedIn and
 * notify through the view model, then request a log sync.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BradeNo.ViewModels;
using BradeNo.Services;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using BradeNo.Models;

namespace BradeNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelfCheckinPage : ContentPage
    {
        /// <summary>
        /// Also the BindingContext, so setting its properties updates the page's bindings.
        /// </summary>
        ShelterViewModel ShelterVM;
        /// <summary>
        /// Last fix from PositionChanged; used by GetShelter and stored as the log coordinates on
        /// check-in and check-out.
        /// </summary>
        Position position;
        /// <summary>
        /// Lets only one shelter lookup run at a time; fixes that arrive during a lookup are
        /// dropped, not queued.
        /// </summary>
        bool isGettingShelter = false;
        /// <summary>
        /// Set once StartListening has tried to start; cleared on disappearing so the next
        /// appearance tries again.
        /// </summary>
        bool promptedGeolocation = false;

        public SelfCheckinPage()
        {
            InitializeComponent();

            BindingContext = ShelterVM = new ShelterViewModel();
            // Placeholder text shown until the first shelter lookup fills these values in.
            ShelterVM.Location = "Location: looking for nearby shelter...";
            ShelterVM.DistToShelter = "";
            ShelterVM.Accuracy = "";
            ShelterVM.IsNearShelter = false;
        }

        private async void CheckInButton_Clicked(object sender, EventArgs e)
        {
            ShelterLog shelterLog = new ShelterLog();
            // Each log gets a new Guid, so every local entry has its own id before it is synced.
            shelterLog.MobileShelterLogId = Guid.NewGuid();
            shelterLog.AppUserId = App.ProfileVM.Prof.AppUserId;
            shelterLog.ShelterId = ShelterVM.Site.ShelterId;
            shelterLog.LogLat = position.Latitude;
            shelterLog.LogLong = position.Longitude;
            shelterLog.ShelterLogStatusId = 1; //Checked In            
            shelterLog.CreatedBy = App.ProfileVM.Prof.Email;
            // DateTimeOffset.Now carries the local offset, even though the property names say Utc.
            shelterLog.CreatedDateUtc = DateTimeOffset.Now;
            shelterLog.UpdatedBy = App.ProfileVM.Prof.Email;
            shelterLog.UpdatedDateUtc = DateTimeOffset.Now;
            shelterLog.Synced = false;
            
            if (await App.ShelterLogRepo.AddShelterLogAsync(shelterLog))
            {
                // Only a saved log enables CHECK OUT, through its binding, and tells the server.
                ShelterVM.IsCheckedIn = true;

                await ShelterVM.CheckInOutToShelter(App.ProfileVM.Prof.AppGroupId, true);

                await DisplayAlert("Check In Successful", "You have successfully Checked In to your shelter: " + ShelterVM.Site.ShelterName + "\nFirst Responders will be alerted to your status.", "Ok");
            }
            else
            {
                await DisplayAlert("Check In Failed", "There was an error checking you in.  Please try again.", "Ok");
            }

            // Called without await, and reached whether the save succeeded or failed.
            App.SyncManager.SyncShelterLogs();

        }
        private async void CheckOutButton_Clicked(object sender, EventArgs e)
        {
            // DisplayAlert with two buttons returns true only for the accept button.
            var result = await DisplayAlert("Check Out", "Are you sure you wish to check out?  This will alert first responders that you have safely exited your shelter.", "Yes, Check Out", "No, don't check out");

            if (result)
            {
                ShelterLog shelterLog = new ShelterLog();
                shelterLog.MobileShelterLogId = Guid.NewGuid();
                shelterLog.AppUserId = App.ProfileVM.Prof.AppUserId;
                shelterLog.ShelterId = ShelterVM.Site.ShelterId;
                shelterLog.LogLat = position.Latitude;
                shelterLog.LogLong = position.Longitude;
                shelterLog.ShelterLogStatusId = 2; //Checked Out           
                shelterLog.CreatedBy = App.ProfileVM.Prof.Email;
                shelterLog.CreatedDateUtc = DateTimeOffset.Now;
                shelterLog.UpdatedBy = App.ProfileVM.Prof.Email;
                shelterLog.UpdatedDateUtc = DateTimeOffset.Now;
                shelterLog.Synced = false;

                if (await App.ShelterLogRepo.AddShelterLogAsync(shelterLog))
                {
                    // Mirrors check-in: only a saved check-out log clears the flag and notifies
                    // the server.
                    ShelterVM.IsCheckedIn = false;

                    await ShelterVM.CheckInOutToShelter(App.ProfileVM.Prof.AppGroupId, false);

                    await DisplayAlert("Check Out Successful", "You have successfully Checked Out of your shelter: " + ShelterVM.Site.ShelterName + "\nFirst Responders will be alerted to your status.", "Ok");
                }
                else
                {
                    await DisplayAlert("Check Out Failed", "There was an error checking you out.  Please try again.", "Ok");
                }

                App.SyncManager.SyncShelterLogs();
            }

        }

        /// <summary>
        /// The async void wrappers let the synchronous OnAppearing and OnDisappearing start
        /// listening work without waiting for it.
        /// </summary>
        private async void StartGeolocation()
        {
            await StartListening();
        }

        private async void StopGeolocation()
        {
            await StopListening();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            StartGeolocation();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            promptedGeolocation = false;

            StopGeolocation();
        }

        async Task StartListening()
        {
            // Returning early when already listening keeps the handlers from being attached twice.
            if (CrossGeolocator.Current.IsListening)
                return;

            if (!promptedGeolocation)
            {
                promptedGeolocation = true;

                try
                {
                    // Fires at most every 5 seconds and only after 10 meters of movement; true
                    // asks for heading as well.
                    await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(5), 10, true);
                }
                catch (Exception)
                {
                    // On failure the placeholder text stays, and promptedGeolocation stays true,
                    // so there is no retry until the page reappears.
                    return;
                }

                // The handlers are attached only after listening has started and geolocation
                // reports available.
                if (CrossGeolocator.Current.IsGeolocationAvailable)
                {
                    CrossGeolocator.Current.PositionChanged += PositionChanged;
                    CrossGeolocator.Current.PositionError += PositionError;
                }

            }

        }

        void PositionChanged(object sender, PositionEventArgs e)
        {
            // The event may be raised off the UI thread, and the view model properties drive bound
            // controls.
            Device.BeginInvokeOnMainThread(() => {

                try
                {
                    //If updating the UI, ensure you invoke on main thread
                    if (e.Position != null)
                    {
                        this.position = e.Position;
                        // Converts meters to yards, for example 20 m × 1.09361 = 21.87, shown as
                        // "22 Yards".
                        ShelterVM.Accuracy = "Accuracy: " + (position.Accuracy * 1.09361).ToString("0") + " Yards";
                        GetShelter();
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        private async void GetShelter()
        {
            try
            {
                if (isGettingShelter)
                    return;

                isGettingShelter = true;

                // The flag is reset on both the success path and the exception path, so a failed
                // lookup doesn't block later ones.
                await ShelterVM.GetShelter(App.ProfileVM.Prof.AppGroupId, position.Latitude, position.Longitude);

                isGettingShelter = false;
            }
            catch (Exception)
            {
                isGettingShelter = false;
            }

            return;
        }

        /// <summary>
        /// Errors are ignored; the page keeps its last position and shelter.
        /// </summary>
        void PositionError(object sender, PositionErrorEventArgs e)
        {
        }
        
        async Task StopListening()
        {
            if (!CrossGeolocator.Current.IsListening)
                return;

            await CrossGeolocator.Current.StopListeningAsync();

            // Unsubscribes after stopping so the next StartListening attaches each handler once.
            CrossGeolocator.Current.PositionChanged -= PositionChanged;
            CrossGeolocator.Current.PositionError -= PositionError;
        }
    }
}
