/*
 * Builds a Xamarin.Forms page for one customer location and the beer products recorded for it. The
 * parameterless constructor builds only a placeholder screen: the red banner, a "Loading..." label
 * and a running spinner. The data constructor keeps the location's products whose Type equals
 * selectedType in the products field, sorted by name. It gathers their categories into the
 * categories set and fills the picker with a leading sentinel entry followed by those category
 * names. PickCategory_SelectedIndexChanged later reads those same fields to swap the list's
 * ItemsSource. Taps on the address, map button, phone label or call button go through a Yes/No
 * alert before a maps or tel link is handed to the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using TelveLix.Design;
using TelveLix.Models;
using System.Text.RegularExpressions;


namespace TelveLix.ContentPages
{
    /// <summary>
    /// Both constructors build the whole view in code and assign it to Content; the customer data
    /// comes only from the CustomerInfo passed to the second constructor.
    /// </summary>
    class CustomerDetailBeer : ContentPage
    {
        /// <summary>
        /// Shared by the data constructor, which sets its template and first source, and the picker
        /// handler, which replaces its ItemsSource on each selection.
        /// </summary>
        private ListView lstBrands = new ListView();
        /// <summary>
        /// Set from the customer's Bar.ID by the data constructor and stays empty when the
        /// placeholder constructor is used.
        /// </summary>
        private string CustomerID = "";
        /// <summary>
        /// Sentinel first picker entry. The handler compares the selected text with it to choose
        /// between showing every product and filtering by category.
        /// </summary>
        private string AllCategory = "Select a beer category";
        private Picker pickCategory = new Picker();
        /// <summary>
        /// Only products whose Type equals this value are listed. It is read once, in the data
        /// constructor.
        /// </summary>
        private int selectedType = 2;
        /// <summary>
        /// Type-filtered, name-ordered products for this location. The handler falls back to this
        /// list when the sentinel is chosen.
        /// </summary>
        private List<Product> products = new List<Product>();
        /// <summary>
        /// Categories found across products, ordered and deduplicated by Category's default
        /// comparer, so the picker lists them in that order after the sentinel.
        /// </summary>
        private SortedSet<Category> categories = new SortedSet<Category>();

        /// <summary>
        /// Header logo held as a field so both constructors can set its source, alignment and tap
        /// command.
        /// </summary>
        Image imgHeader = new Image();
        /// <summary>
        /// Placeholder constructor that builds no customer view, so the picker, list, products and
        /// categories fields stay untouched and CustomerID stays empty.
        /// </summary>
        public CustomerDetailBeer()
        {
            //top banner
            var stackLayoutAll = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start

            };

            //this will let us add top and bottom paddings on different platforms
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // iOS gets 10 units above the banner only, while Android gets 5 on every side.
                    stackLayoutAll.Padding = new Thickness(0, 10, 0, 0);
                    break;
                case Device.Android:
                    stackLayoutAll.Padding = new Thickness(5);
                    break;
                default:
                    stackLayoutAll.Padding = new Thickness(0);
                    break;
            }

            stackLayoutAll.Margin = new Thickness(0, 0, 0, 0);
            stackLayoutAll.BackgroundColor = Color.FromRgb(204, 51, 51);   //elberel red

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // Android uses its own horizontal logo asset, while iOS and every other
                    // platform share one image.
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

            //adding gestures to go back to the main page
            var logoTapGestureRecognizer = new TapGestureRecognizer();
            // In this constructor the logo tap closes the current modal page and the arrow tap
            // replaces the main page, the reverse of the data constructor's wiring.
            logoTapGestureRecognizer.Command = new Command(
                () =>
                {
                    Navigation.PopModalAsync();
                    return;
                });
            imgHeader.GestureRecognizers.Add(logoTapGestureRecognizer);

            //arrow to go back to homepage
            var imgHome = new Image();
            imgHome.Source = "backdoublearrow.png";
            imgHome.HorizontalOptions = LayoutOptions.Start;
            // The negative right margin pulls the centred logo toward the arrow; the gear's
            // negative left margin below does the same from the other side.
            imgHome.Margin = new Thickness(0, 0, -35, 0);
            var arrowTapGestureRecognizer = new TapGestureRecognizer();
            arrowTapGestureRecognizer.Command = new Command(
                () =>
                {
                    // Assigning MainPage replaces the application's root page with a new
                    // MainTabPage instead of popping back through the navigation stack.
                    Application.Current.MainPage = new MainTabPage();
                    return;
                });
            imgHome.GestureRecognizers.Add(arrowTapGestureRecognizer);

            //gear to configure about menu
            var gear = new Image();
            gear.Source = "gearheader.png";
            gear.HorizontalOptions = LayoutOptions.End;
            gear.Margin = new Thickness(-40, 0, 5, 0);
            var gearTapGestureRecognizer = new TapGestureRecognizer();
            gearTapGestureRecognizer.Command = new Command(
                () =>
                {
                    // About is pushed modally on this page's navigation, and the returned task is
                    // not awaited inside the command.
                    Navigation.PushModalAsync(new About());
                    return;
                });
            gear.GestureRecognizers.Add(gearTapGestureRecognizer);

            stackLayoutAll.Children.Add(imgHome);
            stackLayoutAll.Children.Add(imgHeader);
            stackLayoutAll.Children.Add(gear);

            //loading label
            var loading = new ActivityIndicator
            {
                IsRunning = true,
                IsEnabled = true,
                IsVisible = true
            };

            var lblLoading = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = "Loading...",
                TextColor = Color.Black
            };
            // Same platform fonts and sizes as the customer name label in the data constructor, so
            // the loading heading matches the later title.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    lblLoading.FontFamily = ("CopperPlate-bold");
                    lblLoading.FontSize = 38;
                    break;
                case Device.Android:
                    lblLoading.FontFamily = ("Droid Sans Mono");
                    lblLoading.FontSize = 34;
                    break;
                default:
                    lblLoading.FontFamily = ("CopperPlate-bold");
                    lblLoading.FontSize = 38;
                    break;
            }

            var stackLayoutLoading = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start
            };
            // The banner goes first, so the loading screen keeps the same header layout as the
            // customer view.
            stackLayoutLoading.Children.Add(stackLayoutAll);
            stackLayoutLoading.Children.Add(lblLoading);
            stackLayoutLoading.Children.Add(loading);
            // Setting the colour on both the stack and the page keeps the space below the short
            // stack the same shade.
            stackLayoutLoading.BackgroundColor = Color.FromHex("#DCD7CA");

            Content = stackLayoutLoading;
            BackgroundColor = Color.FromHex("#DCD7CA");
            Title = "Customer Info";
        }
        /// <summary>
        /// Data constructor. It dereferences custInfo.Bar at once, so neither custInfo nor its Bar
        /// may be null.
        /// </summary>
        public CustomerDetailBeer(Models.CustomerInfo custInfo)
        {
            CustomerID = custInfo.Bar.ID;

            var stackLayoutLogos = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, -10)
            };

            var imgBlackhawks = new Image();
            imgBlackhawks.Source = "newblackhawksicon.png";
            // Each badge is shown only when its flag on Bar is true. The row's negative bottom
            // margin of 10 pulls the name label up toward it.
            imgBlackhawks.IsVisible = custInfo.Bar.IsBlackhawks;

            var imgTenzing = new Image();
            imgTenzing.Source = "newtenzingicon.png";
            imgTenzing.IsVisible = custInfo.Bar.IsTenzing;

            var imgNew = new Image();
            imgNew.Source = "newaccounticon.png";
            imgNew.IsVisible = custInfo.Bar.NewBlackhawkCust;

            stackLayoutLogos.Children.Add(imgBlackhawks);
            stackLayoutLogos.Children.Add(imgTenzing);
            stackLayoutLogos.Children.Add(imgNew);

            // Each BrandResult binds to the product's Name.
            lstBrands.ItemTemplate = new DataTemplate(typeof(BrandResult));
            lstBrands.ItemTemplate.SetBinding(BrandResult.NameProperty, "Name");

            // Filter, then sort by Name, then materialise with ToList so the list, the category
            // scan and the sentinel case all share one fixed list. For example, type-2 products
            // "Pils" and "Ale" plus a type-1 "Cider" give [Ale, Pils].
            products = custInfo.Bar.Products.Where(x => x.Type.Equals(selectedType)).OrderBy(x => x.Name).ToList();

            lstBrands.ItemsSource = products;
            lstBrands.BackgroundColor = Color.FromHex("#B9B3A5");
            lstBrands.SeparatorVisibility = SeparatorVisibility.None;
            lstBrands.VerticalOptions = LayoutOptions.FillAndExpand;
            lstBrands.HasUnevenRows = true;

            // The sentinel is added before any category so it sits at index 0, the index selected
            // further down.
            pickCategory.Items.Add(AllCategory);
            // Only categories of the type-filtered products are collected. A category shared by
            // several products is kept once because the set drops duplicates.
            foreach (Product product in products)
            {
                foreach (Category cat in product.Categories) { categories.Add(cat); }
            }
            foreach (Category cat in categories) { pickCategory.Items.Add(cat.Name); }
            pickCategory.BackgroundColor = Color.FromHex("#F5F5F5");
            pickCategory.TextColor = Color.FromRgb(204, 51, 51);
            pickCategory.HorizontalOptions = LayoutOptions.FillAndExpand;
            // SelectedIndex is set before the handler is attached, so this first selection does
            // not run the filter.
            pickCategory.SelectedIndex = 0;
            pickCategory.SelectedIndexChanged += PickCategory_SelectedIndexChanged;
            pickCategory.Margin = new Thickness(5, 0);

            //top banner
            var stackLayoutAll = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start

            };

            //this will let us add top and bottom paddings on different platforms
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    stackLayoutAll.Padding = new Thickness(0, 10, 0, 0);
                    break;
                case Device.Android:
                    stackLayoutAll.Padding = new Thickness(5);
                    break;
                default:
                    stackLayoutAll.Padding = new Thickness(0);
                    break;
            }

            stackLayoutAll.Margin = new Thickness(0, 0, 0, 0);
            stackLayoutAll.BackgroundColor = Color.FromRgb(204, 51, 51);   //elberel red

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

            //adding gestures to go back to the main page
            var logoTapGestureRecognizer = new TapGestureRecognizer();
            // Here the logo replaces the main page with a new MainTabPage, while the arrow below
            // only pops this modal page.
            logoTapGestureRecognizer.Command = new Command(
                () =>
                {
                    Application.Current.MainPage = new MainTabPage();
                    return;
                });
            imgHeader.GestureRecognizers.Add(logoTapGestureRecognizer);

            //arrow to go back to the previous page
            var imgHome = new Image();
            imgHome.Source = "backdoublearrow.png";
            imgHome.HorizontalOptions = LayoutOptions.Start;
            // A smaller negative margin than in the placeholder constructor, paired with -30 on
            // the gear, to centre the logo between the two icons.
            imgHome.Margin = new Thickness(0, 0, -25, 0);
            var arrowTapGestureRecognizer = new TapGestureRecognizer();
            arrowTapGestureRecognizer.Command = new Command(
                () =>
                {
                    Navigation.PopModalAsync();
                    return;
                });
            imgHome.GestureRecognizers.Add(arrowTapGestureRecognizer);

            //gear to configure about menu
            var gear = new Image();
            gear.Source = "gearheader.png";
            gear.HorizontalOptions = LayoutOptions.End;
            gear.Margin = new Thickness(-30, 0, 5, 0);
            var gearTapGestureRecognizer = new TapGestureRecognizer();
            gearTapGestureRecognizer.Command = new Command(
                () =>
                {
                    Navigation.PushModalAsync(new About());
                    return;
                });
            gear.GestureRecognizers.Add(gearTapGestureRecognizer);

            //adding the arrow, logo and gear to the top banner
            stackLayoutAll.Children.Add(imgHome);
            stackLayoutAll.Children.Add(imgHeader);
            stackLayoutAll.Children.Add(gear);

            var lblNoBeers = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "We didn't find any Sollemex distributed Beer for sale at this location.",
                TextColor = Color.Black,
                Margin = new Thickness(0, 20, 0, 0)
                
            };
            // An empty filtered list hides both the picker and the list and shows the no-beer
            // message in their place.
            if (products.Count > 0)
            {
                lstBrands.IsVisible = true;
                lblNoBeers.IsVisible = false;
                pickCategory.IsVisible = true;
            }
            else
            {
                lstBrands.IsVisible = false;
                lblNoBeers.IsVisible = true;
                pickCategory.IsVisible = false;
            }

            var lblAddress = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = custInfo.Bar.AddressViewTwoLines,
                TextColor = Color.Black
            };
            // Font family and size are chosen per platform in separate switches; iOS and all other
            // platforms share Gill Sans at 20.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    lblAddress.FontFamily = "Gill Sans";
                    break;
                case Device.Android:
                    lblAddress.FontFamily = "Droid Sans";
                    break;
                default:
                    lblAddress.FontFamily = "Gill Sans";
                    break;
            }
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    lblAddress.FontSize = 20;
                    break;
                case Device.Android:
                    lblAddress.FontSize = 16;
                    break;
                default:
                    lblAddress.FontSize = 20;
                    break;
            }
            var clickLblAddressGesture = new TapGestureRecognizer();
            // The address label and the map button share one handler. The label shows the two-line
            // form, but the handler receives the one-line address and the coordinates.
            clickLblAddressGesture.Command = new Command(
                () =>
                {
                    OnLblAddressClicked(custInfo.Bar.Name, custInfo.Bar.Latitude, custInfo.Bar.Longitude, custInfo.Bar.AddressViewOneLine);
                    return;
                });
            lblAddress.GestureRecognizers.Add(clickLblAddressGesture);

            var lblPhone = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = custInfo.Bar.PhoneView,
                TextColor = Color.Black
            };
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    lblPhone.FontFamily = "Gill Sans";
                    break;
                case Device.Android:
                    lblPhone.FontFamily = "Droid Sans";
                    break;
                default:
                    lblPhone.FontFamily = "Gill Sans";
                    break;
            }
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    lblPhone.FontSize = 20;
                    break;
                case Device.Android:
                    lblPhone.FontSize = 16;
                    break;
                default:
                    lblPhone.FontSize = 20;
                    break;
            }
            var clickLblPhoneGesture = new TapGestureRecognizer();
            clickLblPhoneGesture.Command = new Command(
                () =>
                {
                    OnLblPhoneClicked(custInfo.Bar.PhoneView);
                    return;
                });
            lblPhone.GestureRecognizers.Add(clickLblPhoneGesture);

            var stackLayoutButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 0)
            };

            var imgMapButton = new Image();
            imgMapButton.Source = "mapbutton.png";
            // The map button is hidden when the one-line address is blank.
            imgMapButton.IsVisible = !string.IsNullOrWhiteSpace(custInfo.Bar.AddressViewOneLine);
            var clickBtnAddressGesture = new TapGestureRecognizer();
            clickBtnAddressGesture.Command = new Command(
                () =>
                {
                    OnLblAddressClicked(custInfo.Bar.Name, custInfo.Bar.Latitude, custInfo.Bar.Longitude, custInfo.Bar.AddressViewOneLine);
                    return;
                });
            imgMapButton.GestureRecognizers.Add(clickBtnAddressGesture);
            imgMapButton.HeightRequest = 35;
            imgMapButton.WidthRequest = 125;

            var imgPhoneButton = new Image();
            imgPhoneButton.Source = "callbutton.png";
            // The call button is hidden when the displayed phone text is blank.
            imgPhoneButton.IsVisible = !string.IsNullOrWhiteSpace(custInfo.Bar.PhoneView);
            var clickBtnPhoneGesture = new TapGestureRecognizer();
            clickBtnPhoneGesture.Command = new Command(
                () =>
                {
                    OnLblPhoneClicked(custInfo.Bar.PhoneView);
                    return;
                });
            imgPhoneButton.GestureRecognizers.Add(clickBtnPhoneGesture);
            imgPhoneButton.HeightRequest = 35;
            imgPhoneButton.WidthRequest = 125;

            stackLayoutButtons.Children.Add(imgMapButton);
            stackLayoutButtons.Children.Add(imgPhoneButton);

            //big customer name
            var lblBarName = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = custInfo.Bar.Name,
                TextColor = Color.Black
            };
            // The customer name uses the same fonts and sizes as the placeholder's loading label.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    lblBarName.FontFamily = ("CopperPlate-bold");
                    lblBarName.FontSize = 38;
                    break;
                case Device.Android:
                    lblBarName.FontFamily = ("Droid Sans Mono");
                    lblBarName.FontSize = 34;
                    break;
                default:
                    lblBarName.FontFamily = ("CopperPlate-bold");
                    lblBarName.FontSize = 38;
                    break;
            }

            var stackLayoutCustInfo = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // Children stack in this order: banner, badges, name, distance, address, phone,
            // buttons, picker, list and then the no-beer message. The visibility check above means
            // the list and the message are never shown together.
            stackLayoutCustInfo.Children.Add(stackLayoutAll);
            stackLayoutCustInfo.Children.Add(stackLayoutLogos);
            stackLayoutCustInfo.Children.Add(lblBarName);
            stackLayoutCustInfo.Children.Add(new Label { HorizontalTextAlignment = TextAlignment.Center, Text = custInfo.DistanceView, FontSize = 12, TextColor = Color.Black });
            stackLayoutCustInfo.Children.Add(lblAddress);
            stackLayoutCustInfo.Children.Add(lblPhone);
            stackLayoutCustInfo.Children.Add(stackLayoutButtons);
            stackLayoutCustInfo.Children.Add(pickCategory);
            stackLayoutCustInfo.Children.Add(lstBrands);
            stackLayoutCustInfo.Children.Add(lblNoBeers);

            stackLayoutCustInfo.BackgroundColor = Color.FromHex("#DCD7CA");

            Content = stackLayoutCustInfo;
            BackgroundColor = Color.FromHex("#DCD7CA");
            Title = "Customer Info";

        }

        /// <summary>
        /// Asks for confirmation, then builds a platform-specific maps link and opens it. Choosing
        /// No does nothing.
        /// </summary>
        private async void OnLblAddressClicked(string name, string latitude, string longitude, string address)
        {
            if (await DisplayAlert("Map", "Would you like to open in maps?", "Yes", "No"))
            {
                // The name goes into the Android geo link unescaped, so an ampersand there would
                // be read as a query separator.
                name = name.Replace("&", "and");
                // Coordinates are joined as text, so latitude "41.88" and longitude "-87.63" give
                // "41.88,-87.63", used when there is no address.
                var location = string.Format("{0},{1}", latitude, longitude);                
                // The address is escaped for the Android geo link. The Apple maps link escapes it
                // as a form value, with spaces turned into "+", for example "1 Main St #2" becomes
                // "1+Main+St+%232".
                var loc = Uri.EscapeDataString(address ?? "");
                var url = "";
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        // The query is the form-encoded address, or the coordinate pair when the
                        // address is blank. sll always carries the coordinates.
                        url = string.Format("http://maps.apple.com/maps?q={0}&sll={1}", string.IsNullOrWhiteSpace(address) ? location : System.Net.WebUtility.UrlEncode(address), location);
                        break;
                    case Device.Android:
                        // The geo link searches from 0,0 for the escaped address, or for the
                        // coordinates when it escaped to nothing, with the name in parentheses as
                        // the marker label. Because loc is built from address ?? "", a null
                        // address also falls back to the coordinates.
                        url = string.Format("geo:0,0?q={0}({1})", string.IsNullOrWhiteSpace(loc) ? location : loc, name);
                        break;
                    default:
                        // Platforms other than iOS and Android get the same Apple Maps link as
                        // iOS.
                        url = string.Format("http://maps.apple.com/maps?q={0}&sll={1}", string.IsNullOrWhiteSpace(address) ? location : System.Net.WebUtility.UrlEncode(address), location);
                        break;
                }
                Device.OpenUri(new Uri(url)); // opens phone map app with the customer location as a marker
            }
        }

        /// <summary>
        /// Confirms using the number as displayed, then dials a tel link made of its digits only.
        /// For example, "(555) 123-4567" becomes "tel:5551234567".
        /// </summary>
        private async void OnLblPhoneClicked(string PhoneNumber)
        {
            if (await DisplayAlert("Phone Call", "Would you like to call " + PhoneNumber + "?", "Yes", "No"))
            {
                Device.OpenUri(new Uri("tel:" +
                    Regex.Replace(PhoneNumber, @"[^\d]", "")));
            }
        }
        /// <summary>
        /// Reads the chosen picker text. The sentinel restores the full products list. Any other
        /// entry looks up the first category with that Name and lists only the products whose
        /// Categories contain it, sorted by name.
        /// </summary>
        private void PickCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedCategory = pickCategory.Items[pickCategory.SelectedIndex];
            if (selectedCategory == AllCategory) { lstBrands.ItemsSource = products; return; }
            // Names are compared exactly and case-sensitively. The picker was filled from these
            // same names, so every non-sentinel entry has a match.
            var category = categories.Where(x => x.Name.Equals(selectedCategory)).ToList()[0];
            // The ordered query is assigned without ToList, so the list view enumerates it over
            // products. Contains relies on the equality rules of the Categories collection.
            lstBrands.ItemsSource = products.Where(x => x.Categories.Contains(category)).OrderBy(x => x.Name);
        }
    }
}
