/*
 * Serves as a tab page with a What's Near Me tab and a Customer Search tab. Each time it appears,
 * it tries a background sign-in from stored credentials if the user is not yet logged in.
 */
using System;
using System.Security.Cryptography;

using Xamarin.Forms;
using Xamarin.Auth;

namespace TelveLix.ContentPages
{
    class MainTabPage : TabbedPage
    {
        public MainTabPage()
        {
            this.BarBackgroundColor = Color.FromHex("#E0E0E0");
            this.SelectedTabColor = Color.FromHex("#cc3333");
            this.UnselectedTabColor = Color.FromHex("#6F6F6F");

            var whatsNear = new WhatsNear()
            {
                Title = "What's Near Me",
                Icon = "home-nearby",
            };

            var customerSearch = new CustomerSearch()
            {
                Title = "Customer Search",
                Icon = "home-search"
            };

            this.Children.Add(whatsNear);
            this.Children.Add(customerSearch);
        }

        protected override async void OnAppearing()
        {
            if (!App._user.IsUserLoggedIn)
            {
                string AuthStoreUserName = GlobalResources.Credentials.UserName;
                string AuthStorePassword = GlobalResources.Credentials.Password;

                // Both values must be present; otherwise the flag stays false and no request is
                // made.
                if (!string.IsNullOrWhiteSpace(AuthStoreUserName) && !string.IsNullOrWhiteSpace(AuthStorePassword))
                {
                    var loginService = new Services.LoginService();
                    var loginResponse = await loginService.LoginUser(AuthStoreUserName, AuthStorePassword);

                    // The result sets the shared login flag that Login's two panels are bound to.
                    App._user.IsUserLoggedIn = loginResponse.IsValid;
                }
            }
        }
    }
}
