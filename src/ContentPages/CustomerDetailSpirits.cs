/*
 * Shows one customer location's details and the spirits products sold there, with a picker that
 * filters the product list by category. The parameterless constructor builds only a header bar and
 * a loading indicator, while the CustomerInfo constructor builds the full view. That constructor
 * fills the shared products list, collects distinct categories into the sorted set, and puts their
 * names in the picker after a leading "all" entry. The picker handler reads those same fields to
 * swap the list's items source. Address and phone taps ask for confirmation before handing a maps
 * or tel URI to the operating system.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelveLix.Models;
using Xamarin.Forms;
using System.Net.Http;

namespace TelveLix.ContentPages
{
    class CustomerDetailSpirits : ContentPage
    {
        private string CustomerID = "";
        /// <summary>
        /// This text is the picker's first entry, and the handler compares the selected text
        /// against it to show the unfiltered list. A category whose name matched this text exactly
        /// would also show everything.
        /// </summary>
        private string AllCategory = "Select a spirit category";
        private Picker pickCategory = new Picker();
        /// <summary>
        /// Only products whose Type equals this value through Equals are kept, so Type must compare
        /// equal to the int 1.
        /// </summary>
        private int selectedType = 1;
        /// <summary>
        /// Filled by the detail constructor with type-1 products sorted by name; the handler
        /// filters this list and shows it unchanged when the "all" entry is picked.
        /// </summary>
        private List<Product> products = new List<Product>();
        /// <summary>
        /// SortedSet drops any category that compares equal to one already added, so each distinct
        /// category gives one picker entry. Its ordering is the picker order after the first entry.
        /// </summary>
        private SortedSet<Category> categories = new SortedSet<Category>();

		/// <summary>
		/// Shared by both constructors, each of which sets its source and adds the same tap
		/// handler.
		/// </summary>
		private Image imgHeader = new Image();

		/// <summary>
		/// If we don't have a customerInfo object, build a ContentPage that is basically just a loading screen to wait for data
		/// </summary>
		public CustomerDetailSpirits()
		{
			var backStackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Start,
				Padding = new Thickness(0),
				Margin = new Thickness(0, 0, 0, 0),
				BackgroundColor = Color.FromRgb(204, 51, 51)
				
			};
			// Chooses the header padding and logo per platform; the default branch matches iOS.
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
                    backStackLayout.Padding = new Thickness(0, 10, 0, 0);
                    imgHeader.Source = "elberelLogo-hori.png";
                    break;
				case Device.Android:
                    backStackLayout.Padding = new Thickness(5, 5, 5, 5);
                    imgHeader.Source = "wotlogohori.png";
                    break;
				default:
                    backStackLayout.Padding = new Thickness(0);
                    imgHeader.Source = "elberelLogo-hori.png";
                    break;
			}

			imgHeader.HorizontalOptions = LayoutOptions.CenterAndExpand;
			// Tapping the logo replaces the application's main page with a new MainTabPage instead
			// of popping this page.
			imgHeader.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => {
					Application.Current.MainPage = new MainTabPage();
				})
			});
			// The negative right margin here and the negative left margin on the gear let the
			// centered logo extend into the icons' space.
			var iconBackDoubleArrow = new Image
			{
				Source = "backdoublearrow.png",
				HorizontalOptions = LayoutOptions.Start,
				Margin = new Thickness(0, 0, -35, 0)
			};

			iconBackDoubleArrow.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => {
					// The back arrow pops the modal stack, so this page is expected to be shown
					// with PushModalAsync.
					Navigation.PopModalAsync();
				})
			});

			var iconGear = new Image
			{
				Source = "gearheader.png",
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness(-40, 0, 5, 0)
			};

			iconGear.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => {
					Navigation.PushModalAsync(new ContentPages.About());
				})
			});

			backStackLayout.Children.Add(iconBackDoubleArrow);
			backStackLayout.Children.Add(imgHeader);
			backStackLayout.Children.Add(iconGear);


			

			var actIndicatorCustomer = new ActivityIndicator
			{
				IsRunning = true,
				IsEnabled = true,
				IsVisible = true
			};

			var lblLoading = new Label
			{
				Text = "Loading...",
				TextColor = Color.Black,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
                    lblLoading.FontFamily = "CopperPlate-bold";
                    lblLoading.FontSize = 38;
                    break;
				case Device.Android:
                    lblLoading.FontFamily = "Droid Sans Mono";
                    lblLoading.FontSize = 34;
                    break;
				default:
                    lblLoading.FontFamily = "CopperPlate-bold";
                    lblLoading.FontSize = 38;
                    break;
			}

			// The loading view is the header, a "Loading..." label and a running spinner, and
			// nothing else.
			var stackLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
                Children =  {
								backStackLayout,
                                lblLoading,
                                actIndicatorCustomer
						    },
				BackgroundColor = Color.FromHex("#DCD7CA")
			};

			this.Content = stackLayout;

			this.BackgroundColor = Color.FromHex("#DCD7CA");

			this.Title = "Customer Info";
		}

		/// <summary>
		/// Ok, we came with a customer info object.  Build the view with the customer info set in the form fields.
		/// </summary>
		/// <param name="custInfo"></param>
		public CustomerDetailSpirits(Models.CustomerInfo custInfo)
        {
			
            // custInfo and custInfo.Bar are dereferenced with no null check, so either being null
            // throws here.
            this.CustomerID = custInfo.Bar.ID;

            // Each badge image is visible only when its matching flag on the bar is true.
            var iconBlackhawksNew = new Image
            {
                Source = "newblackhawksicon.png",
                IsVisible = custInfo.Bar.IsBlackhawks
            };
			
            var iconTenzingNew = new Image
            {
                Source = "newtenzingicon.png",
                IsVisible = custInfo.Bar.IsTenzing
            };

            var iconBlackhawksAccountNew = new Image
            {
                Source = "newaccounticon.png",
                IsVisible = custInfo.Bar.NewBlackhawkCust
            };

			var iconStackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Padding = new Thickness(0),
				Margin = new Thickness(0, 0, 0, -10),
                Children =
                {
                    iconBlackhawksNew,
                    iconTenzingNew,
                    iconBlackhawksAccountNew
                }
			};


            // Each row is a BrandResult whose Name property is bound to the product's Name.
            lstBrands.ItemTemplate = new DataTemplate(typeof(Design.BrandResult));
            lstBrands.ItemTemplate.SetBinding(Design.BrandResult.NameProperty, "Name");

            // Keeps only products of the selected type and sorts them by name. For example, Type 1
            // "Rum", Type 1 "Gin" and Type 2 "Ale" give ["Gin", "Rum"].
            products = custInfo.Bar.Products.Where(x => x.Type.Equals(selectedType)).OrderBy(x => x.Name).ToList();

            lstBrands.ItemsSource = products;
			lstBrands.BackgroundColor = Color.FromHex("#B9B3A5");
			lstBrands.SeparatorVisibility = SeparatorVisibility.None;
            lstBrands.VerticalOptions = LayoutOptions.FillAndExpand;
            lstBrands.HasUnevenRows = true;

            // The "all" entry is added before any category name, so index 0 always means the
            // unfiltered list.
            pickCategory.Items.Add(AllCategory);

            // Categories are gathered only from the filtered products, so a category used only by
            // other types never appears. Each product's Categories must be non-null.
            foreach (Product p in products)
            {
                foreach (Category c in p.Categories)
                {
                    categories.Add(c);
                }
            }

            foreach (Category c in categories)
            {
                pickCategory.Items.Add(c.Name);
            }
            pickCategory.BackgroundColor = Color.FromHex("#F5F5F5");
            pickCategory.TextColor = Color.FromRgb(204, 51, 51);
            pickCategory.HorizontalOptions = LayoutOptions.FillAndExpand;
            // Index 0 is selected before the handler is attached, so the handler does not run
            // during construction. ItemsSource already holds the full list.
            pickCategory.SelectedIndex = 0;
            pickCategory.SelectedIndexChanged += PickCategory_SelectedIndexChanged;
            pickCategory.Margin = new Thickness(5, 0);

			var backStackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Start,
				Padding = new Thickness(0),
				Margin = new Thickness(0, 0, 0, 0),
				BackgroundColor = Color.FromRgb(204, 51, 51)
			};
			// Same header setup as the loading constructor, but the arrow and gear margins here
			// are -25 and -30.
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
                    backStackLayout.Padding = new Thickness(0, 10, 0, 0);
                    imgHeader.Source = "elberelLogo-hori.png";
                    break;
				case Device.Android:
                    backStackLayout.Padding = new Thickness(5, 5, 5, 5);
                    imgHeader.Source = "wotlogohori.png";
                    break;
				default:
                    backStackLayout.Padding = new Thickness(0);
                    imgHeader.Source = "elberelLogo-hori.png";
                    break;
			}

			imgHeader.HorizontalOptions = LayoutOptions.CenterAndExpand;
			imgHeader.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => {
					Application.Current.MainPage = new MainTabPage();
				})
			});
			var iconBackDoubleArrow = new Image
			{
				Source = "backdoublearrow.png",
				HorizontalOptions = LayoutOptions.Start,
				Margin = new Thickness(0, 0, -25, 0)
			};

			iconBackDoubleArrow.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => {
					Navigation.PopModalAsync();
				})
			});

			var iconGear = new Image
			{
				Source = "gearheader.png",
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness(-30, 0, 5, 0)
			};

			iconGear.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => {
					Navigation.PushModalAsync(new ContentPages.About());
				})
			});

			backStackLayout.Children.Add(iconBackDoubleArrow);
			backStackLayout.Children.Add(imgHeader);
			backStackLayout.Children.Add(iconGear);            
			
			

			// Shown in place of the list and the picker when no products of the selected type
			// exist.
			var emptyListlbl = new Label
			{
                Text = "We didn't find any Sollemex distributed Spirits beverages for sale at this location.",
                Margin = new Thickness(0, 20, 0, 0),
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center                
			};

            // The list and the picker are shown together, and the empty message is shown only when
            // both are hidden.
            if (products.Count > 0)
            {
                lstBrands.IsVisible = true;
                emptyListlbl.IsVisible = false;
                pickCategory.IsVisible = true;
            }
            else
            {
                lstBrands.IsVisible = false;
                emptyListlbl.IsVisible = true;
                pickCategory.IsVisible = false;
            }


			var lblAddress = new Label
			{
				Text = custInfo.Bar.AddressViewTwoLines,
				TextColor = Color.Black,
				HorizontalTextAlignment = TextAlignment.Center
			};
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
                    lblAddress.FontFamily = "Gill Sans";
                    lblAddress.FontSize = 20;
                    break;
				case Device.Android:
                    lblAddress.FontFamily = "Droid Sans";
                    lblAddress.FontSize = 16;
                    break;
				default:
                    lblAddress.FontFamily = "Gill Sans";
                    lblAddress.FontSize = 20;
                    break;
			}

			// The address label and the map button both call OnLblAddressClicked with the same
			// arguments.
			lblAddress.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => {
					OnLblAddressClicked(custInfo.Bar.Name, custInfo.Bar.Latitude, custInfo.Bar.Longitude, custInfo.Bar.AddressViewOneLine);
				})
			});

			var lblPhone = new Label
			{
				Text = custInfo.Bar.PhoneView,
				TextColor = Color.Black,
				HorizontalTextAlignment = TextAlignment.Center
			};

			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
                    lblPhone.FontFamily = "Gill Sans";
                    lblPhone.FontSize = 20;
                    break;
				case Device.Android:
                    lblPhone.FontFamily = "Droid Sans";
                    lblPhone.FontSize = 16;
                    break;
				default:
                    lblPhone.FontFamily = "Gill Sans";
                    lblPhone.FontSize = 20;
                    break;
			}

			lblPhone.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => {
					OnLblPhoneClicked(custInfo.Bar.PhoneView);
				})
			});

			var buttonStackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Padding = new Thickness(0),
				Margin = new Thickness(0, 0, 0, 0)
			};

			// The map button is hidden when the one-line address is blank, but the address label's
			// tap still works.
			var iconDirections = new Image
			{
				Source = "mapbutton.png",
				IsVisible = !string.IsNullOrWhiteSpace(custInfo.Bar.AddressViewOneLine),
                HeightRequest = 35,
                WidthRequest = 125
			};

			iconDirections.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => {
					OnLblAddressClicked(custInfo.Bar.Name, custInfo.Bar.Latitude, custInfo.Bar.Longitude, custInfo.Bar.AddressViewOneLine);
				})
			});
			// The call button is hidden when the phone text is blank.
			var iconCallPhone = new Image
			{
				Source = "callbutton.png",
				IsVisible = !string.IsNullOrWhiteSpace(custInfo.Bar.PhoneView),
                HeightRequest = 35,
                WidthRequest = 125
			};

			iconCallPhone.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => {
					OnLblPhoneClicked(custInfo.Bar.PhoneView);
				})
			});

			buttonStackLayout.Children.Add(iconDirections);
			buttonStackLayout.Children.Add(iconCallPhone);

			var lblName = new Label
			{
				Text = custInfo.Bar.Name,
				TextColor = Color.Black,
				HorizontalTextAlignment = TextAlignment.Center
			};
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
                    lblName.FontFamily = "CopperPlate-bold";
                    lblName.FontSize = 38;
                    break;
				case Device.Android:
                    lblName.FontFamily = "Droid Sans Mono";
                    lblName.FontSize = 34;
                    break;
				default:
                    lblName.FontFamily = "CopperPlate-bold";
                    lblName.FontSize = 38;
                    break;
			}

            // The vertical order is header, badges, name, distance, address, phone, buttons,
            // picker, then the list or the empty message.
            var stackLayout = new StackLayout
            {
				VerticalOptions = LayoutOptions.StartAndExpand,
                Children ={
							backStackLayout,
                            iconStackLayout,
							lblName,
							new Label {
								Text = custInfo.DistanceView,
								FontSize = 12,
                                TextColor = Color.Black,
								HorizontalTextAlignment = TextAlignment.Center
							},
							lblAddress,
							lblPhone,							
							buttonStackLayout,
                            pickCategory,
							lstBrands,
							emptyListlbl
						}
            };
            stackLayout.BackgroundColor = Color.FromHex("#DCD7CA");
            this.Content = stackLayout;

			this.BackgroundColor = Color.FromHex("#DCD7CA");

			this.Title = "Customer Info";
        }


		/// <summary>
		/// Event handler for address label clicked
		/// </summary>
		/// <param name="name"></param>
		/// <param name="latitude"></param>
		/// <param name="longitude"></param>
		/// <param name="address"></param>
        private async void OnLblAddressClicked(string name, string latitude, string longitude, string address)
        {
            // Nothing opens unless the user answers Yes.
            if (await DisplayAlert("Map", "Would you like to open in maps?", "Yes", "No"))
            {
                // The name must be non-null. "&" becomes "and", so "A & B" is labelled "A and B"
                // in the Android URI, where the name is inserted without escaping.
                var adjustedName = name.Replace("&", "and");
                // Coordinates are joined as "lat,long", e.g. "41.9" and "-87.6" give "41.9,-87.6".
                // This is the fallback query when the address is blank.
                var query = String.Format("{0},{1}", latitude, longitude);
                // A null address becomes "" here, which then triggers the coordinate fallback in
                // the Android branch.
                var escapedaddress = System.Uri.EscapeDataString(address ?? "");

                var uri = "";

                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        // The address is escaped for the Apple Maps query string, spaces as "+"; a
                        // blank address falls back to the coordinates.
                        uri = String.Format("http://maps.apple.com/maps?q={0}&sll={1}", (string.IsNullOrWhiteSpace(address) ? query : System.Net.WebUtility.UrlEncode(address)), query);
                        break;
                    case Device.Android:
                        // Builds a geo URI with the address, or the coordinates, as the query and
                        // the name in parentheses. For example, "12 Main St" gives
                        // "geo:0,0?q=12%20Main%20St(A and B)".
                        uri = String.Format("geo:0,0?q={0}({1})", (string.IsNullOrWhiteSpace(escapedaddress) ? query : escapedaddress), adjustedName);
                        break;
                    default:
                        // The default branch builds the same Apple Maps URI as iOS.
                        uri = String.Format("http://maps.apple.com/maps?q={0}&sll={1}", (string.IsNullOrWhiteSpace(address) ? query : System.Net.WebUtility.UrlEncode(address)), query);
                        break;
                }

                // System.Uri throws UriFormatException if the built string is not a valid URI.
                Device.OpenUri(new System.Uri(uri));
            }
        }


		/// <summary>
		/// Event handler for phone label tapped
		/// </summary>
		/// <param name="PhoneNumber"></param>
        private async void OnLblPhoneClicked(string PhoneNumber)
        {
            // The prompt shows the number exactly as it is displayed on the page.
            if (await DisplayAlert("Phone Call", "Would you like to call " + PhoneNumber + "?", "Yes", "No"))
            {
                // Strips every non-digit before dialing. For example, "(555) 010-2000" becomes
                // "tel:5550102000", and a leading "+" is dropped as well. A null number makes
                // Regex.Replace throw.
                Device.OpenUri(new System.Uri("tel:" + System.Text.RegularExpressions.Regex.Replace(PhoneNumber, @"[^\d]", "")));
            }
        }


		/// <summary>
		/// Event handler for picking a spirits category from the drop down box
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        void PickCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reads the picker text at the new index, either the "all" entry or a category name.
            string selectedCategory = pickCategory.Items[pickCategory.SelectedIndex];

            // Comparing the text rather than the index means the "all" case depends on the
            // sentinel string.
            if (selectedCategory == AllCategory)
            {
                lstBrands.ItemsSource = products;
            }
            else
            {
                // Finds the category by name and takes the first match in set order. The name
                // always exists because the picker was filled from this same set.
                Category selectedCat = categories.Where(x => x.Name.Equals(selectedCategory)).ToList()[0];

                // Membership is tested by each product's Categories collection, so the set's
                // instance must match the products' entries. Name order is kept by the OrderBy.
                lstBrands.ItemsSource = products.Where(x => x.Categories.Contains(selectedCat)).OrderBy(x => x.Name);
            }
        }

        /// <summary>
        /// Declared last, but field initializers run before the constructor body, so the
        /// constructors can configure this list.
        /// </summary>
        private ListView lstBrands = new ListView();
	}
}
