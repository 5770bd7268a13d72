/*
 * A customer search page with a header, a search entry and button, a busy indicator, a no-results
 * message and a result list. Pressing Return in the entry and tapping Search run the same handler.
 * That handler sends the trimmed text to BarsWebService and acts on the result: a null result
 * opens EnableLocation, an empty array shows the message, and any array becomes the list's items.
 * The indicator's visibility is bound to the page's IsBusy, so the handler toggles IsBusy instead
 * of touching the indicator. Selecting a row opens CustomerInfo modally for that row's ID.
 */
using System;
using Xamarin.Forms;
using TelveLix.Design;
using TelveLix.Services;
using TelveLix.Models;

namespace TelveLix.ContentPages
{
    class CustomerSearch : ContentPage
    {
        Entry tbCustomer;
        Label lblNoCustomer;
        /// <summary>
        /// Created at declaration; the other controls are created in the constructor.
        /// </summary>
        ListView lstCustomers = new ListView();
        ActivityIndicator ai;


			public CustomerSearch()
			{
				tbCustomer = new Entry();

				lblNoCustomer = new Label();
				ai = new ActivityIndicator();
				var headerStack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Start
				};

				// iOS gets 10 units of top padding only, Android gets 5 on every side, and other
				// platforms get none.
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
				// Android uses its own logo file; every other platform uses the same image as iOS.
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
				// Setting MainPage replaces the whole page tree with a fresh MainTabPage instead
				// of pushing onto the current navigation stack.
				elberelLogoImage.GestureRecognizers.Add(new TapGestureRecognizer
				{
					Command = new Command(() =>
					{
						Application.Current.MainPage = new MainTabPage();
					})
				});

				var gearImg = new Image();
				gearImg.Source = "gearheader.png";
				gearImg.HorizontalOptions = LayoutOptions.End;
				// The negative left margin of 40 lets the gear move into the space taken by the
				// centred, expanding logo.
				gearImg.Margin = new Thickness(-40, 0, 5, 0);
				gearImg.GestureRecognizers.Add(new TapGestureRecognizer
				{
					Command = new Command(() =>
					{
						// The push is not awaited, so the command returns before About is shown.
						Navigation.PushModalAsync(new About());
					})
				});



				headerStack.Children.Add(elberelLogoImage);
				headerStack.Children.Add(gearImg);


				lblNoCustomer.HorizontalTextAlignment = TextAlignment.Center;
				lblNoCustomer.Margin = new Thickness(10);
				lblNoCustomer.Text = "Sorry, unable to find customers by that name. Try searching for a different name that is at least 4 characters long.";
				lblNoCustomer.FontSize = 12;
				lblNoCustomer.TextColor = Color.Black;
				// Shown only by the search handler when a search returns zero results, and hidden
				// again at the start of each search.
				lblNoCustomer.IsVisible = false;

				tbCustomer.HorizontalOptions = LayoutOptions.FillAndExpand;
				tbCustomer.Margin = new Thickness(5, 5, 5, 0);
				// Return in the entry takes the same path as tapping Search.
				tbCustomer.Completed += TbCustomer_Completed;
				tbCustomer.Placeholder = "Enter customer name here";
				tbCustomer.PlaceholderColor = Color.FromHex("#808080");
				tbCustomer.BackgroundColor = Color.FromHex("#F5F5F5");
				tbCustomer.TextColor = Color.FromHex("#000000");

				Button btnSubmit = new Button();
				btnSubmit.Text = "Search";
				btnSubmit.TextColor = Color.FromRgb(204, 51, 51);
				btnSubmit.BackgroundColor = Color.FromHex("#DCD7CA");
				btnSubmit.Clicked += BtnSubmit_Clicked;
				btnSubmit.Margin = new Thickness(0, 0, 5, 0);
				btnSubmit.HorizontalOptions = LayoutOptions.End;



				var searchStack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
				};
				searchStack.Children.Add(tbCustomer);
				searchStack.Children.Add(btnSubmit);

