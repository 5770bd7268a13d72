/*
 * Builds a page where the user types feedback and sends it with a device summary appended, and can
 * check whether a different app version is published. The constructor lays out a header bar, the
 * editor, a busy indicator, an info label, a result label and two buttons. Each time the page
 * appears, OnAppearing raises IsBusy, fills the info label through LoadInfo, then lowers IsBusy.
 * The send handler validates the editor and submits its text joined to the info label's contents.
 * The update handler compares the installed version with the one the web service returns and
 * offers the matching install link.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using TelveLix.Services;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using TelveLix.Models;

namespace TelveLix.ContentPages {
    class About : ContentPage {
        /// <summary>
        /// These controls are fields rather than locals because the click handlers, ValidateForm
        /// and LoadInfo read or change them after the constructor has placed them in the layout.
        /// </summary>
        Editor tbFeedback = new Editor();
        Label lblLocInfo = new Label();
        ActivityIndicator ai = new ActivityIndicator();
        Label lblResult = new Label();
        Button btnSendFeedback = new Button();
        Button btnCheckUpdates = new Button();

        public About() {
            StackLayout menuLayout = new StackLayout() {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.FromRgb(204, 51, 51)
            };
            switch(Device.RuntimePlatform) {
                case Device.iOS:
                    menuLayout.Padding = new Thickness(0, 10, 0, 0);
                    break;
                case Device.Android:
                    menuLayout.Padding = new Thickness(5);
                    break;
                default:
                    menuLayout.Padding = new Thickness(0);
                    break;
            }
            Image imgELBERELLogo = new Image() {
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            // Platforms other than iOS and Android fall back to the same image as iOS.
            switch(Device.RuntimePlatform) {
                case Device.iOS:
                    imgELBERELLogo.Source = "elberelLogo-hori.png";
                    break;
                case Device.Android:
                    imgELBERELLogo.Source = "wotlogohori.png";
                    break;
                default:
                    imgELBERELLogo.Source = "elberelLogo-hori.png";
                    break;
            }
            // Tapping the logo replaces the application's whole MainPage with a new MainTabPage,
            // so the current navigation stack is dropped rather than this page being popped.
            imgELBERELLogo.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(() => {
                    Application.Current.MainPage = new MainTabPage();
                })
            });

            // The negative right margin of 35 lets the next child in the row, the logo, start 35
            // units into the space the arrow would otherwise hold.
            Image imgBack = new Image() {
                Source = "backdoublearrow.png",
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, -35, 0)
            };
            imgBack.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command(() => {
                    // The returned task is not awaited, so the tap command returns before the
                    // modal pop finishes.
                    Navigation.PopModalAsync();
                })
            });
            
            menuLayout.Children.Add(imgBack);
            menuLayout.Children.Add(imgELBERELLogo);

            Label lblEnterFeedback = new Label() {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                Text = "Enter feedback here"
            };

            tbFeedback.HorizontalOptions = LayoutOptions.FillAndExpand;
            tbFeedback.Margin = new Thickness(10, 0);
            tbFeedback.HeightRequest = 150;
            tbFeedback.BackgroundColor = Color.FromHex("#FFFFFF");
            tbFeedback.TextColor = Color.FromHex("#000000");

            // The indicator always spins, and only its visibility changes: with this page as its
            // binding context, IsVisible follows the page's IsBusy, which OnAppearing and the send
            // handler set and clear.
            ai.IsRunning = true;
            ai.IsEnabled = true;
            ai.BindingContext = this;
            ai.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy", BindingMode.Default, null, null);

            btnSendFeedback.TextColor = Color.FromRgb(204, 51, 51);
            btnSendFeedback.BackgroundColor = Color.FromHex("#DCD7CA");
            btnSendFeedback.FontSize = 20;
            btnSendFeedback.Margin = new Thickness(0, 20);
            btnSendFeedback.Text = "Send Feedback";
            btnSendFeedback.Clicked += BtnSendFeedback_Clicked;

            lblLocInfo.HorizontalTextAlignment = TextAlignment.Center;
            lblLocInfo.TextColor = Color.Black;
            lblLocInfo.FontSize = 12;

            lblResult.HorizontalTextAlignment = TextAlignment.Center;
            lblResult.TextColor = Color.Black;
            // Stays hidden until the first send attempt sets its text and shows it.
            lblResult.IsVisible = false;
            lblResult.Margin = new Thickness(0, 30, 0, 0);

            btnCheckUpdates.TextColor = Color.FromRgb(204, 51, 51);
            btnCheckUpdates.BackgroundColor = Color.FromHex("#DCD7CA");
            btnCheckUpdates.Text = "Check for app updates";
            btnCheckUpdates.Clicked += BtnCheckUpdates_Clicked;

            StackLayout mainStackLayout = new StackLayout();
            mainStackLayout.Children.Add(menuLayout);
            mainStackLayout.Children.Add(lblEnterFeedback);
            mainStackLayout.Children.Add(tbFeedback);
            mainStackLayout.Children.Add(ai);
            mainStackLayout.Children.Add(lblLocInfo);
            mainStackLayout.Children.Add(lblResult);
            mainStackLayout.Children.Add(btnSendFeedback);
            mainStackLayout.Children.Add(btnCheckUpdates);
            mainStackLayout.BackgroundColor = Color.FromHex("#DCD7CA");
            Content = mainStackLayout;
            BackgroundColor = Color.FromHex("#DCD7CA");

            Title = "About";
        }

        /// <summary>
        /// Only null or zero-length text fails, so text made only of spaces passes: "   " has
        /// length 3 and returns true. On failure the editor is tinted pink and the alert is shown
        /// without being awaited. On success the background goes to Color.Default, not the white
        /// set in the constructor.
        /// </summary>
        bool ValidateForm() {
            if(tbFeedback.Text == null || tbFeedback.Text.Length <= 0) {
                tbFeedback.BackgroundColor = Color.FromRgb(255, 153, 153);
                DisplayAlert("Alert", "Please enter feedback into the textbox.", "OK");
                return false;
            } else {
                tbFeedback.BackgroundColor = Color.Default;
                return true;
            }
        }

        /// <summary>
        /// Any difference between the two version strings counts as an update, not only a higher
        /// remote one: a local "1.2" against a remote "1.1" still prompts. A failed web call, a
        /// null result or a malformed install URL all end in the catch block, which logs the
        /// message and shows a retry alert.
        /// </summary>
        async void BtnCheckUpdates_Clicked(object sender, EventArgs e) {
            try {
                AppWebService aws = new AppWebService();

                Models.App version = await aws.GetCurrentVersion();

                if(DependencyService.Get<IAppInfo>().GetAppVersion() != version.CurrentVersion) {
                    if(await DisplayAlert("Update Check", "There is an update to the app. Would you like to download it?", "Yes", "No")) {
                        switch(Device.RuntimePlatform) {
                            case Device.iOS:
                                Device.OpenUri(new Uri(version.iOSInstallURL));
                                break;
                            case Device.Android:
                                Device.OpenUri(new Uri(version.AndroidInstallURL));
                                break;
                            // Platforms other than iOS and Android are sent to the iOS install
                            // link.
                            default:
                                Device.OpenUri(new Uri(version.iOSInstallURL));
                                break;
                        }
                    }
                } else {
                    await DisplayAlert("Update Check", "You have the current version of the app.", "OK");
                }
            } catch(Exception ex) {
                GASConnect.Track_App_Exception("ERROR CHECKING FOR UPDATE: " + ex.Message);
                await DisplayAlert("Update Check", "Unable to check for app updates. Please try again later.", "OK");
            }
        }

        /// <summary>
        /// The app version is read outside the try block, so only the location steps fall back on
        /// failure. A timeout after 10 seconds, a refused location request, or a null position
        /// (whose Latitude read throws) are all caught. In each case latitude and longitude stay 0,
        /// and the summary shows "Latitude: 0".
        /// </summary>
        async Task LoadInfo() {
            IGeolocator locator = CrossGeolocator.Current;
            string AppVersion = DependencyService.Get<IAppInfo>().GetAppVersion();
            Position position = null;
            double latitude = 0;
            double longitude = 0;
            try {
                position = await locator.GetPositionAsync(System.TimeSpan.FromSeconds(10));
                latitude = position.Latitude;
                longitude = position.Longitude;
            } catch(Exception ex) {
                GASConnect.Track_App_Exception("ERROR GETTING LOCATION: " + ex.Message);
            }
            // With no position on an Android phone, the result reads like "Device: Android -
            // Phone", a blank line, "App Version: …", a blank line, then "Latitude: 0" and
            // "Longitude: 0" on separate lines. The coordinates are formatted with the current
            // culture.
            lblLocInfo.Text = "Device: " + Device.RuntimePlatform + " - " + Device.Idiom.ToString() + "\n\nApp Version: " + AppVersion + "\n\nLatitude: " + latitude.ToString() + "\nLongitude: " + longitude.ToString();
        }

        /// <summary>
        /// The send button is hidden while the request runs, and only OnAppearing shows it again.
        /// After one send, whether it succeeds or fails, the user can't send again until the page
        /// reappears.
        /// </summary>
        async void BtnSendFeedback_Clicked(object sender, EventArgs e) {
            if(ValidateForm()) {
                IsBusy = true;

                btnSendFeedback.IsVisible = false;

                FeedbackWebService fws = new FeedbackWebService();

                // Backslashes in the device summary are doubled before it is joined to the
                // feedback, so "a\b" is sent as "a\\b". Feedback sent before the summary is
                // written goes without it.
                bool result = await fws.Submit(tbFeedback.Text + "\n\n" + (lblLocInfo.Text ?? "").Replace("\\", "\\\\"));
                lblResult.IsVisible = true;
                if(result) {
                    lblResult.Text = "Successfully sent feedback.";
                } else {
                    lblResult.Text = "Unsuccessfully sent feedback. Please click here and email feedback@example.com";
                    // On failure the result label itself becomes tappable and opens a mail link.
                    lblResult.GestureRecognizers.Add(new TapGestureRecognizer {
                        Command = new Command(() => {
                            Device.OpenUri(new Uri("mailto:feedback@example.com"));
                        })
                    });
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// Runs on every appearance, not only the first. It logs a page view and a settings event,
        /// shows the send button again after an earlier send, and refreshes the device summary
        /// while the indicator is visible.
        /// </summary>
        protected override async void OnAppearing() {
            IsBusy = true;
            GASConnect.Track_App_Page("About");
            GASConnect.Track_App_Event(GAEventCategory.Settings, "About Opened");
            btnSendFeedback.IsVisible = true;
            await LoadInfo();
            IsBusy = false;
        }
    }
}
