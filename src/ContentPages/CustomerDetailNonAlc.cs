/*
 * Shows one customer's non-alcoholic products in a Xamarin.Forms page, with a category picker and
 * map and call actions. The parameterless constructor builds only a loading screen: the header, a
 * "Loading..." label and a spinner. The CustomerInfo constructor keeps the bar's products whose
 * Type equals selectedType, sorted by name, and gathers their categories into a sorted set that
 * feeds the picker. It then stacks the header, the logos, the contact details, the picker and the
 * list, or a not-found label. The picker handler later reads the same products and categories
 * fields to re-filter the list. Address and phone taps ask for confirmation before handing a maps
 * or tel URI to the platform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using TelveLix.Models;
using Xamarin.Forms;

namespace TelveLix.ContentPages
{
    internal class CustomerDetailNonAlc : ContentPage
    {
        /// <summary>
        /// Filled from custInfo.Bar.ID in the customer constructor; it stays empty on the loading
        /// page.
        /// </summary>
        private string CustomerID = "";
        /// <summary>
        /// Text of the picker's first entry (index 0); the change handler compares the chosen text
        /// with this value to bring back the unfiltered list.
        /// </summary>
        private string AllCategory = "Select a non-alcoholic category";

        /// <summary>
        /// Shared between the customer constructor, which fills it, and the picker handler, which
        /// swaps its ItemsSource.
        /// </summary>
        private ListView lstBrands = new ListView();
        private Picker pickCategory = new Picker();
        /// <summary>
        /// Used once, as the filter value for custInfo.Bar.Products; changing it changes which
        /// products appear, but the label and picker texts stay the same.
        /// </summary>
        private int selectedType = 3;

        /// <summary>
        /// The filtered, name-sorted list, kept so that choosing the first picker entry can restore
        /// it without querying again; it stays empty on the loading page.
        /// </summary>
        private List<Product> products = new List<Product>();
        /// <summary>
        /// Ordering and duplicate removal come from Category's own comparison, so a category shared
        /// by several products is listed once.
        /// </summary>
        private SortedSet<Category> categories = new SortedSet<Category>();

        /// <summary>
        /// A field rather than a local because both constructors configure it the same way.
        /// </summary>
        private Image imgHeader = new Image();

        /// <summary>
        /// Loading Page
        /// </summary>
        public CustomerDetailNonAlc()
        {
            #region Top Layout

            StackLayout framedHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start
            };

            // iOS gets 10 units of top padding only, Android 5 on every side, and other platforms
            // none.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    framedHeader.Padding = new Thickness(0, 10, 0, 0);
                    break;
                case Device.Android:
                    framedHeader.Padding = new Thickness(5);
                    break;
                default:
                    framedHeader.Padding = new Thickness(0);
                    break;
            }

            framedHeader.Margin = new Thickness(0, 0, 0, 0);
            framedHeader.BackgroundColor = Color.FromRgb(204, 51, 51);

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
            // Replaces the application's root page with a new MainTabPage rather than popping this
            // page.
            imgHeader.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Application.Current.MainPage = new MainTabPage();
                })
            });

            // The negative right margin on the back arrow, and the negative left margin on the
            // gear, let the centred logo extend into their space.
            Image imgBack = new Image
            {
                Source = "backdoublearrow.png",
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, -35, 0)
            };
            imgBack.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Not awaited; it returns to whatever page pushed this one modally.
                    Navigation.PopModalAsync();
                })
            });

            Image imgGear = new Image
            {
                Source = "gearheader.png",
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(-40, 0, 5, 0)
            };
            imgGear.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // About opens as a further modal page on top of this one.
                    Navigation.PushModalAsync(new About());
                })
            });


            framedHeader.Children.Add(imgBack);
            framedHeader.Children.Add(imgHeader);
            framedHeader.Children.Add(imgGear);
            #endregion Top Layout


            ActivityIndicator actInd = new ActivityIndicator
            {
                IsRunning = true,
                IsEnabled = true,
                IsVisible = true
            };

            var lbl = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Center, Text = "Loading...", TextColor = Color.Black};

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    lbl.FontFamily = "CopperPlate-bold";
                    lbl.FontSize = 38;
                    break;
                case Device.Android:
                    lbl.FontFamily = "Droid Sans Mono";
                    lbl.FontSize = 34;
                    break;
                default:
                    lbl.FontFamily = "CopperPlate-bold";
                    lbl.FontSize = 38;
                    break;
            }

            // The loading layout has no list or picker, only the header, the label and the
            // spinner.
            StackLayout stack = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                    framedHeader,
                    lbl,
                    actInd
                },
                BackgroundColor = Color.FromHex("#DCD7CA")
            };
            Content = stack;
            BackgroundColor = Color.FromHex("#DCD7CA");
            Title = "Customer Info";
        }

        public CustomerDetailNonAlc(Models.CustomerInfo custInfo)
        {
            // custInfo and custInfo.Bar are dereferenced straight away, so a null for either
            // throws here.
            CustomerID = custInfo.Bar.ID;
            #region Logo Layout
            StackLayout stackLogos = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, -10)
            };

            #region logo switch
            // Each logo shows only when its flag is true; with every flag false the row stays in
            // the layout but shows nothing.
            Image bhLogo = new Image { Source = "newblackhawksicon.png", IsVisible = custInfo.Bar.IsBlackhawks };
            Image tzLogo = new Image { Source = "newtenzingicon.png", IsVisible = custInfo.Bar.IsTenzing };
            Image newLogo = new Image { Source = "newaccounticon.png", IsVisible = custInfo.Bar.NewBlackhawkCust };

            stackLogos.Children.Add(bhLogo);
            stackLogos.Children.Add(tzLogo);
            stackLogos.Children.Add(newLogo);
            #endregion

            #endregion

            #region Product Results
            lstBrands.ItemTemplate = new DataTemplate(typeof(Design.BrandResult));
            // Each row binds BrandResult.NameProperty to the Name property of its Product.
            lstBrands.ItemTemplate.SetBinding(Design.BrandResult.NameProperty, "Name");

            // For example, products ("Water", type 3), ("Ale", type 1) and ("Cola", type 3) give
            // [Cola, Water] when selectedType is 3.
            products = (from x in custInfo.Bar.Products where x.Type.Equals(selectedType) orderby x.Name select x).ToList();
            lstBrands.ItemsSource = products;
            lstBrands.BackgroundColor = Color.FromHex("#B9B3A5");
            lstBrands.SeparatorVisibility = SeparatorVisibility.Default;
            lstBrands.VerticalOptions = LayoutOptions.FillAndExpand;
            lstBrands.HasUnevenRows = true;

            // Added before any category, so it takes index 0, which is selected below.
            pickCategory.Items.Add(AllCategory);
            #endregion

            #region build categories for picker
            // Merges every kept product's categories; each product's Categories must be non-null.
            foreach (Product p in products)
            {
                foreach (Category cat in p.Categories)
                {
                    categories.Add(cat);
                }
            }

            // Picker entries follow the sorted set's order; the handler finds a category again by
            // its name, not by its position in the picker.
            foreach (Category cat in categories)
            {
                pickCategory.Items.Add(cat.Name);
            }

            pickCategory.BackgroundColor = Color.FromHex("#F5F5F5");
            pickCategory.TextColor = Color.FromRgb(204, 51, 51);
            pickCategory.HorizontalOptions = LayoutOptions.FillAndExpand;
            // Set before the handler is subscribed on the next line, so this first selection does
            // not run the filter.
            pickCategory.SelectedIndex = 0;
            pickCategory.SelectedIndexChanged += PickCategory_SelectedIndexChanged;
            pickCategory.Margin = new Thickness(5, 0);
            #endregion

            #region Top Layout

            StackLayout framedHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start
            };

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    framedHeader.Padding = new Thickness(0, 10, 0, 0);
                    break;
                case Device.Android:
                    framedHeader.Padding = new Thickness(5);
                    break;
                default:
                    framedHeader.Padding = new Thickness(0);
                    break;
            }

            framedHeader.Margin = new Thickness(0, 0, 0, 0);
            framedHeader.BackgroundColor = Color.FromRgb(204, 51, 51);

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
            imgHeader.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Application.Current.MainPage = new MainTabPage();
                })
            });

            Image imgBack = new Image
            {
                Source = "backdoublearrow.png",
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, -25, 0)
            };
            imgBack.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Navigation.PopModalAsync();
                })
            });

            Image imgGear = new Image
            {
                Source = "gearheader.png",
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(-30, 0, 5, 0)
            };
            imgGear.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Navigation.PushModalAsync(new About());
                })
            });


            framedHeader.Children.Add(imgBack);
            framedHeader.Children.Add(imgHeader);
            framedHeader.Children.Add(imgGear);
            #endregion Top Layout

            //Selected items then there is at least one product, otherwise display no products found
            var lblNoneFound = new Label { HorizontalTextAlignment = TextAlignment.Center,
                                           Text = "We didn't find any Sollemex distributed Non-Alcoholic beverages for sale at this location.",
                                           TextColor = Color.Black,
                                           Margin = new Thickness(0, 20, 0, 0) };
            #region if Products > 0
            // With no matching products, the picker and list are hidden and only the not-found
            // message shows.
            if (products.Count > 0)
            {
                lstBrands.IsVisible = true;
                lblNoneFound.IsVisible = false;
                pickCategory.IsVisible = true;
            }
            else
            {
                lstBrands.IsVisible = false;
                lblNoneFound.IsVisible = true;
                pickCategory.IsVisible = false;
            }

            #endregion
            // Shows the two-line address, but a tap passes the one-line form to the map prompt.
            var lblAddress = new Label { HorizontalTextAlignment = TextAlignment.Center, Text = custInfo.Bar.AddressViewTwoLines, TextColor = Color.Black };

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

            lblAddress.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    OnLblAddressClicked(custInfo.Bar.Name, custInfo.Bar.Latitude, custInfo.Bar.Longitude, custInfo.Bar.AddressViewOneLine);
                })
            });

            var lblPhone = new Label { HorizontalTextAlignment = TextAlignment.Center, Text = custInfo.Bar.PhoneView, TextColor = Color.Black };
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

            lblPhone.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    OnLblPhoneClicked(custInfo.Bar.PhoneView);
                })
            });

            StackLayout stackMapAndPhone = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 0)
            };

            // The map button shows only when the one-line address is not blank; the address label
            // above stays tappable either way.
            Image imgMap = new Image { Source = "mapbutton.png",  HeightRequest = 35, WidthRequest = 125, IsVisible = !String.IsNullOrWhiteSpace(custInfo.Bar.AddressViewOneLine) };
            imgMap.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    OnLblAddressClicked(custInfo.Bar.Name, custInfo.Bar.Latitude, custInfo.Bar.Longitude, custInfo.Bar.AddressViewOneLine);
                })
            });


            // Shown only when PhoneView is not blank.
            Image imgPhone = new Image { Source = "callbutton.png", HeightRequest = 35, WidthRequest = 125, IsVisible = !String.IsNullOrWhiteSpace(custInfo.Bar.PhoneView) };
            imgPhone.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    OnLblPhoneClicked(custInfo.Bar.PhoneView);
                })
            });

            var lblOutletName = new Label { HorizontalTextAlignment = TextAlignment.Center, Text = custInfo.Bar.Name, TextColor = Color.Black };

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    lblOutletName.FontFamily = "CopperPlate-bold";
                    lblOutletName.FontSize = 38;
                    break;
                case Device.Android:
                    lblOutletName.FontFamily = "Droid Sans Mono";
                    lblOutletName.FontSize = 34;
                    break;
                default:
                    lblOutletName.FontFamily = "CopperPlate-bold";
                    lblOutletName.FontSize = 38;
                    break;
            }



            stackMapAndPhone.Children.Add(imgMap);
            stackMapAndPhone.Children.Add(imgPhone);

            // The order of the children sets the page's top-to-bottom order.
            StackLayout stack = new StackLayout()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    framedHeader,
                    stackLogos, //if logos, show
                    lblOutletName,
                    new Label { HorizontalTextAlignment = TextAlignment.Center, Text = custInfo.DistanceView, FontSize = 12, TextColor = Color.Black },
                    lblAddress,
                    lblPhone,
                    stackMapAndPhone, //if phone or map, show
                    pickCategory,
                    lstBrands,
                    lblNoneFound //if no productswere found, show
                },
                BackgroundColor = Color.FromHex("#DCD7CA")
            };

            Content = stack;
            BackgroundColor = Color.FromHex("#DCD7CA");
            Title = "Customer Info";
        }

        /// <summary>
        /// Runs as async void from the tap commands; nothing happens unless the user answers Yes.
        /// </summary>
        async void OnLblAddressClicked(string name, string latitude, string longitude, string address)
        {
            bool answer = await DisplayAlert("Map", "Would you like to open in maps?", "Yes", "No");

            if (answer == true)
            {
                // The name goes into the Android URI unescaped, so an ampersand is replaced to
                // keep it from reading as a query separator.
                var outletName = name.Replace("&", "and");
                // For example, latitude "41.88" and longitude "-87.63" give "41.88,-87.63", the
                // fallback query when there is no address.
                var coords = string.Format("{0},{1}", latitude, longitude);
                // EscapeDataString turns spaces into %20, and a null address becomes an empty
                // string.
                var encoded = Uri.EscapeDataString(address ?? "");

                string query = "";

                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        // On iOS, the address is escaped as a form value, with spaces as "+". For
                        // example, "12 Main St #2" becomes "12+Main+St+%232".
                        query = String.Format("http://maps.apple.com/maps?q={0}&sll={1}",
                                                !String.IsNullOrWhiteSpace(address) ? System.Net.WebUtility.UrlEncode(address) : coords,
                                                coords);
                        break;
                    // Android checks the escaped text, not the raw address, so a whitespace-only
                    // address (escaped to "%20") is still used instead of the coordinates. For
                    // example, "12 Main St" at "Bar & Grill" gives "geo:0,0?q=12%20Main%20St(Bar
                    // and Grill)".
                    case Device.Android:
                        query = String.Format("geo:0,0?q={0}({1})",
                                                !String.IsNullOrWhiteSpace(encoded) ? encoded : coords,
                                                outletName);
                        break;
                    // Any other platform builds the same maps.apple.com query as iOS.
                    default:
                        query = String.Format("http://maps.apple.com/maps?q={0}&sll={1}",
                                                !String.IsNullOrWhiteSpace(address) ? System.Net.WebUtility.UrlEncode(address) : coords,
                                                coords);
                        break;
                }
                // Both the alert and this hand-off need the UI thread, where the tap commands run.
                Device.OpenUri(new Uri(query));
            }
        }

        /// <summary>
        /// The prompt shows the number as formatted, but only its digits are dialled.
        /// </summary>
        async void OnLblPhoneClicked(string PhoneNumber)
        {
            bool answer = await DisplayAlert("Phone Call", "Would you like to call " + PhoneNumber + "?", "Yes", "No");

            if (answer == true)
            {
                // Every non-digit, including "+", spaces and dashes, is stripped; "(312) 555-0100"
                // becomes "tel:3125550100".
                Device.OpenUri(new Uri("tel:"+ Regex.Replace(PhoneNumber, @"[^\d]", "")));
            }
        }

        void PickCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reads the visible text of the selection, because the picker holds only strings, not
            // Category objects.
            string selectedCategory = pickCategory.Items[pickCategory.SelectedIndex];

            if (selectedCategory == AllCategory)
            {
                // Restores the list cached by the constructor, already sorted by name.
                lstBrands.ItemsSource = products;
            }
            else
            {
                // Takes the first category whose Name matches the chosen text; names always match
                // because the picker entries were built from this set.
                Category category = (from x in categories where x.Name.Equals(selectedCategory) select x).ToList()[0];

                // The query is lazy and runs again each time the list reads it. Membership uses
                // Category's equality, and the sort keeps the same name order as the full list.
                lstBrands.ItemsSource = (from x in products where x.Categories.Contains(category) orderby x.Name select x);
            }
        }
    }
}
