/*
 * Builds a customer detail screen for one location. It shows a red header bar with back, home and
 * settings taps, the location's name, badges, distance, address and phone, and a list of its wine
 * products that a picker narrows by category. The parameterless constructor shows only the header
 * and a loading spinner, and the CustomerInfo constructor builds the full page. That constructor
 * fills products and categories once; the picker handler later swaps the list's ItemsSource
 * between those collections without reading the customer again. Tapping the address, phone, map or
 * call controls asks for confirmation, then hands a maps or tel URI to the platform through
 * Device.OpenUri.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using TelveLix.Design;
using TelveLix.Models;
using Xamarin.Forms;

namespace TelveLix.ContentPages
{
    /// <summary>
    /// Both back-arrow handlers call PopModalAsync, so the back arrow returns to the previous
    /// screen when this page was pushed modally.
    /// </summary>
    class CustomerDetailWine : ContentPage
    {
        private string CustomerID = "";
        private ListView lstBrands = new ListView();
        /// <summary>
        /// Sentinel text used both as picker item 0 and, in PickCategory_SelectedIndexChanged, as
        /// the marker for showing every product; a category whose Name equals this text would also
        /// show every product.
        /// </summary>
        private string AllCategory = "Select a wine category";
        Picker pickCategory = new Picker();
        /// <summary>
        /// Product Type value this page lists; it holds the int default 0 when the constructor
        /// filters the bar's products.
        /// </summary>
        private int selectedType;
        /// <summary>
        /// Name-sorted products for this page, filled in the CustomerInfo constructor; the picker
        /// handler reuses it as the unfiltered list.
        /// </summary>
        private List<Product> products = new List<Product>();
        /// <summary>
        /// Distinct categories across the listed products, ordered by Category's default
        /// comparison; SortedSet drops any category that compares equal to one already added, and
        /// its order sets the picker order after item 0.
        /// </summary>
        private SortedSet<Category> categories = new SortedSet<Category>();
        private Image imgHeader = new Image();

        /// <summary>
        /// Placeholder page with only the header bar, a Loading... label and a running spinner; it
        /// reads no customer data, so CustomerID stays empty and the list and picker are never
        /// added to the layout.
        /// </summary>
        public CustomerDetailWine()
        {
            StackLayout topLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 10, 0, 0) : Device.RuntimePlatform == Device.Android ? new Thickness(5) : new Thickness(0),
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.FromRgb(204, 51, 51)
            };

            // iOS and any other platform show the same logo file; Android uses its own.
            imgHeader.Source = Device.RuntimePlatform == Device.iOS ? "elberelLogo-hori.png" : Device.RuntimePlatform == Device.Android ? "wotlogohori.png" : "elberelLogo-hori.png";
            imgHeader.HorizontalOptions = LayoutOptions.CenterAndExpand;

            // Tapping the logo replaces the application's MainPage with a new MainTabPage instead
            // of popping back through the modal stack.
            imgHeader.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Application.Current.MainPage = new MainTabPage();
                })
            });

            // The negative margins on the arrow and the gear let the logo overlap into their
            // space; the full-page constructor uses smaller offsets of -25 and -30.
            Image imgBackArrow = new Image() { Source = "backdoublearrow.png", HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(0, 0, -35, 0) };

            imgBackArrow.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Navigation.PopModalAsync();
                })
            });

            Image imgGear = new Image() { Source = "gearheader.png", HorizontalOptions = LayoutOptions.End, Margin = new Thickness(-40, 0, 5, 0) };

            imgGear.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Navigation.PushModalAsync(new About());
                })
            });

            topLayout.Children.Add(imgBackArrow);
            topLayout.Children.Add(imgHeader);
            topLayout.Children.Add(imgGear);

            ActivityIndicator activityIndicator = new ActivityIndicator { IsRunning = true, IsEnabled = true, IsVisible = true };

            Label lblLoading = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = "Loading...",
                TextColor = Color.Black,
                FontFamily = Device.RuntimePlatform == Device.iOS ? "CopperPlate-bold" : Device.RuntimePlatform == Device.Android ? "Droid Sans Mono" : "CopperPlate-bold",
                FontSize = Device.RuntimePlatform == Device.iOS ? 38 : Device.RuntimePlatform == Device.Android ? 34 : 38,
            };

            StackLayout contentLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start
            };

            contentLayout.Children.Add(topLayout);
            contentLayout.Children.Add(lblLoading);
            contentLayout.Children.Add(activityIndicator);
            contentLayout.BackgroundColor = Color.FromHex("#DCD7CA");

            this.Content = contentLayout;
            BackgroundColor = Color.FromHex("#DCD7CA");
            this.Title = "Customer Info";
        }

        /// <summary>
        /// Builds the full detail page from custInfo.Bar; custInfo, its Bar and Bar.Products must
        /// be non-null, since their members are read directly and LINQ's Where throws on a null
        /// source.
        /// </summary>
        public CustomerDetailWine(Models.CustomerInfo custInfo)
        {
            CustomerID = custInfo.Bar.ID;
            // Row of badge icons; each icon is shown only when its matching Bar flag is true, so
            // the row can end up empty.
            StackLayout topBHTICONS = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, -10)
            };
            Image BlackHawkHeader = new Image();
            BlackHawkHeader.Source = "newblackhawksicon.png";
            BlackHawkHeader.IsVisible = custInfo.Bar.IsBlackhawks;

            Image TenZingHeader = new Image();
            TenZingHeader.Source = "newtenzingicon.png";
            TenZingHeader.IsVisible = custInfo.Bar.IsTenzing;

            Image NewCustIcon = new Image();
            NewCustIcon.Source = "newaccounticon.png";
            NewCustIcon.IsVisible = custInfo.Bar.NewBlackhawkCust;

            topBHTICONS.Children.Add(BlackHawkHeader);
            topBHTICONS.Children.Add(TenZingHeader);
            topBHTICONS.Children.Add(NewCustIcon);
            // Each row is a BrandResult whose NameProperty binds to the product's Name.
            lstBrands.ItemTemplate = new DataTemplate(typeof(BrandResult));
            lstBrands.ItemTemplate.SetBinding(BrandResult.NameProperty, "Name");
            // Keeps the products whose Type equals selectedType, sorted by Name, and materialises
            // them with ToList so one list serves the initial ItemsSource, the category scan below
            // and the picker's show-all case.
            products = custInfo.Bar.Products.Where(x => x.Type.Equals(selectedType)).OrderBy(x => x.Name).ToList();
            lstBrands.ItemsSource = products;
            lstBrands.BackgroundColor = Color.FromHex("#B9B3A5");
            lstBrands.SeparatorVisibility = SeparatorVisibility.None;
            lstBrands.VerticalOptions = LayoutOptions.FillAndExpand;
            lstBrands.HasUnevenRows = true;
            // Item 0 is the show-all sentinel, so category names start at index 1.
            pickCategory.Items.Add(AllCategory);

            // Collects every category of every listed product; for example, products tagged {Red,
            // Dry} and {Red, Sweet} yield Red, Dry and Sweet once each, in the set's sorted order.
            foreach (Product prod in products)
            {
                foreach (Category cat in prod.Categories)
                {
                    categories.Add(cat);
                }
            }

            foreach (Category cat in categories)
            {
                pickCategory.Items.Add(cat.Name);
            }

            pickCategory.BackgroundColor = Color.FromHex("#F5F5F5");
            pickCategory.TextColor = Color.FromRgb(204, 51, 51);
            pickCategory.HorizontalOptions = LayoutOptions.FillAndExpand;
            // SelectedIndex is set before the handler is attached, so this initial selection does
            // not run PickCategory_SelectedIndexChanged and the list keeps the full products list.
            pickCategory.SelectedIndex = 0;
            pickCategory.SelectedIndexChanged += PickCategory_SelectedIndexChanged;
            pickCategory.Margin = new Thickness(5, 0);

            StackLayout topLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 10, 0, 0) : Device.RuntimePlatform == Device.Android ? new Thickness(5) : new Thickness(0),
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.FromRgb(204, 51, 51)
            };

            imgHeader.Source = Device.RuntimePlatform == Device.iOS ? "elberelLogo-hori.png" : Device.RuntimePlatform == Device.Android ? "wotlogohori.png" : "elberelLogo-hori.png";
            imgHeader.HorizontalOptions = LayoutOptions.CenterAndExpand;

            imgHeader.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Application.Current.MainPage = new MainTabPage();
                })
            });

            Image imgBackArrow = new Image() { Source = "backdoublearrow.png", HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(0, 0, -25, 0) };

            imgBackArrow.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Navigation.PopModalAsync();
                })
            });

            Image imgGear = new Image() { Source = "gearheader.png", HorizontalOptions = LayoutOptions.End, Margin = new Thickness(-30, 0, 5, 0) };

            imgGear.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Navigation.PushModalAsync(new About());
                })
            });

            topLayout.Children.Add(imgBackArrow);
            topLayout.Children.Add(imgHeader);
            topLayout.Children.Add(imgGear);

            Label lblNoProducts = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "We didn't find any Sollemex distributed Wine beverages for sale at this location.",
                TextColor = Color.Black,
                Margin = new Thickness(0, 20, 0, 0)
            };

            // Exactly one of the list and the no-products message is visible; the picker is hidden
            // along with the list when there is nothing to filter.
            if (products.Count > 0)
            {
                lstBrands.IsVisible = true;
                lblNoProducts.IsVisible = false;
                pickCategory.IsVisible = true;
            }
            else
            {
                lstBrands.IsVisible = false;
                lblNoProducts.IsVisible = true;
                pickCategory.IsVisible = false;
            }

            Label address = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = custInfo.Bar.AddressViewTwoLines,
                TextColor = Color.Black,
                FontFamily = Device.RuntimePlatform == Device.iOS ? "Gill Sans" : Device.RuntimePlatform == Device.Android ? "Droid Sans" : "Gill Sans",
                FontSize = Device.RuntimePlatform == Device.iOS ? 20 : Device.RuntimePlatform == Device.Android ? 16 : 20
            };

            // The address text and the map button below call the same handler with the same
            // values.
            address.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    OnLblAddressClicked(custInfo.Bar.Name, custInfo.Bar.Latitude, custInfo.Bar.Longitude, custInfo.Bar.AddressViewOneLine);
                })
            });

            Label phone = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = custInfo.Bar.PhoneView,
                TextColor = Color.Black,
                FontFamily = Device.RuntimePlatform == Device.iOS ? "Gill Sans" : Device.RuntimePlatform == Device.Android ? "Droid Sans" : "Gill Sans",
                FontSize = Device.RuntimePlatform == Device.iOS ? 20 : Device.RuntimePlatform == Device.Android ? 16 : 20
            };

            phone.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    OnLblPhoneClicked(custInfo.Bar.PhoneView);
                })
            });

            StackLayout LocalSection = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 0),
            };

            Image imgMap = new Image() { Source = "mapbutton.png" };
            // The map and call buttons are hidden when the address or phone text is null, empty or
            // whitespace; the address and phone labels keep their tap handlers either way.
            imgMap.IsVisible = !String.IsNullOrWhiteSpace(custInfo.Bar.AddressViewOneLine);


            imgMap.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    OnLblAddressClicked(custInfo.Bar.Name, custInfo.Bar.Latitude, custInfo.Bar.Longitude, custInfo.Bar.AddressViewOneLine);
                })
            });

            imgMap.HeightRequest = 35;
            imgMap.WidthRequest = 125;

            Image imgPhoneCall = new Image() { Source = "callbutton.png" };
            imgPhoneCall.IsVisible = !String.IsNullOrWhiteSpace(custInfo.Bar.PhoneView);


            imgPhoneCall.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    OnLblPhoneClicked(custInfo.Bar.PhoneView);
                })
            });
            imgPhoneCall.HeightRequest = 35;
            imgPhoneCall.WidthRequest = 125;

            LocalSection.Children.Add(imgMap);
            LocalSection.Children.Add(imgPhoneCall);

            Label lblName = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = custInfo.Bar.Name,
                TextColor = Color.Black,
                FontFamily = Device.RuntimePlatform == Device.iOS ? "CopperPlate-bold" : Device.RuntimePlatform == Device.Android ? "Droid Sans Mono" : "CopperPlate-bold",
                FontSize = Device.RuntimePlatform == Device.iOS ? 38 : Device.RuntimePlatform == Device.Android ? 34 : 38,
            };

            StackLayout contentLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            contentLayout.Children.Add(topLayout);
            contentLayout.Children.Add(topBHTICONS);
            contentLayout.Children.Add(lblName);
            // Distance text comes preformatted from CustomerInfo and sits between the name and the
            // address.
            contentLayout.Children.Add(new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = custInfo.DistanceView,
                FontSize = 12,
                TextColor = Color.Black
            });
            contentLayout.Children.Add(address);
            contentLayout.Children.Add(phone);
            contentLayout.Children.Add(LocalSection);
            // Order here sets the vertical order: filter picker, then list, then the no-products
            // message, of which only one of the last two is visible.
            contentLayout.Children.Add(pickCategory);
            contentLayout.Children.Add(lstBrands);
            contentLayout.Children.Add(lblNoProducts);
            contentLayout.BackgroundColor = Color.FromHex("#DCD7CA");
            
            this.Content = contentLayout;
            BackgroundColor = Color.FromHex("#DCD7CA");
            this.Title = "Customer Info";
        }

        /// <summary>
        /// Asks the user to confirm, then builds a platform maps URI from the address, falling back
        /// to the raw coordinates when the address is empty, and opens it.
        /// </summary>
        private async void OnLblAddressClicked(string name, string latitude, string longitude, string address)
        {
            if (await DisplayAlert("Map", "Would you like to open in maps?",
                    "Yes", "No"))
            {
                // An unescaped '&' would split the Android geo query string, so it is replaced;
                // for example, "Smith & Sons" becomes "Smith and Sons".
                string nameEscaped = name.Replace("&", "and");
                // Coordinates are joined as given; for example, "41.9" and "-87.6" give
                // "41.9,-87.6", which serves as the fallback query and as sll.
                string location = $"{latitude},{longitude}";
                // query is escaped for the Android geo URI. iOS and other platforms escape the
                // address as a form value, with spaces as '+'.
                string query = System.Uri.EscapeDataString(address ?? "");
                string geoUriScheme = "";

                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        // Example: address "1 Main St" gives q=1+Main+St&sll=41.9,-87.6, while a
                        // blank address gives q=41.9,-87.6&sll=41.9,-87.6.
                        geoUriScheme = $"http://maps.apple.com/maps?q={(string.IsNullOrWhiteSpace(address) ? location : System.Net.WebUtility.UrlEncode(address))}&sll={location}";
                        break;
                    case Device.Android:

                        // Example: address "1 Main St" and name "Smith & Sons" build
                        // geo:0,0?q=1%20Main%20St(Smith and Sons); the 0,0 position leaves the
                        // place to the q search, and a null or empty address puts the coordinates
                        // in q instead.
                        geoUriScheme = $"geo:0,0?q={(string.IsNullOrWhiteSpace(query) ? location : query)}({nameEscaped})";
                        break;
                    default:
                        // Platforms other than iOS and Android get the same Apple Maps web URL as
                        // iOS.
                        geoUriScheme = $"http://maps.apple.com/maps?q={(string.IsNullOrWhiteSpace(address) ? location : System.Net.WebUtility.UrlEncode(address))}&sll={location}";
                        break;
                }
                // The Uri constructor throws UriFormatException if the built string is not a valid
                // absolute URI.
                Device.OpenUri(new Uri(geoUriScheme));
            }
        }


        /// <summary>
        /// Confirms using the number as displayed, then dials only its digits; for example, "(555)
        /// 123-4567" becomes tel:5551234567, and a leading '+' or any letters are removed as well.
        /// </summary>
        private async void OnLblPhoneClicked(string PhoneNumber)
        {
            if (await DisplayAlert("Phone Call", "Would you like to call " + PhoneNumber + "?",
                   "Yes", "No"))
            {
                Device.OpenUri(new System.Uri("tel:" + Regex.Replace(PhoneNumber, "[^\\d]", "")));
            }
        }

        private void PickCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reads the chosen text by index; item 0 is the sentinel, and later items line up with
            // the names copied from categories.
            string selectedCategory = pickCategory.Items[pickCategory.SelectedIndex];
            if (selectedCategory == AllCategory)
            {
                lstBrands.ItemsSource = products;
            }
            else
            {
                // Takes the first category with that name; indexing [0] needs a match, which
                // exists because every picker name after item 0 came from this set.
                Category selectedCategoryObject = categories.Where(x => x.Name.Equals(selectedCategory)).ToList()[0];
                // Filters the name-sorted products to those whose Categories contain that category
                // object, with Category's equality deciding the match; the OrderBy result is a
                // lazy sequence that the list enumerates when it binds.
                lstBrands.ItemsSource = products.Where(x => x.Categories.Contains(selectedCategoryObject)).OrderBy(x => x.Name);
            }
        }
    }
}
