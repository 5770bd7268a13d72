/*
 * Lets the user sign in with a username and password or, when already signed in, shows the stored
 * user name and a logout button. Both panels are built once in the constructor, and their
 * visibility is bound to App._user.IsUserLoggedIn, so that flag decides which one shows; the page
 * is never rebuilt. Submitting, by button or by completing the password entry, calls LoginService.
 * On success it stores the credentials and closes the modal; on failure it writes the reason into
 * a label. The page's own IsBusy drives the spinner and blocks a second submit while a request is
 * outstanding.
 */
using System;
using Xamarin.Forms;

namespace TelveLix.ContentPages
{
    class Login : ContentPage
    {
        /// <summary>
        /// These are kept as fields because the submit handler reads the entries and writes the
        /// status label after the constructor has returned.
        /// </summary>
        Entry tbUsername;
        Entry tbPassword;
        ActivityIndicator ai;
        Button btnSubmit;
        Label lblNotLoggedIn;
        StackLayout slLoggedIn;
        StackLayout slNotLoggedIn;

        public Login()
        {
            tbUsername = new Entry();
            tbPassword = new Entry();
            ai = new ActivityIndicator();
            btnSubmit = new Button();
            lblNotLoggedIn = new Label();
            slLoggedIn = new StackLayout();
            slNotLoggedIn = new StackLayout();

            var layout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
            };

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
            layout.BackgroundColor = Color.FromRgb(204, 51, 51);

