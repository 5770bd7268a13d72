/*
 * A tabbed page that shows one customer's details in four category tabs: Wine, Spirits, Beer and
 * Non-Alcoholic. The constructor stores the customer ID and adds empty tabs so the page has tabs
 * before any data arrives. Each time the page appears, OnAppearing fetches the customer through
 * CustomerWebService using that stored ID. If the fetch returns null, it pushes EnableLocation
 * modally. Otherwise it replaces all four tabs with new ones built from the result.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using TelveLix.Services;

namespace TelveLix.ContentPages
{
    class CustomerInfo : TabbedPage
    {
		#region Fields
		/// <summary>
		/// Read by OnAppearing for the fetch; it stays empty when the parameterless constructor is
		/// used.
		/// </summary>
		private string CustomerID = "";
		#endregion
		/// <summary>
		/// Builds no tabs and leaves CustomerID empty, so OnAppearing would fetch with an empty ID.
		/// </summary>
		public CustomerInfo(){}

        public CustomerInfo(string custID)
        {
            this.BarBackgroundColor = Color.FromHex("#E0E0E0");
            this.SelectedTabColor = Color.FromHex("#cc3333");
            this.UnselectedTabColor = Color.FromHex("#6F6F6F");

            // These placeholder tabs are built without customer data; OnAppearing discards them
            // once the fetch succeeds.
            CustomerDetailWine wineContentPage = new CustomerDetailWine()
            {
                Title = "Wine",
                Icon = "WHITE_WINE"
            };

            CustomerDetailSpirits spiritsContentPage = new CustomerDetailSpirits()
            {
                Title = "Spirits",
                Icon = "COCKTAIL"
            };

            CustomerDetailBeer beerContentPage = new CustomerDetailBeer()
            {
                Title = "Beer",
                Icon = "BEER_MUG"
            };

            CustomerDetailNonAlc nonAlcContentPage = new CustomerDetailNonAlc()
            {
                Title = "Non-Alcoholic",
                Icon = "BOTTLED_WATER"
            };

            Children.Add(wineContentPage);
            Children.Add(spiritsContentPage);
            Children.Add(beerContentPage);
            Children.Add(nonAlcContentPage);

            CustomerID = custID;
        }

        protected async override void OnAppearing()
        {
            GASConnect.Track_App_Page("Customer Information");
            GASConnect.Track_App_Event(GAEventCategory.CustomerDetail, "Customer Detail Opened");
            CustomerWebService customerWebService = new CustomerWebService();
            customerWebService.CustomerID = CustomerID;

            // Runs on every appearance, including returning from a modal, so the fetch and tab
            // rebuild repeat each time.
            var custInfo = await customerWebService.GetCustInfoAsync();
            // On a null result the placeholder (or previously loaded) tabs stay in place, and
            // EnableLocation is shown on top of them.
            if (custInfo == null)
            {
                await Navigation.PushModalAsync(new EnableLocation());
            } else
            {
                CustomerDetailWine wineContentPage = new CustomerDetailWine(custInfo)
                {
                    Title = "Wine",
                    Icon = "WHITE_WINE"
                };

                CustomerDetailSpirits spiritsContentPage = new CustomerDetailSpirits(custInfo)
                {
                    Title = "Spirits",
                    Icon = "COCKTAIL"
                };

                CustomerDetailBeer beerContentPage = new CustomerDetailBeer(custInfo)
                {
                    Title = "Beer",
                    Icon = "BEER_MUG"
                };

                CustomerDetailNonAlc nonAlcContentPage = new CustomerDetailNonAlc(custInfo)
                {
                    Title = "Non-Alcoholic",
                    Icon = "BOTTLED_WATER"
                };

                // Clearing first keeps repeated appearances from stacking a second set of four
                // tabs after the first.
                Children.Clear();

                Children.Add(wineContentPage);
                Children.Add(spiritsContentPage);
                Children.Add(beerContentPage);
                Children.Add(nonAlcContentPage);
            }
        }
    }
}
