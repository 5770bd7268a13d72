/*
 * Builds a brand search page with two steps: the typed text is sent to BarsWebService to get
 * matching brands, and tapping a brand fetches BarDistance results for that brand's ID. Pressing
 * Search or finishing the Entry runs BtnSubmit_Clicked, which fills lstBrands.
 * LstBrands_ItemSelected then fills lstCustomers, and tapping a customer opens CustomerInfo for
 * it. The handlers share the page's IsBusy flag, which drives the spinner, and they toggle the two
 * lists and two no-result labels so each step shows its own state. The search area or a login
 * prompt is shown according to App._user's IsUserLoggedIn binding.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Newtonsoft.Json;
using TelveLix.Services;
using TelveLix.Models;
using FormsBinding = Xamarin.Forms.Binding;

namespace TelveLix.ContentPages
{
	class BrandSearch : ContentPage
	{
        /// <summary>
        /// Both lists sit in the same layout. After a search, the handlers show one and hide the
        /// other, so the brand stage and the customer stage take turns in the same space.
        /// </summary>
        ListView lstCustomers = new ListView();
        ListView lstBrands = new ListView();
        Entry tbBrand;
        Label lblNoBrands;
        Label lblNoCustomer;
        ActivityIndicator ai;
        StackLayout slLoggedIn;
        StackLayout slNotLoggedIn;

        public BrandSearch()
		{
            tbBrand = new Entry();

            lblNoBrands = new Label();
            lblNoCustomer = new Label();
            ai = new ActivityIndicator();
            slLoggedIn = new StackLayout();
            slNotLoggedIn = new StackLayout();

            StackLayout hlStart = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start
            };

            // iOS gets only a 10-unit top padding, Android gets 5 on every side, and any other
            // platform gets none.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    hlStart.Padding = new Thickness(0, 10, 0, 0);
                    break;
                case Device.Android:
                    hlStart.Padding = new Thickness(5);
                    break;
                default:
                    hlStart.Padding = new Thickness(0);
                    break;
            }

            hlStart.Margin = new Thickness(0, 0, 0, 0);
            hlStart.BackgroundColor = Color.FromRgb(204, 51, 51);

            Image imgHeader = new Image();
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    imgHeader.Source = "elberelLogo-hori.png";
                    break;
                case Device.Android:
                    imgHeader.Source = "wotlogohori.png";
                    break;
                default:
                    imgHeader.Source = "elberelLogo-hori.png";
                    break;
            }

            imgHeader.HorizontalOptions = LayoutOptions.CenterAndExpand;
            // Tapping the logo replaces Application.Current.MainPage with a new MainTabPage
            // instead of pushing a page, so the current page and its modal stack are dropped.
            imgHeader.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        Application.Current.MainPage = new MainTabPage();
                    })
                });


            //gear icon in header, navigates to about page when tapped
            Image imgAbout = new Image();
            imgAbout.Source = "gearheader.png";
            imgAbout.HorizontalOptions = LayoutOptions.End;
            // The negative left margin pulls the gear 40 units back into the space claimed by the
            // CenterAndExpand logo beside it.
            imgAbout.Margin = new Thickness(-40, 0, 5, 0);
            imgAbout.GestureRecognizers.Add(
             new TapGestureRecognizer
             {
                 Command = new Command(() => Navigation.PushModalAsync(new About()))
             });

            hlStart.Children.Add(imgHeader);
            hlStart.Children.Add(imgAbout);

            lblNoBrands.HorizontalTextAlignment = TextAlignment.Center;
            lblNoBrands.Margin = new Thickness(10);
            lblNoBrands.Text = "Sorry, unable to find brand. Try searching for a different brand that is at least 4 characters long.";
            lblNoBrands.FontSize = 12;
            lblNoBrands.TextColor = Color.Black;
            // This label and lblNoCustomer start hidden. The handlers set them visible only when a
            // search returns nothing.
            lblNoBrands.IsVisible = false;

            lblNoCustomer.HorizontalTextAlignment = TextAlignment.Center;
            lblNoCustomer.Margin = new Thickness(10);
            lblNoCustomer.Text = "Sorry, unable to find customers that have purchased that brand near your location. Try selecting a different brand.";
            lblNoCustomer.FontSize = 12;
            lblNoCustomer.TextColor = Color.Black;
            lblNoCustomer.IsVisible = false;

            tbBrand.HorizontalOptions = LayoutOptions.FillAndExpand;
            tbBrand.Margin = new Thickness(5, 5, 5, 0);
            // Pressing return in the entry runs the same code as the Search button through
            // TbBrand_Completed.
            tbBrand.Completed += TbBrand_Completed;
            tbBrand.Placeholder = "Enter brand name here";
            tbBrand.PlaceholderColor = Color.FromHex("#808080");
            tbBrand.BackgroundColor = Color.FromHex("#F5F5F5");
            tbBrand.TextColor = Color.FromHex("#000000");

            Button btnSubmit = new Button
            {
                Text = "Search",
                TextColor = Color.FromRgb(204, 51, 51)
            };
            btnSubmit.BackgroundColor = Color.FromHex("#DCD7CA");
            btnSubmit.Clicked += BtnSubmit_Clicked;
            btnSubmit.Margin = new Thickness(0, 0, 5, 0);
            btnSubmit.HorizontalOptions = LayoutOptions.End;

            StackLayout slSearchFields = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    tbBrand,
                    btnSubmit
                }

            };

            // The indicator is always running. Only its visibility changes, bound to the page's
            // own IsBusy, which the handlers set around each web call.
            ai.IsRunning = true;
            ai.IsEnabled = true;
            ai.BindingContext = this;
            ai.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");

            //listview of brands, on tap opens cust list passing brand id
            lstBrands.ItemTemplate = new DataTemplate(typeof(Design.BrandResult));
            // Rows bind to "Name". LstBrands_ItemSelected reads the selected item as
            // BrandAutocomplete.
            lstBrands.ItemTemplate.SetBinding(Design.BrandResult.NameProperty, "Name");
            lstBrands.SeparatorVisibility = SeparatorVisibility.None;
            lstBrands.BackgroundColor = Color.FromHex("#DCD7CA");
            lstBrands.VerticalOptions = LayoutOptions.FillAndExpand;
            lstBrands.HasUnevenRows = true;

            //listview of customers, on tap opens that cust
            lstCustomers.ItemTemplate = new DataTemplate(typeof(Design.CustomerSearchResult));
            // These paths are resolved on each BarDistance item. "Bar." paths read the nested Bar
            // object, while DistanceView is read from the BarDistance itself.
            lstCustomers.ItemTemplate.SetBinding(Design.CustomerSearchResult.NameProperty, "Bar.Name");
            lstCustomers.ItemTemplate.SetBinding(Design.CustomerSearchResult.AddressProperty, "Bar.AddressViewOneLine");
            lstCustomers.ItemTemplate.SetBinding(Design.CustomerSearchResult.DistanceProperty, "DistanceView");
            lstCustomers.ItemTemplate.SetBinding(Design.CustomerSearchResult.BHawksProperty, "Bar.IsBlackhawks");
            lstCustomers.ItemTemplate.SetBinding(Design.CustomerSearchResult.TenzingProperty, "Bar.IsTenzing");
            lstCustomers.ItemTemplate.SetBinding(Design.CustomerSearchResult.NewProperty, "Bar.NewBlackhawkCust");
            lstCustomers.SeparatorVisibility = SeparatorVisibility.None;
            lstCustomers.BackgroundColor = Color.FromHex("#DCD7CA");
            lstCustomers.VerticalOptions = LayoutOptions.FillAndExpand;
            lstCustomers.HasUnevenRows = true;
            lstBrands.ItemSelected += LstBrands_ItemSelected;
            // A null SelectedItem, or an item that is not a BarDistance, is ignored. Otherwise the
            // Bar's ID is passed to CustomerInfo, which opens as a modal page.
            lstCustomers.ItemSelected += async (sender, e) =>
            {
                BarDistance b = e.SelectedItem as BarDistance;
                if (b == null)
                    return;
                await Navigation.PushModalAsync(new CustomerInfo(b.Bar.ID));
            };

            // Children stack top to bottom in the order they are added: search row, divider,
            // spinner, the two messages, then the two lists.
            slLoggedIn.Children.Add(slSearchFields);
            slLoggedIn.Children.Add(new BoxView{Color=Color.FromHex("#6f6c62"), WidthRequest=100,HeightRequest=2});
            slLoggedIn.Children.Add(ai);
            slLoggedIn.Children.Add(lblNoBrands);
            slLoggedIn.Children.Add(lblNoCustomer);
            slLoggedIn.Children.Add(lstBrands);
            slLoggedIn.Children.Add(lstCustomers);
            slLoggedIn.VerticalOptions = LayoutOptions.FillAndExpand;


            Label lblLogin = new Label
            {
                Text = "You must be logged in to be able to access this.",
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10),
                TextColor = Color.Black,
            };

            Button btnLogin = new Button
            {
                Text = "Login",
                TextColor = Color.FromRgb(204, 51, 51)
            };
            btnLogin.BackgroundColor = Color.FromHex("#DCD7CA");
            btnLogin.Clicked += async (sender, ea) =>
            {
                await Navigation.PushModalAsync(new Login());
            };
            btnLogin.Margin = new Thickness(0, 0, 5, 0);
            btnLogin.HorizontalOptions = LayoutOptions.Center;

            slNotLoggedIn.Children.Add(lblLogin);
            slNotLoggedIn.Children.Add(btnLogin);

            // The two sections bind to the same IsUserLoggedIn value, one directly and one through
            // InverseBoolConverter. BindingContext holds the App._user object present when the
            // page is built, so assigning a new object to App._user later does not rebind these
            // sections.
            this.slNotLoggedIn.SetBinding(ContentView.IsVisibleProperty, "IsUserLoggedIn", converter: new GlobalResources.InverseBoolConverter());
            this.slNotLoggedIn.BindingContext = App._user;
            this.slLoggedIn.SetBinding(ContentView.IsVisibleProperty, "IsUserLoggedIn");
            this.slLoggedIn.BindingContext = App._user;

            StackLayout tabContent = new StackLayout
            {
                Children =
                {
                    hlStart,
                    slNotLoggedIn,
                    slLoggedIn
                }
            };

            tabContent.BackgroundColor = Color.FromHex("#DCD7CA");
            Content = tabContent;
            this.BackgroundColor = Color.FromHex("#DCD7CA");
            this.Title = "Brand Search";
        }        

        /// <summary>
        /// Runs when a brand row is selected. It looks up BarDistance results by the brand's ID and
        /// moves the page to the customer stage only when at least one result comes back.
        /// </summary>
        private async void LstBrands_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var brand = e.SelectedItem as BrandAutocomplete;
            if (brand == null)
                return;
            // IsBusy is set back to false after the if/else chain, whichever branch runs.
            IsBusy = true;
            lblNoCustomer.IsVisible = false;
            GASConnect.Track_App_Event(GAEventCategory.CustomerSearch, "Search for customers for brand: " + brand.Name);
            // Copies the chosen brand's name into the entry, so a later Search uses that exact
            // name.
            this.tbBrand.Text = brand.Name;
            BarsWebService service = new BarsWebService();
            var response = await service.GetBarsByBrandAsync(brand.ID);
            // A null response leads to the EnableLocation modal, and both lists keep their current
            // state.
            if (response == null)
            {
                await Navigation.PushModalAsync(new EnableLocation());
            }
            else if (response.BarDistances.Count < 1)
            {
                // With zero results, the brand list stays visible, so another brand can be picked
                // right away.
                lblNoCustomer.IsVisible = true;
            }
            else
            {
                // Hides the brands and shows the customers list with the new results.
                lstBrands.IsVisible = false;
                lstCustomers.IsVisible = true;
                lstCustomers.ItemsSource = response.BarDistances;
            }

            IsBusy = false;

        }


        /// <summary>
        /// Runs each time the page appears, so a page view and an "opened" event are sent on every
        /// return to this page, not only on the first.
        /// </summary>
        protected override void OnAppearing()
        {
            GASConnect.Track_App_Page("Brand Search");
            GASConnect.Track_App_Event(GAEventCategory.BrandSearch, "Brand Search Opened");
        }

        /// <summary>
        /// Forwards to the button handler with the same arguments, so both triggers share one
        /// search path.
        /// </summary>
        private void TbBrand_Completed(object sender, EventArgs e)
        {
            BtnSubmit_Clicked(sender, e);
        }

        /// <summary>
        /// Every search first returns the page to the brand stage. It hides the no-brands message
        /// and the customers list and shows the brand list before calling the service with the raw
        /// entry text.
        /// </summary>
        protected async void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            GASConnect.Track_App_Event(GAEventCategory.BrandSearch, "Search for brand: " + this.tbBrand.Text);
            IsBusy = true;
            lblNoBrands.IsVisible = false;
            lstCustomers.IsVisible = false;
            lstBrands.IsVisible = true;

            BarsWebService service = new BarsWebService();
            var results = await service.GetBrandAutocompleteAsync(this.tbBrand.Text);
            // Results are read as an array through Length. When it is empty, only the message is
            // shown and ItemsSource is not reset, so brands from an earlier search stay listed
            // under it.
            if (results.Length < 1)
            {
                lblNoBrands.IsVisible = true;
            }            
            else
            {
                lstBrands.ItemsSource = results;
            }

          
            // The spinner is hidden once either branch has finished.
            IsBusy = false;
        }
    }

}
