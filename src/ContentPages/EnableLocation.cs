/*
 * Shows a modal page that tells the user how to turn on location access for the app, with steps
 * chosen by platform. The constructor builds a red header bar, a stack of instruction labels and a
 * confirm button. The header's back arrow and the button both pop the modal, while tapping the
 * logo replaces the whole app's main page with a fresh MainTabPage. OnAppearing checks the
 * Geolocator plugin and pops the page at once when location is both available and enabled, so the
 * page stays up only while that check fails.
 */
using System;
using Xamarin.Forms;

namespace TelveLix.ContentPages
{
    class EnableLocation : ContentPage
    {
        public EnableLocation()
        {
            var layout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
            };

            // Only iOS gets top padding (10 units above, none on the sides); Android gets 5 on
            // every side and other platforms none. Login repeats this same switch.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    layout.Padding = new Thickness(0, 10, 0, 0);
                    break;
                case Device.Android:
                    layout.Padding = new Thickness(5);
                    break;
                default:
                    layout.Padding = new Thickness(0);
                    break;
            }
            layout.Margin = new Thickness(0, 0, 0, 0);
            // RGB 204,51,51 is hex #CC3333, the same value MainTabPage uses for its selected tab
            // colour.
            layout.BackgroundColor = Color.FromRgb(204, 51, 51);

            Image logoImg = new Image();
            // Platforms other than iOS and Android fall through to the iOS image.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    logoImg.Source = "elberelLogo-hori.png";
                    break;
                case Device.Android:
                    logoImg.Source = "wotlogohori.png";
                    break;
                default:
                    logoImg.Source = "elberelLogo-hori.png";
                    break;
            }
            logoImg.HorizontalOptions = LayoutOptions.CenterAndExpand;
            var logoTapGestureRecognizer = new TapGestureRecognizer();
            logoTapGestureRecognizer.Command = new Command(() =>
            {
                // Assigning MainPage swaps the app's root page for a new tab page rather than
                // popping back to whatever opened this modal.
                Application.Current.MainPage = new MainTabPage();
            });
            logoImg.GestureRecognizers.Add(logoTapGestureRecognizer);

            Image backArrow = new Image();
            backArrow.Source = "backdoublearrow.png";
            backArrow.HorizontalOptions = LayoutOptions.Start;
            // A right margin of -35 pulls the next child, the centred logo, 35 units to the left
            // into the arrow's space.
            backArrow.Margin = new Thickness(0, 0, -35, 0);
            var backArrowTapGestureRecognizer = new TapGestureRecognizer();
            backArrowTapGestureRecognizer.Command = new Command(() => {
                Navigation.PopModalAsync();
            });
            backArrow.GestureRecognizers.Add(backArrowTapGestureRecognizer);

            layout.Children.Add(backArrow);
            layout.Children.Add(logoImg);

            Button btnSubmit = new Button
            {
                Text = "I have enabled my location",
                TextColor = Color.FromRgb(204, 51, 51),
            };
            btnSubmit.BackgroundColor = Color.FromHex("#DCD7CA");
            btnSubmit.HorizontalOptions = LayoutOptions.Center;
            // The button dismisses the page without re-checking location itself.
            btnSubmit.Clicked += (sender, e) =>
            {
                Navigation.PopModalAsync();
            };

            Label lblInstructions = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                Margin = new Thickness(10)
            };
            // Platforms other than iOS and Android get the iOS wording, as with the logo.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    lblInstructions.Text = "Open 'Settings', then tap 'Privacy', and then tap 'Location Services'. Select 'What's on Tap' and then tap 'While Using the App'";
                    break;
                case Device.Android:
                    lblInstructions.Text = "Open 'Settings', then tap 'Location', select 'What's on Tap' and then tap 'Permissions'. Set to 'Your Location' to 'On'.";
                    break;
                default:
                    lblInstructions.Text = "Open 'Settings', then tap 'Privacy', and then tap 'Location Services'. Select 'What's on Tap' and then tap 'While Using the App'";
                    break;
            }

            // Children stack top to bottom in this order: header bar, title, reason, platform
            // steps, prompt, button.
            var content = new StackLayout
            {
                Children = {
                    layout,
                    new Label {
                                  HorizontalTextAlignment = TextAlignment.Center,
                                  Text = "Location Required",
                                  FontSize = 38,
                                  TextColor = Color.Black,
                                  Margin = new Thickness(10)
                              },
                    new Label {
                                  HorizontalTextAlignment = TextAlignment.Center,
                                  Text = "What's on Tap requires your location to work properly.",
                                  TextColor = Color.Black,
                                  Margin = new Thickness(10)
                              },
                    lblInstructions,
                    new Label {
                                  HorizontalTextAlignment = TextAlignment.Center,
                                  Text = "Once you have granted access to your location, click the button below.",
                                  TextColor = Color.Black,
                                  Margin = new Thickness(10)
                              },
                    btnSubmit
                }
            };
            content.BackgroundColor = Color.FromHex("#DCD7CA");

            this.Content = content;
            this.BackgroundColor = Color.FromHex("#DCD7CA");

            this.Title = "Enable Location";
        }
        protected override void OnAppearing()
        {
            // CrossGeolocator.Current is the plugin's shared instance; IsGeolocationAvailable
            // reports whether the device supports location and IsGeolocationEnabled whether it is
            // switched on.
            var locator = Plugin.Geolocator.CrossGeolocator.Current;

            // Both must be true for the page to close itself; if either is false the page remains
            // until the user follows the steps and taps the button.
            if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
            {
                Navigation.PopModalAsync();
            }
        }
    }
}
