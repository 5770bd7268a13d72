/*
 * A notice page telling users that the apps are being retired and pointing them to the website.
 * The constructor builds a header that shows only the logo and has no tap actions. Below it sit a
 * notice chosen by platform, a button that opens the site, an instructions label and two buttons
 * for home-screen shortcut guides. Each button's handler calls Device.OpenUri with its own fixed
 * address, which hands the address to the device to open outside the app.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;


namespace TelveLix.ContentPages
{
    class Decommission : ContentPage
    {
        /// <summary>
        /// Each button opens one fixed address through its own Clicked handler.
        /// </summary>
        Button btnOpenELBEREL;
        Button btnOpenIOS;
        Button btnOpenAndroid;

        /// <summary>
        /// Code that constructs this page gets an obsolete warning; on the handlers, the attribute
        /// also keeps their Device.OpenUri calls from warning inside them.
        /// </summary>
        [Obsolete]
        public Decommission()
        {
            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start
            };

            // The padding matches the search page header: 10 units of top padding on iOS, 5 on
            // every side on Android, and none elsewhere.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    headerStack.Padding = new Thickness(0, 10, 0, 0);
                    break;
                case Device.Android:
                    headerStack.Padding = new Thickness(5);
                    break;
                default:
                    headerStack.Padding = new Thickness(0);
                    break;
            }
            headerStack.Margin = new Thickness(0, 0, 0, 0);
            headerStack.BackgroundColor = Color.FromRgb(204, 51, 51);

            var elberelLogoImage = new Image();
            // The same per-platform logo choice as the search page, but with no tap recognizer, so
            // tapping the logo here goes nowhere.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    elberelLogoImage.Source = "elberelLogo-hori.png";
                    break;
                case Device.Android:
                    elberelLogoImage.Source = "wotlogohori.png";
                    break;
                default:
                    elberelLogoImage.Source = "elberelLogo-hori.png";
                    break;
            }
            elberelLogoImage.HorizontalOptions = LayoutOptions.CenterAndExpand;



            headerStack.Children.Add(elberelLogoImage);





            // Label.Padding gives the text 10 units of inner space on every side, separate from
            // any margin.
            Label lblNotice = new Label();
            lblNotice.HorizontalTextAlignment = TextAlignment.Center;
            lblNotice.TextColor = Color.Black;
            lblNotice.Padding = new Thickness(10);

            // The iOS text adds a sentence about allowing the browser location access; Android and
            // all other platforms share the shorter text.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    lblNotice.Text = "The Sollemex IT Team is decommissioning the What's on Tap iOS and Android apps. The What's on Tap website will continue to be the best place to find Sollemex brands and products available at customer locations. For easier access, we recommend users create a website shortcut on their mobile device's home screen. Please make sure that your device's web browser is allowed location access in your device settings.";
                    break;
                case Device.Android:
                    lblNotice.Text = "The Sollemex IT Team is decommissioning the What's on Tap iOS and Android apps. The What's on Tap website will continue to be the best place to find Sollemex brands and products available at customer locations. For easier access, we recommend users create a website shortcut on their mobile device's home screen.";
                    break;
                default:
                    lblNotice.Text = "The Sollemex IT Team is decommissioning the What's on Tap iOS and Android apps. The What's on Tap website will continue to be the best place to find Sollemex brands and products available at customer locations. For easier access, we recommend users create a website shortcut on their mobile device's home screen.";
                    break;
            }


            btnOpenELBEREL = new Button();

            btnOpenELBEREL.TextColor = Color.FromRgb(204, 51, 51);
            btnOpenELBEREL.BackgroundColor = Color.FromHex("#DCD7CA");
            btnOpenELBEREL.FontSize = 20;
            // Thickness(0, 20) sets no horizontal margin and 20 units above and below each button.
            btnOpenELBEREL.Margin = new Thickness(0, 20);
            // The button's caption is the address itself; keep it matching the URI opened in
            // btnOpenELBEREL_Clicked.
            btnOpenELBEREL.Text = "https://m.wotsite.example/";
            btnOpenELBEREL.Clicked += btnOpenELBEREL_Clicked;


            Label lblInstructions = new Label();
            lblInstructions.HorizontalTextAlignment = TextAlignment.Center;
            lblInstructions.TextColor = Color.Black;
            lblInstructions.Padding = new Thickness(10);
            lblInstructions.Text = "You can still add an icon on your home screen to replace this app on your device. Instructions can be found below.";

            // Both instruction buttons are shown on every platform; nothing here hides the guide
            // for the other platform.
            btnOpenIOS = new Button();
            btnOpenIOS.TextColor = Color.FromRgb(204, 51, 51);
            btnOpenIOS.BackgroundColor = Color.FromHex("#DCD7CA");
            btnOpenIOS.FontSize = 20;
            btnOpenIOS.Margin = new Thickness(0, 20);
            btnOpenIOS.Text = "Tap here for iOS instructions";
            btnOpenIOS.Clicked += btnOpenIOS_Clicked;

            btnOpenAndroid = new Button();
            btnOpenAndroid.TextColor = Color.FromRgb(204, 51, 51);
            btnOpenAndroid.BackgroundColor = Color.FromHex("#DCD7CA");
            btnOpenAndroid.FontSize = 20;
            btnOpenAndroid.Margin = new Thickness(0, 20);
            btnOpenAndroid.Text = "Tap here for Android instructions";
            btnOpenAndroid.Clicked += btnOpenAndroid_Clicked;

            // The children stack top to bottom in this order; there is no ScrollView, so the long
            // notice text can push the lower buttons off smaller screens.
            var locationStack = new StackLayout
            {
                Children = {
                    headerStack,
                    lblNotice,
                    btnOpenELBEREL,
                    lblInstructions,
                    btnOpenIOS,
                    btnOpenAndroid
                }
            };

            locationStack.BackgroundColor = Color.FromHex("#DCD7CA");
            this.Content = locationStack;


            this.BackgroundColor = Color.FromHex("#DCD7CA");
            this.Title = "About";

        }



        /// <summary>
        /// This handler is marked async but awaits nothing, so it runs synchronously; OpenUri
        /// leaves the app for the external handler.
        /// </summary>
        [Obsolete]
        private async void btnOpenELBEREL_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://m.wotsite.example/"));
        }

        [Obsolete]
        private async void btnOpenIOS_Clicked(object sender, EventArgs e)
        {
            // Opens the iOS guide whatever the device's platform.
            Device.OpenUri(new Uri("https://www.howtogeek.com/667910/how-to-add-a-website-to-your-iphone-or-ipad-home-screen/"));
        }

        [Obsolete]
        private async void btnOpenAndroid_Clicked(object sender, EventArgs e)
        {
            // Opens the Android guide whatever the device's platform.
            Device.OpenUri(new Uri("https://www.howtogeek.com/667938/how-to-add-a-website-to-your-android-home-screen/"));
        }



    }
}