				// The indicator always spins; only its visibility changes, through the IsBusy
				// binding to this page.
				ai.IsRunning = true;
				ai.IsEnabled = true;
				ai.BindingContext = this;
				ai.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");


				// Binding paths are plain strings that resolve against each item's properties; a
				// misspelled or renamed property leaves that cell field blank without an error.
				lstCustomers.ItemTemplate = new DataTemplate(typeof(CustomerSearchResult));
				lstCustomers.ItemTemplate.SetBinding(CustomerSearchResult.NameProperty, "Name");
				lstCustomers.ItemTemplate.SetBinding(CustomerSearchResult.AddressProperty, "AddressViewOneLine");
				lstCustomers.ItemTemplate.SetBinding(CustomerSearchResult.BHawksProperty, "IsBlackhawks");
				lstCustomers.ItemTemplate.SetBinding(CustomerSearchResult.TenzingProperty, "IsTenzing");
				lstCustomers.ItemTemplate.SetBinding(CustomerSearchResult.NewProperty, "NewBlackhawkCust");

				lstCustomers.SeparatorVisibility = SeparatorVisibility.None;
				lstCustomers.BackgroundColor = Color.FromHex("#DCD7CA");
				lstCustomers.VerticalOptions = LayoutOptions.FillAndExpand;
				lstCustomers.HasUnevenRows = true; //enables changing height of ListView cells - not the same as TableView
				// Selecting a row opens its customer modally using the item's ID. Reselecting the
				// same row without clearing the selection does not raise this event again, and a
				// cleared selection opens nothing.
				lstCustomers.ItemSelected += async (sender, e) => {
					// Items must be SearchTermResponse; any other type here throws on the cast.
					var obj = (SearchTermResponse)e.SelectedItem;
					if (obj == null)
						return;
					await Navigation.PushModalAsync(new CustomerInfo(obj.ID));
				};

				var locationStack = new StackLayout
				{
					Children = {
					headerStack,
					searchStack,
					new BoxView {Color = Color.FromHex("#6f6c62"), WidthRequest = 100, HeightRequest = 2},
					ai,
			        lblNoCustomer,
					lstCustomers
				}
				};
				locationStack.BackgroundColor = Color.FromHex("#DCD7CA");
				this.Content = locationStack;

				this.BackgroundColor = Color.FromHex("#DCD7CA");
				this.Title = "Customer Search";
		}

		/// <summary>
		/// Only records analytics; earlier results and the no-results message stay as they were.
		/// </summary>
		protected override void OnAppearing()
		{
			GASConnect.Track_App_Page("Customer Search");
			GASConnect.Track_App_Event(GAEventCategory.CustomerSearch, "Customer Search Opened");
		}

        private void TbCustomer_Completed(object sender, EventArgs e)
        {
            // Forwards the Entry as sender; the handler ignores both arguments.
            BtnSubmit_Clicked(sender, e);
        }

        protected async void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            // The event text holds the raw entry text, before trimming.
            GASConnect.Track_App_Event(GAEventCategory.CustomerSearch, "Search for customer: " + tbCustomer.Text);
            IsBusy = true;
            lblNoCustomer.IsVisible = false;

            BarsWebService barsWebService = new BarsWebService();
            // Null text becomes empty and outer spaces are removed, so "  Smith " is sent as
            // "Smith".
            var bars = await barsWebService.GetBarsAsync((tbCustomer.Text ?? "").Trim());
            // On null the list keeps the rows from any earlier search.
            if (bars == null)
            {
                await Navigation.PushModalAsync(new EnableLocation());
            }
            else
            {
                // An empty array both shows the message and becomes the items source, which clears
                // earlier rows.
                if (bars.Length < 1)
                {
                    lblNoCustomer.IsVisible = true;
                }
                lstCustomers.ItemsSource = bars;
            }
            // Runs after either branch, including after the awaited EnableLocation push.
            IsBusy = false;
        }
    }
}