            Image logoImg = new Image();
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
                Application.Current.MainPage = new MainTabPage();
            });
            logoImg.GestureRecognizers.Add(logoTapGestureRecognizer);

            Image backArrow = new Image();
            backArrow.Source = "backdoublearrow.png";
            backArrow.HorizontalOptions = LayoutOptions.Start;
            backArrow.Margin = new Thickness(0,0,-35,0);
            var backArrowTapGestureRecognizer = new TapGestureRecognizer();
            backArrowTapGestureRecognizer.Command = new Command(() => {
                Navigation.PopModalAsync();
            });
            backArrow.GestureRecognizers.Add(backArrowTapGestureRecognizer);

            layout.Children.Add(backArrow);
            layout.Children.Add(logoImg);

            Label lblHeader = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                Text = "Login using your FENTATRA credentials"
            };

            Label lblUser = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.Black,
                Margin = new Thickness(10,0),
                Text = "Username:"
            };
            tbUsername.HorizontalOptions = LayoutOptions.FillAndExpand;
            tbUsername.Margin = new Thickness(10, 0);
            tbUsername.BackgroundColor = Color.FromHex("#FFFFFF");
            tbUsername.TextColor = Color.FromHex("#000000");
            // The doubled backslash is a C# escape, so the hint shows the domain, one backslash
            // and then the user name.
            tbUsername.Placeholder = "FENTATRA\\username";
            tbUsername.PlaceholderColor = Color.FromHex("#808080");
            // Prefills the last saved user name; a null, empty or whitespace value leaves the
            // entry blank.
            var username = GlobalResources.Credentials.UserName;
            if (!string.IsNullOrWhiteSpace(username))
            {
                tbUsername.Text = username;
            }

            Label lblPass = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.Black,
                Margin = new Thickness(10, 0),
                Text = "Password:"
            };
            tbPassword.HorizontalOptions = LayoutOptions.FillAndExpand;
            tbPassword.Margin = new Thickness(10, 0);
            tbPassword.BackgroundColor = Color.FromHex("#FFFFFF");
            tbPassword.TextColor = Color.FromHex("#000000");
            tbPassword.IsPassword = true;
            // Completing the password entry, for example by pressing return on the keyboard,
            // submits the form just as the button does.
            tbPassword.Completed += TbPassword_Completed;

            // The spinner is always running; only its visibility, bound below, decides whether it
            // is seen.
            ai.IsRunning = true;
            ai.IsEnabled = true;
            // Binds to this page's IsBusy, which is set while a login request is pending.
            ai.BindingContext = this;
            ai.SetBinding(ActivityIndicator.IsVisibleProperty, new Binding("IsBusy"));

            btnSubmit.TextColor = Color.FromRgb(204, 51, 51);
            btnSubmit.BackgroundColor = Color.FromHex("#DCD7CA");
            btnSubmit.FontSize = 20;
            btnSubmit.Margin = new Thickness(0,20);
            btnSubmit.Text = "Login";
            btnSubmit.Clicked += BtnSubmit_Clicked;

            // Starts with no text; BtnSubmit_Clicked fills it with a failure or error message.
            lblNotLoggedIn.Margin = new Thickness(10, 0);

            slNotLoggedIn.Children.Add(lblHeader);
            slNotLoggedIn.Children.Add(lblUser);
            slNotLoggedIn.Children.Add(tbUsername);
            slNotLoggedIn.Children.Add(lblPass);
            slNotLoggedIn.Children.Add(tbPassword);
            slNotLoggedIn.Children.Add(ai);
            slNotLoggedIn.Children.Add(btnSubmit);
            slNotLoggedIn.Children.Add(lblNotLoggedIn);


            Label lblHeaderLogged = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                Text = "You are currently logged in with the following FENTATRA credentials"
            };

            // The text is built once here from the stored user name, so it does not follow later
            // changes to the credentials while this page instance lives.
            Label lblUsernameLogged = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 20, 0, 0),
                Text = "Username: " + GlobalResources.Credentials.UserName
            };

            Button btnLogout = new Button
            {
                Text = "Logout",
                TextColor = Color.FromRgb(204, 51, 51),
                BackgroundColor = Color.FromHex("#DCD7CA"),
                Margin = new Thickness(0, 0, 5, 0),
                HorizontalOptions = LayoutOptions.Center
            };

            btnLogout.BackgroundColor = Color.FromHex("#DCD7CA");
            // Clears the stored credentials and sets the flag that both panels' visibility is
            // bound to back to false; calling OnAppearing afterwards only repeats the analytics
            // calls in that method.
            btnLogout.Clicked += async (sender, ea) =>
            {
                GlobalResources.Credentials.DeleteCredentials();
                App._user.IsUserLoggedIn = false;
                this.OnAppearing();
            };

            slLoggedIn.Children.Add(lblHeaderLogged);
            slLoggedIn.Children.Add(lblUsernameLogged);
            slLoggedIn.Children.Add(btnLogout);

            // This panel binds to the same flag as the logged-in panel but passes it through
            // GlobalResources.InverseBoolConverter, and App._user is the source for both.
            slNotLoggedIn.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUserLoggedIn",
                converter: new GlobalResources.InverseBoolConverter()));
            slNotLoggedIn.BindingContext = App._user;

            slLoggedIn.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUserLoggedIn"));
            slLoggedIn.BindingContext = App._user;

            var content = new StackLayout
            {
                Children = {
                    layout,
                    slNotLoggedIn,
                    slLoggedIn
                }
            };
            content.BackgroundColor = Color.FromHex("#DCD7CA");

            this.Content = content;
            this.BackgroundColor = Color.FromHex("#DCD7CA");

            this.Title = "Login";

            // Requests keyboard focus for the user name entry so typing can begin there.
            tbUsername.Focus();
        }

        private void TbPassword_Completed(object sender, EventArgs e)
        {
            // Reuses the button handler, so the busy guard and the empty-field check apply to both
            // paths.
            BtnSubmit_Clicked(sender, e);
        }

        protected override void OnAppearing()
        {
            // Each appearance, including the call made by logout, records a page view and a
            // Settings-category event through GASConnect.
            TelveLix.Services.GASConnect.Track_App_Page("Login Page");
            TelveLix.Services.GASConnect.Track_App_Event(TelveLix.Services.GAEventCategory.Settings, "Login Page Opened");
        }

        /// <summary>
        /// An async void event handler: any exception is caught here and shown in the label,
        /// because nothing awaits this method to receive it. A press while a login is pending
        /// does nothing.
        /// </summary>
        async void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            // IsBusy is the page's own property; setting it also shows the spinner through its
            // binding.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                // If either field is empty or whitespace, nothing is sent and no message appears;
                // IsBusy is simply cleared again.
                if (!string.IsNullOrWhiteSpace(tbUsername.Text) && !string.IsNullOrWhiteSpace(tbPassword.Text))
                {
                    var loginService = new Services.LoginService();
                    var loginResponse = await loginService.LoginUser(tbUsername.Text, tbPassword.Text);

                    // The flag is set from the response before branching, so a failed attempt also
                    // marks the user as logged out.
                    App._user.IsUserLoggedIn = loginResponse.IsValid;
                    if (loginResponse.IsValid)
                    {
                        // Credentials are saved only after the service accepts them;
                        // MainTabPage.OnAppearing later reads these to sign in without this page.
                        GlobalResources.Credentials.SaveCredentials(tbUsername.Text, tbPassword.Text);

                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        // The service's message is appended; for example, a response message "Bad
                        // password" shows as "Login Failed. Bad password".
                        lblNotLoggedIn.Text = "Login Failed. " + loginResponse.Message;
                    }
                }
            }
            catch (Exception x)
            {
                // An exception from the service or from navigation lands here, and its message is
                // shown with an "ERROR: " prefix.
                lblNotLoggedIn.Text = "ERROR: " + x.Message;
            }
            // This runs after both success and failure, because the catch absorbs the exception,
            // so the guard at the top is released for a retry.
            IsBusy = false;
        }
    }
}
