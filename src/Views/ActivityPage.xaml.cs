/*
 * Shows the shared App.ActivityVM, starts sign-in through the running App, and opens sign-up and
 * help addresses from App.AppConfig in the system browser, refreshing the help button's caption
 * each time the page appears.
 */
using System;
using System.Runtime;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradeNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityPage : ContentPage
    {
        public ActivityPage()
        {
            InitializeComponent();
            BindingContext = App.ActivityVM;
        }

        protected override void OnAppearing() {

            base.OnAppearing();

            HelpUrlButton.Text = App.AppConfig.HelpLinkText;
        }

        void SignInButton_Clicked(object sender, EventArgs e)
        {
            // Busy is raised before SignIn runs; this handler does not lower it again.
            App.ActivityVM.IsBusy = true;
            ((App)Application.Current).SignIn();
        }
        async void SignUpButton_Clicked(object sender, System.EventArgs args)
        {
            try

            {
                // Set before the browser opens and cleared only if opening throws, so it stays
                // true after a normal launch.
                App.isRegistering = true;
                // Formatting with an empty argument fills any {0} placeholder in the configured
                // address with nothing.
                await Browser.OpenAsync(new Uri(string.Format(App.AppConfig.SignUpUrl, string.Empty)), BrowserLaunchMode.SystemPreferred);

            }
            catch (Exception)

           {
                App.isRegistering = false;
            }
        }

        async void HelpUrlButton_Clicked(object sender, System.EventArgs args) {

            try {

                await Browser.OpenAsync(new Uri(string.Format(App.AppConfig.HelpUrl, string.Empty)), BrowserLaunchMode.SystemPreferred);

            } catch (Exception) {

            }
        }
    }
}
