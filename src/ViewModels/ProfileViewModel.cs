using Auth0.OidcClient;
using BradeNo.Models;
using BradeNo.Services;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BradeNo.ViewModels
{
    public class ProfileViewModel : BaseViewModel
    {
        SyncService syncService = new SyncService();

        Profile prof;
        public Profile Prof
        {
            get { return prof; }
            set { SetProperty(ref prof, value); }
        }

        Shelter site;
        public Shelter Site
        {
            get { return site; }
            set { SetProperty(ref site, value); }
        }

        public Command LoadProfileCommand { get; }

        public ProfileViewModel()
        {
            LoadProfileCommand = new Command(async () => Prof = await App.ProfileRepo.GetProfileAsync());
        }

        /// <summary>
        /// Signs in, then fetches the profile by its e-mail and saves it on the device. False when
        /// the sign-in fails or the server knows no such profile.
        /// </summary>
        public async Task<bool> Login()
        {
            var client = new Auth0Client(new Auth0ClientOptions
            {
                Domain = AppConfig.Auth0Domain,
                ClientId = AppConfig.Auth0ClientId
            });

            var loginResult = await client.LoginAsync();
            if (loginResult.IsError)
                return false;

            var email = loginResult.User.FindFirst("email")?.Value;
            var profile = await syncService.GetProfileAsync(email);
            if (profile == null)
                return false;

            await App.ProfileRepo.SaveProfileAsync(profile);
            Prof = profile;

            // A group with no shelter gets an empty Shelter, whose AppGroupId of 0 App.SignIn
            // warns about.
            var shelters = await syncService.GetSheltersAsync(profile.AppGroupId);
            Site = shelters?.FirstOrDefault() ?? new Shelter();
            return true;
        }

        public async Task ExecuteLogoutAllProfilesCommand()
        {
            await App.ProfileRepo.DeleteAllProfilesAsync();
            Prof = null;
        }
    }
}
