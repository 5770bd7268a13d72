/*
 * Finds customers near a location and shows them in a list, plus a map on iOS, and opens a
 * customer's details when one is tapped. The constructor builds the whole layout. Appearing,
 * pull-to-refresh, Apply Filters, the location entry's Completed event and the "Use Current
 * Location" label all lead into RefreshCustomers. That method reads the shared fields
 * customLocation, currLatitude, currLongitude and SelectedCustType, asks the device for a position
 * when no typed location is in effect, and fetches customers from BarsWebService. It then hands
 * them to SetMapPins, which pins each customer and zooms the map out to the last one.
 */
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using TelveLix.Design;
using TelveLix.Models;
using TelveLix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace TelveLix.ContentPages
{
    class WhatsNear : ContentPage
    {
        /// <summary>
        /// RefreshCustomers sends the member name to the service as text through ToString, so
        /// renaming a member changes the value the service receives.
        /// </summary>
        enum custTypes
        {
            All,
            Blackhawks,
            Tenzing,
            New
        }
        private custTypes SelectedCustType;
        private Entry tbLocation;
        private StackLayout filterLayout;
        private Picker pckFilter;
        private Label showFilterDistance;
        private Image btnSwitchMapList;
        private ListView lstCustomers = new ListView();
        private Map map;
        private Label lblUseCurrent;
        private Label lblNoCustomers;
        /// <summary>
        /// Set to true only after a typed address geocodes to at least one position. While it is
        /// true and both coordinates are non-zero, RefreshCustomers skips the device position.
        /// </summary>
        private bool customLocation = false;
        /// <summary>
        /// Zero in either coordinate means "no position yet" to RefreshCustomers, which then asks
        /// the device again.
        /// </summary>
        private double currLatitude = 0;
        private double currLongitude = 0;
        /// <summary>
        /// Keeps the update check to the first appearance of this page instance.
        /// </summary>
        private bool CheckedForUpdate = false;
        /// <summary>
        /// RefreshCustomers resets this to true before each fetch and clears it only when results
        /// come back. OnAppearing fetches again while it is true.
        /// </summary>
        private bool IsListEmpty = true;
        Geocoder geoCoder;

        public WhatsNear()
        {
            this.tbLocation = new Entry();
            this.filterLayout = new StackLayout();
            this.pckFilter = new Picker();

            // Fixed text. The search request itself carries only the customer type and the
            // coordinates.
            showFilterDistance = new Label { HorizontalTextAlignment = TextAlignment.Start, Text = "Results are within a 5 mile radius of location.", TextColor = Color.FromHex("#6f6c62"), FontSize = 12, Margin = new Thickness(5, 5, 5, 0) };
            this.btnSwitchMapList = new Image();
            map = new Map
            {
                IsShowingUser = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            this.lblUseCurrent = new Label();
            this.lblNoCustomers = new Label();
            geoCoder = new Geocoder();

            var topMenuLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
            };

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    topMenuLayout.Padding = new Thickness(0, 10, 0, 0);
                    break;
                case Device.Android:
                    topMenuLayout.Padding = new Thickness(5);
                    break;
                default:
                    topMenuLayout.Padding = new Thickness(0);
                    break;
            }
            topMenuLayout.Margin = new Thickness(0, 0, 0, 0);
            topMenuLayout.BackgroundColor = Color.FromRgb(204, 51, 51);

            var logoImage = new Image
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    logoImage.Source = "elberelLogo-hori.png";
                    break;
                case Device.Android:
                    logoImage.Source = "wotlogohori.png";
                    break;
                default:
                    logoImage.Source = "elberelLogo-hori.png";
                    break;
            }
            // Replacing Application.Current.MainPage swaps the app's root page, so this page is no
            // longer shown.
            logoImage.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Application.Current.MainPage = new MainTabPage();
                })
            });

            var aboutButton = new Image
            {
                Source = "gearheader.png",
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(-40, 0, 5, 0)
            };


            aboutButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Not awaited, so the tap handler returns before the modal finishes opening.
                    Navigation.PushModalAsync(new About());
                })
            });

            topMenuLayout.Children.Add(logoImage);
            topMenuLayout.Children.Add(aboutButton);

            var locationTopMenu = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
            };

            var showFilter = new Image
            {
                Source = "filter.png",
                Margin = new Thickness(0, 0, 5, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            showFilter.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    BtnShowFilters_Clicked(null, null);
                })
            });

            // The map/list toggle is wired only on iOS, the only platform whose layout contains
            // the map. On Android this image gets no Source and no tap handler.
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.btnSwitchMapList.Source = "map.png";
                this.btnSwitchMapList.Margin = new Thickness(5, 0, 5, 0);
                this.btnSwitchMapList.HorizontalOptions = LayoutOptions.End;

                this.btnSwitchMapList.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        SwitchMapList();
                    })
                });
            }

            locationTopMenu.Children.Add(this.showFilterDistance);
            locationTopMenu.Children.Add(showFilter);
            locationTopMenu.Children.Add(this.btnSwitchMapList);

            this.filterLayout.Orientation = StackOrientation.Vertical;
            this.filterLayout.HorizontalOptions = LayoutOptions.Fill;
            this.filterLayout.VerticalOptions = LayoutOptions.StartAndExpand;
            this.filterLayout.IsVisible = false;

            this.tbLocation.HorizontalOptions = LayoutOptions.Fill;
            this.tbLocation.Placeholder = "Enter location - street/city/state/zip";
            this.tbLocation.PlaceholderColor = Color.FromHex("#808080");
            // Pressing return in the entry runs the same path as the Apply Filters button.
            this.tbLocation.Completed += TbLocation_Completed;
            this.tbLocation.BackgroundColor = Color.FromHex("#F5F5F5");
            this.tbLocation.TextColor = Color.FromRgb(204, 51, 51);

            // The item order matters: BtnApplyFilter_Clicked maps SelectedIndex 0 to All and 1 to
            // Tenzing.
            this.pckFilter.Items.Add("All Customers");
            this.pckFilter.Items.Add("Tenzing Customers");
            this.pckFilter.SelectedIndex = 0;
            this.pckFilter.HorizontalOptions = LayoutOptions.Fill;
            this.pckFilter.BackgroundColor = Color.FromHex("#F5F5F5");
            this.pckFilter.TextColor = Color.FromRgb(204, 51, 51);

            var btnApplyFilter = new Button { Text = "Apply Filters", TextColor = Color.FromRgb(204, 51, 51), BackgroundColor = Color.FromHex("#DCD7CA"), HorizontalOptions = LayoutOptions.Center };
            btnApplyFilter.Clicked += BtnApplyFilter_Clicked;

            this.lblUseCurrent.Text = "Use Current Location";
            this.lblUseCurrent.TextColor = Color.FromRgb(204, 51, 51);
            this.lblUseCurrent.Margin = new Thickness(10, 0, 0, 15);
            // Hidden until a typed location is in effect. BtnApplyFilter_Clicked shows it after a
            // successful geocode, and UseCurrentLocation hides it again.
            this.lblUseCurrent.IsVisible = false;
            this.lblUseCurrent.FontSize = 12;
            this.lblUseCurrent.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    UseCurrentLocation();
                })
            });

            this.filterLayout.Children.Add(this.tbLocation);
            this.filterLayout.Children.Add(this.lblUseCurrent);
            this.filterLayout.Children.Add(this.pckFilter);
            this.filterLayout.Children.Add(btnApplyFilter);

            // Each row is a CustomerSearchResult bound to a BarDistance item. Paths under "Bar"
            // read the customer record, while DistanceView is read from the item itself.
            lstCustomers.ItemTemplate = new DataTemplate(typeof(CustomerSearchResult));
            lstCustomers.ItemTemplate.SetBinding(CustomerSearchResult.NameProperty, "Bar.Name");
            lstCustomers.ItemTemplate.SetBinding(CustomerSearchResult.AddressProperty, "Bar.AddressViewOneLine");
            lstCustomers.ItemTemplate.SetBinding(CustomerSearchResult.DistanceProperty, "DistanceView");
            lstCustomers.ItemTemplate.SetBinding(CustomerSearchResult.BHawksProperty, "Bar.IsBlackhawks");
            lstCustomers.ItemTemplate.SetBinding(CustomerSearchResult.TenzingProperty, "Bar.IsTenzing");
            lstCustomers.ItemTemplate.SetBinding(CustomerSearchResult.NewProperty, "Bar.NewBlackhawkCust");

            lstCustomers.SeparatorVisibility = SeparatorVisibility.None;
            lstCustomers.BackgroundColor = Color.FromHex("#DCD7CA");
            // A pull raises Refreshing, which reruns RefreshCustomers with whatever location and
            // type are currently set.
            lstCustomers.IsPullToRefreshEnabled = true;
            lstCustomers.Refreshing += LstCustomers_Refreshing;
            lstCustomers.VerticalOptions = LayoutOptions.FillAndExpand;
            lstCustomers.IsVisible = true;

            lstCustomers.HasUnevenRows = true;

            // On iOS the list shows first and the map stays hidden. This matches the starting
            // "map.png" icon that SwitchMapList reads as its state.
            if (Device.RuntimePlatform == Device.iOS)
            {
                map.MapType = MapType.Street;
                map.IsVisible = false;
            }

            // RefreshCustomers shows or hides this label depending on whether the fetched list is
            // empty.
            this.lblNoCustomers.Text = "There are no Sollemex customers within 5 miles of your location";
            this.lblNoCustomers.HorizontalTextAlignment = TextAlignment.Center;
            this.lblNoCustomers.TextColor = Color.Black;
            this.lblNoCustomers.IsVisible = false;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    this.lblNoCustomers.FontFamily = "Gill Sans";
                    this.lblNoCustomers.FontSize = 20;
                    break;
                case Device.Android:
                    this.lblNoCustomers.FontFamily = "Droid Sans";
                    this.lblNoCustomers.FontSize = 16;
                    break;
                default:
                    this.lblNoCustomers.FontFamily = "Gill Sans";
                    this.lblNoCustomers.FontSize = 20;
                    break;
            }

            // Only iOS and Android get a layout, and only the iOS one contains the map.
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.Content = new StackLayout
                {
                    Children =
                    {
                        topMenuLayout,
                        locationTopMenu,
                        this.filterLayout,
                        new BoxView { Color = Color.FromHex("#6f6c62"), WidthRequest = 100, HeightRequest = 2 },
                        lstCustomers,
                        this.map,
                        this.lblNoCustomers
                    },
                    BackgroundColor = Color.FromHex("#DCD7CA")
                };
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                this.Content = new StackLayout
                {
                    Children =
                    {
                        topMenuLayout,
                        locationTopMenu,
                        this.filterLayout,
                        new BoxView { Color = Color.FromHex("#6f6c62"), WidthRequest = 100, HeightRequest = 2 },
                        lstCustomers,
                        this.lblNoCustomers
                    },
                    BackgroundColor = Color.FromHex("#DCD7CA")
                };
            }
            this.BackgroundColor = Color.FromHex("#DCD7CA");
            this.Title = "What's Near Me";

            lstCustomers.ItemSelected += async (sender, e) =>
            {
                // The cast assumes ItemsSource holds BarDistance items, which RefreshCustomers
                // sets. A cleared selection raises this event with no item, which opens nothing.
                var item = (BarDistance)e.SelectedItem;
                if (item == null)
                    return;
                await Navigation.PushModalAsync(new CustomerInfo(item.Bar.ID));
            };
        }

        /// <summary>
        /// Clears the typed-location state so that RefreshCustomers calls SetCurrentLocation. With
        /// customLocation false and both coordinates zeroed, the device position is always
        /// requested and no old coordinates are reused.
        /// </summary>
        private async void UseCurrentLocation()
        {
            customLocation = false;
            this.lblUseCurrent.IsVisible = false;
            currLatitude = currLongitude = 0;
            this.tbLocation.Text = "";
            filterLayout.IsVisible = false;
            // Shows the list's spinner while the fetch runs, then clears it.
            lstCustomers.IsRefreshing = true;
            await RefreshCustomers();
            lstCustomers.IsRefreshing = false;
        }

        /// <summary>
        /// The icon's file name doubles as the view state. "map.png" means the list is showing, so
        /// a tap shows the map and sets the icon to "list.png", and a second tap reverses it. A
        /// source that is not a FileImageSource leaves everything unchanged.
        /// </summary>
        private void SwitchMapList()
        {
            if (this.btnSwitchMapList.Source is FileImageSource)
            {
                FileImageSource source = (FileImageSource)this.btnSwitchMapList.Source;
                if (source.File == "map.png")
                {
                    this.btnSwitchMapList.Source = "list.png";
                    lstCustomers.IsVisible = false;
                    this.map.IsVisible = true;
                }
                else if (source.File == "list.png")
                {
                    this.btnSwitchMapList.Source = "map.png";
                    lstCustomers.IsVisible = true;
                    this.map.IsVisible = false;
                }
            }
        }
        
        private void TbLocation_Completed(object sender, EventArgs e)
        {
            BtnApplyFilter_Clicked(sender, e);
        }

        /// <summary>
        /// Geocodes the typed text unless it is blank or reads "current location" in any letter
        /// case. In that case, and when geocoding returns no positions, the location already in
        /// effect is kept. Then it sets the customer type from the picker and fetches.
        /// </summary>
        private async void BtnApplyFilter_Clicked(object sender, EventArgs e)
        {
            filterLayout.IsVisible = false;
            lstCustomers.IsRefreshing = true;

            if (!string.IsNullOrWhiteSpace(this.tbLocation.Text)&& this.tbLocation.Text.ToUpper() != "CURRENT LOCATION")
            {
                var positions = await geoCoder.GetPositionsForAddressAsync(this.tbLocation.Text);
                // The loop breaks after the first position, so only the geocoder's first match is
                // used.
                foreach (Xamarin.Forms.Maps.Position position in positions)
                {
                    currLatitude = position.Latitude;
                    currLongitude = position.Longitude;
                    // A chained assignment sets both customLocation and the label's visibility to
                    // true.
                    customLocation = this.lblUseCurrent.IsVisible = true;
                    break;
                }
            }
            // The picker holds only two items, "All Customers" and "Tenzing Customers". Indexes 2
            // and 3 are never reached from this picker.
            if (pckFilter.SelectedIndex == 0)
            {
                SelectedCustType = custTypes.All;
            }
            else if (pckFilter.SelectedIndex == 1)
            {
                SelectedCustType = custTypes.Tenzing;
            }
            else if (pckFilter.SelectedIndex == 2)
            {
                SelectedCustType = custTypes.Tenzing;
            }
            else if (pckFilter.SelectedIndex == 3)
            {
                SelectedCustType = custTypes.New;
            }

            // Runs after SelectedCustType is set, because RefreshCustomers sends it with the
            // request.
            await RefreshCustomers();
            lstCustomers.IsRefreshing = false;
        }

        private void BtnShowFilters_Clicked(object sender, EventArgs e)
        {
            // The filter panel starts hidden and is hidden again whenever filters are applied or
            // the current location is chosen.
            filterLayout.IsVisible = !filterLayout.IsVisible;
        }

        /// <summary>
        /// The ListView turns on IsRefreshing itself when pulled, and this handler turns it off
        /// once the fetch finishes.
        /// </summary>
        private async void LstCustomers_Refreshing(object sender, EventArgs e)
        {
            await RefreshCustomers();
            lstCustomers.IsRefreshing = false;
        }

        /// <summary>
        /// Runs on every appearance, but fetches only when there is no list yet or the last result
        /// was empty. Returning from a customer's details therefore keeps the list. Each such fetch
        /// resets the customer type to All.
        /// </summary>
        protected override async void OnAppearing()
        {
            if (!CheckedForUpdate)
            {
                // Not awaited, since it is async void. The check runs alongside the customer
                // fetch, and the flag is set at once, so later appearances start no second check.
                CheckIfUpdateAvailable();
                CheckedForUpdate = true;
            }

            if (lstCustomers.ItemsSource == null || IsListEmpty)
            {
                lstCustomers.IsRefreshing = true;
                GASConnect.Track_App_Page("What's Near");
                GASConnect.Track_App_Event(
                    GAEventCategory.AppStartStop,
                    "What's Near Opened");
                SelectedCustType = custTypes.All;
                await RefreshCustomers();
                lstCustomers.IsRefreshing = false;
            }

        }

        /// <summary>
        /// Any difference between the installed version string and the service's CurrentVersion
        /// prompts the user, whatever the ordering. As async void, any exception from the service,
        /// the dependency or the Uri is caught only by this try and logged.
        /// </summary>
        private async void CheckIfUpdateAvailable()
        {
            try {
              AppWebService appWebService = new AppWebService();
              Models.App appData = await appWebService.GetCurrentVersion();

              if (DependencyService.Get<IAppInfo>().GetAppVersion() != appData.CurrentVersion) {
                bool answer = await DisplayAlert("Update Check", "There is an update to the app. Would you like to download it?", "Yes", "No");
                if (answer)
                  switch (Device.RuntimePlatform)  {
                    // Platforms other than iOS and Android are sent to the iOS install address.
                    case Device.iOS: Device.OpenUri(new Uri(appData.iOSInstallURL)); break;
                    case Device.Android: Device.OpenUri(new Uri(appData.AndroidInstallURL)); break;
                    default: Device.OpenUri(new Uri(appData.iOSInstallURL)); break;
                  }
              }
            }  // end of Try
              catch (Exception ex) { GASConnect.Track_App_Exception("ERROR AUTOMATICALLY CHECKING FOR UPDATE: " + ex.Message, false); }
        }

        /// <summary>
        /// Asks the device for a position unless a typed location is in effect with both
        /// coordinates non-zero. If the coordinates are still zero afterwards, it pushes
        /// EnableLocation. The await returns once the modal is pushed, so the fetch below still
        /// runs.
        /// </summary>
        protected async Task RefreshCustomers()
        {
            if ((!customLocation) || (currLatitude == 0) || (currLongitude == 0))
            {
                await SetCurrentLocation();

                if ((currLatitude == 0) || (currLongitude == 0))
                {
                    await Navigation.PushModalAsync(new EnableLocation());
                }
            }
            var BarsService = new BarsWebService();

            // The type goes out as the enum name, for example "All" or "Tenzing".
            var response = await BarsService.GetBarsAsync(SelectedCustType.ToString(), currLatitude, currLongitude);
            // Reset before the null check, so a failed fetch leaves the flag true and OnAppearing
            // tries again next time.
            IsListEmpty = true;
            if (response == null)
            {
                // A null response opens EnableLocation and returns, leaving the list, the label
                // and the map as they were.
                await Navigation.PushModalAsync(new EnableLocation());
                return;
            }
            else
            {
                lstCustomers.ItemsSource = response.BarDistances;

                if (response.BarDistances.Count > 0)
                {
                    IsListEmpty = false;
                    lblNoCustomers.IsVisible = false;
                }
                else
                {
                    lblNoCustomers.IsVisible = true;
                }
                // Called even for an empty list, so old pins are cleared and the map recentres on
                // the search point.
                await SetMapPins(response.BarDistances);
            }
        }

        /// <summary>
        /// First clears all pins and centres the map on the search point with a 0.3 mile radius.
        /// With no customers that view stays.
        /// </summary>
        protected async Task SetMapPins(List<BarDistance> BarDistances)
        {
            var pinLocation = new Xamarin.Forms.Maps.Position(currLatitude, currLongitude);

            map.Pins.Clear();
            map.MoveToRegion(
                MapSpan.FromCenterAndRadius(
                    pinLocation,
                    Xamarin.Forms.Maps.Distance.FromMiles(.3)));

            if ((BarDistances != null) && (BarDistances.Count > 0))
            {
                foreach (var bar in BarDistances)
                {
                    try
                    {
                        // A customer whose coordinates fail to convert is skipped by the empty
                        // catch, so the map can show fewer pins than the list. The service sends
                        // the coordinates with a "." whatever the phone's culture.
                        var position = new Xamarin.Forms.Maps.Position(
                            Convert.ToDouble(bar.Bar.Latitude, CultureInfo.InvariantCulture),
                            Convert.ToDouble(bar.Bar.Longitude, CultureInfo.InvariantCulture));
                        var pin = new Pin
                        {
                            Type = Xamarin.Forms.Maps.PinType.Place,
                            Position = position,
                            Label = bar.Bar.Name,
                            Address = bar.Bar.AddressViewOneLine
                        };
                        // C# gives each foreach iteration its own "bar", so every pin opens its
                        // own customer.
                        pin.Clicked += async (sender, e) =>
                        {
                            await Navigation.PushModalAsync(new CustomerInfo(bar.Bar.ID));
                        };
                        map.Pins.Add(pin);
                    }
                    catch { }
                }

                // The last pin is taken as the farthest customer, so this relies on the service
                // returning results sorted by ascending distance. A customer whose coordinates
                // failed to convert has no pin; with no pin at all the search point stands in.
                var farthestCustomerLocation = map.Pins.Count > 0 ? map.Pins[map.Pins.Count - 1].Position : pinLocation;

                // distance returns kilometres with 'K', and multiplying by 1000 gives the metres
                // that the Distance constructor takes. Example: a last pin 2.5 km from the search
                // point gives a radius of 2500 m. With no pins the two points match and the radius
                // is 0.
                Distance radius = new Distance(
                    this.distance(
                        pinLocation.Latitude,
                        pinLocation.Longitude,
                        farthestCustomerLocation.Latitude,
                        farthestCustomerLocation.Longitude,
                        'K') * 1000);

                map.MoveToRegion(
                    MapSpan.FromCenterAndRadius(
                        pinLocation,
                        radius));
            }
        }

        /// <summary>
        /// Great-circle distance by the spherical law of cosines. The central angle in degrees
        /// times 60 gives nautical miles, and times 1.1515 gives statute miles. 'K' converts to
        /// kilometres, 'N' to nautical miles, and any other unit returns miles. Example: two points
        /// one degree of latitude apart on the same longitude give cos 1°, an angle of 1°, then
        /// 69.09 miles, or about 111.19 km with 'K'.
        /// </summary>
        private double distance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            double theta = lon1 - lon2;
            double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
            // Rounding can push the cosine slightly past 1 or -1, where Math.Acos returns NaN, so
            // the value is clamped first. Identical points land exactly here and give 0.
            if (dist > 1)
            {
                dist = 1;
            }
            if (dist < -1)
            {
                dist = -1;
            }
            dist = Math.Acos(dist);
            dist = rad2deg(dist);
            dist = dist * 60 * 1.1515;
            if (unit == 'K')
            {
                dist = dist * 1.609344;
            }
            else if (unit == 'N')
            {
                dist = dist * 0.8684;
            }
            return (dist);
        }

        /// <summary>
        /// Degrees to radians, as Math.Sin and Math.Cos expect.
        /// </summary>
        private double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        /// <summary>
        /// Radians back to degrees, so the arc can be scaled by 60 per degree.
        /// </summary>
        private double rad2deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }

        /// <summary>
        /// Asks the Geolocator plugin for a fix with 100 metre desired accuracy and a 10 second
        /// timeout. On any failure the message is logged and the coordinates keep their previous
        /// values: zero after UseCurrentLocation, otherwise the last fix. RefreshCustomers checks
        /// for zeros afterwards.
        /// </summary>
        protected async Task SetCurrentLocation()
        {
            var locator = CrossGeolocator.Current;
            locator.DesiredAccuracy = 100;
          
            Plugin.Geolocator.Abstractions.Position position=null;
            try
            {
                position = await locator.GetPositionAsync(new TimeSpan(0, 0, 10));
                this.currLatitude = position.Latitude;
                this.currLongitude = position.Longitude;
            }
            catch(Exception ex)
            {
                GASConnect.Track_App_Exception("ERROR GETTING LOCATION: " + ex.Message, false);
            }
            
        }

    }
}
