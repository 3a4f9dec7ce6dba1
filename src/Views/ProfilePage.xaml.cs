/*
 * Binds the profile page to the app-wide profile view model and, once the user confirms, logs out
 * all profiles before the app rechecks login.
 */
using System;
using BradeNo.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradeNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {

        public ProfilePage()
        {
            InitializeComponent();
            BindingContext = App.ProfileVM;
            LogoutButton.Clicked += LogoutButton_Clicked;
        }

        private async void LogoutButton_Clicked(object sender, EventArgs e)
        {
            bool result = await DisplayAlert("Logout", "An internet connection will be required to login again.  Are you sure you wish to logout at this time?", "Logout", "Cancel");

            // DisplayAlert returns true only for "Logout"; Cancel changes nothing.
            if (result)
            {
                // Awaited so CheckLogin sees the profiles already logged out.
                await App.ProfileVM.ExecuteLogoutAllProfilesCommand();
                ((App)Application.Current).CheckLogin();
            }
        }


    }
}
