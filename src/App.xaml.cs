/*
 * Builds the app's shared state as static fields: one DataContext opened on the given path,
 * repositories over it, view models, config and a sync manager, then shows a busy ActivityPage. On
 * start and on resume, InitApp loads configs and, only when that succeeds, starts a sync and runs
 * CheckLogin, which chooses ActivityPage or MainPage by whether a profile was loaded. SignIn logs
 * in through ProfileVM, syncs shelters and opens MainPage, using isLoggingIn to block a second
 * sign-in and a resume re-init while one runs.
 */
using Xamarin.Forms;
using BradeNo.Models;
using System;
using BradeNo.ViewModels;
using BradeNo.Views;
using BradeNo.Services;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Push;
using BradeNo.Interfaces;
using Xamarin.Essentials;

namespace BradeNo
{
    public partial class App : Application
    {
        /// <summary>
        /// These are static so other pages and view models reach the same context, repositories and
        /// view models through App.
        /// </summary>
        public static DataContext DBContext;
        public static ProfileRepository ProfileRepo;
        public static ProfileViewModel ProfileVM;
        public static BaseViewModel ActivityVM;

        public static ShelterRepository ShelterRepo;
        ShelterViewModel ShelterVM;

        public static ShelterLogRepository ShelterLogRepo;

        public static DataSyncManager SyncManager { get; private set; }
        public static ConfigService ConfigService;
        public static AppConfig AppConfig;

        /// <summary>
        /// SignIn raises isLoggingIn around the login and clears it on each exit path, including
        /// the catch; OnResume skips InitApp while it is set.
        /// </summary>
        public static bool isLoggingIn = false;
        public static bool isRegistering = false;

        public App(string dbPath)
        {


            InitializeComponent();
            DBContext = new DataContext(dbPath);
            ProfileRepo = new ProfileRepository(DBContext);
            ShelterRepo = new ShelterRepository(DBContext);
            ShelterLogRepo = new ShelterLogRepository(DBContext);
            ConfigService = new ConfigService();
            AppConfig = new AppConfig();

            ProfileVM = new ProfileViewModel();
            // The profile load runs here so ProfileVM.Prof is filled in before CheckLogin tests it
            // on start.
            ProfileVM.LoadProfileCommand.Execute(null);
            IAppVersionProvider vp = DependencyService.Get<IAppVersionProvider>();
            ProfileVM.Version = vp.AppVersion;            
            ShelterVM = new ShelterViewModel();

            ActivityVM = new BaseViewModel();
            ActivityVM.Version = vp.AppVersion;

            // The sync manager gets its own repository instances, but they share the one DBContext
            // with the static repositories.
            SyncManager = new DataSyncManager(new SyncService(), new ProfileRepository(DBContext), new ShelterRepository(DBContext), new ShelterLogRepository(DBContext));

            ActivityVM.IsBusy = true;
            MainPage = new ActivityPage();

            AppCenter.Start("ios=<APP_CENTER_IOS_SECRET>;" +
                          "android=<APP_CENTER_ANDROID_SECRET>;", typeof(Push), typeof(Analytics), typeof(Crashes));
        }

        public async void CheckLogin()
        {
            ActivityVM.IsBusy = true;
            MainPage = new ActivityPage();

            // With no stored profile the activity page stays up but no longer busy; when offline,
            // an alert also explains that login needs a connection.
            if (ProfileVM.Prof == null)
            {
                if (IsInternetConnected())
                {
                    ActivityVM.IsBusy = false;
                }
                else
                {
                    ActivityVM.IsBusy = false;
                    // We need a new user and we don't have an internet connection.
                    await MainPage.DisplayAlert("No Internet Access", "To login you must be connected to the internet.  Please connect your device to the internet and then try again.", "Ok");
                }
            }
            else
            {
                // We have a user and we just need to check its data state or go to Main Page
                MainPage = new MainPage();
                ActivityVM.IsBusy = false;
            }
        }


        public async void SignIn()
        {
            try
            {
                isRegistering = false;
                if (!isLoggingIn)
                {
                    ActivityVM.IsBusy = true;
                    isLoggingIn = true;
                    bool result = await ProfileVM.Login();
                    // On a false result all profiles are logged out and the flag is cleared before
                    // returning, so a later SignIn can try again.
                    if (!result)
                    {
                        ActivityVM.IsBusy = false;
                        await MainPage.DisplayAlert("Invalid Login", "There was an issue logging you in.  Please ensure your registration is complete.", "Ok");
                        await ProfileVM.ExecuteLogoutAllProfilesCommand();
                        isLoggingIn = false;
                        return;
                    }
                    isLoggingIn = false;

                    await SyncManager.SyncSheltersAsync();

                    // An AppGroupId of 0 only shows a warning; MainPage still opens afterwards.
                    if (ProfileVM.Site.AppGroupId == 0)
                    {
                        await MainPage.DisplayAlert("Alert", "You do not have a shelter setup.  Please setup your shelter before proceeding to use the application.", "Ok");
                    }

                    MainPage = new MainPage();
                }
            }
            catch (Exception)
            {
                // A sign-in that throws, such as on a network or database failure, returns to the
                // login screen so LOGIN and resume work again.
                isLoggingIn = false;
                ActivityVM.IsBusy = false;
            }
        }

        protected override void OnStart()
        {
            InitApp();
        }

        private async void InitApp()
        {
            // When GetAllConfigs returns false, neither the sync nor the login check runs, so the
            // busy ActivityPage set in the constructor stays shown.
            bool conf = await AppConfig.GetAllConfigs();
            if (conf)
            {
                SyncManager.SyncAll();
                // While isRegistering is set, InitApp leaves MainPage unchanged instead of routing
                // through CheckLogin.
                if (!isRegistering)
                {
                    CheckLogin();
                 
                }
            }
        }
        protected override void OnSleep()
        {
            
        }

        protected override void OnResume()
        {
            // Check for new login and profile...
            if (!isLoggingIn)
            {
                InitApp();
            }
        }
 

        private bool IsInternetConnected()
        {
            // Only full Internet access counts; constrained, local-only or unknown access all
            // return false.
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }
    }
}
