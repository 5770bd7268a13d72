/*
 * Drives the home tabs' WhatsNear and CustomerSearch pages and the EnableLocation page through the
 * Phone helpers, against the server started there. The phone's location comes from TELVELIX_GPS.
 * Tests overwrite it partway through to move the phone, or set it to null to turn location off,
 * and Reset restores Cicero before each test. Page state is read through private fields by name
 * and lists through ItemsSource. Background loads are awaited by polling with Until, because the
 * tests cannot await the page itself. Home returns one MainTabPage for every test, so a WhatsNear
 * page may still show data from an earlier test until it reloads.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TelveLix.ContentPages;
using TelveLix.Models;
using CustomerInfo = TelveLix.ContentPages.CustomerInfo;
using TelveLix.Phone;
using TelveLix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;
using static TelveLix.Tests.Phone;

namespace TelveLix.Tests
{
    public class WhatsNearTests
    {
        /// <summary>
        /// Waits only for refreshing to stop. Callers then wait for a specific first name, because
        /// the shared page may still hold an earlier list.
        /// </summary>
        static async Task<WhatsNear> Page()
        {
            var page = (WhatsNear)Home().Children[0];
            await Until(() => !List(page).IsRefreshing);
            return page;
        }

        static ListView List(WhatsNear page) => Field<ListView>(page, "lstCustomers");
        /// <summary>
        /// Phone.Items returns an empty list when ItemsSource is null, so Names gives an empty
        /// array instead of throwing.
        /// </summary>
        static string[] Names(WhatsNear page) => Items<BarDistance>(List(page)).Select(b => b.Bar.Name).ToArray();

        [Fact]
        public async Task AppearingLoadsTheCustomersNearTheGpsNearestFirstAndPinsThemOnTheMap()
        {
            await Reset();
            var page = await Page();
            // With GPS at Cicero, Cicero Corner Pub is the nearest customer.
            await Until(() => Names(page).FirstOrDefault() == "Cicero Corner Pub");
            var bars = Items<BarDistance>(List(page));
            // The bars must already be sorted by ascending distance.
            Assert.Equal(bars.OrderBy(b => b.Distance), bars);
            Assert.False(Field<Label>(page, "lblNoCustomers").IsVisible);

            var map = Field<Map>(page, "map");
            // One pin per listed bar, labelled with its name and placed in list order.
            Assert.Equal(bars.Select(b => b.Bar.Name), map.Pins.Select(p => p.Label));
            // The map radius should equal the farthest bar's distance in metres, within 1%:
            // 1609.344 metres per mile. For example, 2 miles gives 3218.688 m, so the accepted
            // range is about 3186.5 to 3250.9.
            Assert.InRange(map.VisibleRegion.Radius.Meters, bars.Last().Distance * 1609.344 * 0.99, bars.Last().Distance * 1609.344 * 1.01);

            map.Pins[2].SendClicked();
            // CustomerID is a private field of the pushed page, and it must match the bar behind
            // the clicked pin.
            Assert.Equal(bars[2].Bar.ID, Field<string>(await Pushed<CustomerInfo>(), "CustomerID"));
            // Reset empties the modal stack, so Pushed below can only find the page opened by
            // selecting a row.
            await Reset();
            page = await Page();
            List(page).SelectedItem = bars[1];
            Assert.Equal(bars[1].Bar.ID, Field<string>(await Pushed<CustomerInfo>(), "CustomerID"));
        }

        [Fact]
        public async Task PullToRefreshReloadsAroundTheGpsAndShowsWhenNoneAreNear()
        {
            await Reset();
            var page = await Page();
            Environment.SetEnvironmentVariable("TELVELIX_GPS", "41.878114,-87.629798");
            // SendRefreshing acts as a pull-to-refresh. The reload reads the GPS variable again.
            List(page).SendRefreshing();
            await Until(() => Names(page).FirstOrDefault() == "Loop Rooftop");

            // A point with no customers nearby. The list, the message and the pins must all
            // reflect an empty result.
            Environment.SetEnvironmentVariable("TELVELIX_GPS", "41.6,-88.5");
            List(page).SendRefreshing();
            await Until(() => Names(page).Length == 0);
            Assert.True(Field<Label>(page, "lblNoCustomers").IsVisible);
            Assert.Empty(Field<Map>(page, "map").Pins);

            // Moving back to Cicero must hide the no-customers message again.
            Environment.SetEnvironmentVariable("TELVELIX_GPS", Cicero);
            List(page).SendRefreshing();
            await Until(() => Names(page).FirstOrDefault() == "Cicero Corner Pub");
            Assert.False(Field<Label>(page, "lblNoCustomers").IsVisible);
        }

        [Fact]
        public async Task ATypedLocationIsGeocodedUntilUseCurrentLocationIsTapped()
        {
            await Reset();
            var page = await Page();
            var filters = Field<StackLayout>(page, "filterLayout");
            // The filter image toggles the filter layout open.
            Tap(Find<Image>(page, i => (i.Source as FileImageSource)?.File == "filter.png"));
            Assert.True(filters.IsVisible);

            var location = Field<Entry>(page, "tbLocation");
            location.Text = "chicago";
            // Completing the entry geocodes the typed place and reloads around it. The filters
            // close, and the option to use the current location appears.
            location.SendCompleted();
            await Until(() => Names(page).FirstOrDefault() == "Loop Rooftop");
            Assert.False(filters.IsVisible);
            var useCurrent = Field<Label>(page, "lblUseCurrent");
            Assert.True(useCurrent.IsVisible);

            // Tapping it reloads around the GPS, hides itself and clears the typed text.
            Tap(useCurrent);
            await Until(() => Names(page).FirstOrDefault() == "Cicero Corner Pub");
            Assert.False(useCurrent.IsVisible);
            Assert.Equal("", location.Text);
        }

        [Fact]
        public async Task TheTenzingFilterListsOnlyTenzingCustomers()
        {
            await Reset();
            var page = await Page();
            await Until(() => Names(page).Length > 0);
            var all = Names(page);
            var picker = Field<Picker>(page, "pckFilter");
            // Index 0 means no filter and index 1 is the Tenzing filter. A filter is applied only
            // when the button is pressed.
            Assert.Equal("Tenzing Customers", picker.Items[1]);
            picker.SelectedIndex = 1;
            Button(page, "Apply Filters").SendClicked();
            await Until(() => Names(page).Length < all.Length);
            // The exact names and their order are checked.
            Assert.Equal(new[] { "Cermak Tap House", "Stickney Station", "Berwyn Brewhouse", "Pilsen Social" }, Names(page));

            picker.SelectedIndex = 0;
            Button(page, "Apply Filters").SendClicked();
            // Setting index 0 and applying again restores the unfiltered count.
            await Until(() => Names(page).Length == all.Length);
        }

        [Fact]
        public async Task ASecondPageKeepsItsOwnListAndARowOpensOneCustomer()
        {
            await Reset();
            var first = await Page();
            await Until(() => Names(first).FirstOrDefault() == "Cicero Corner Pub");
            // The GPS is moved only after the first page has loaded, so the second page loads
            // around the Loop while the first keeps Cicero.
            Environment.SetEnvironmentVariable("TELVELIX_GPS", "41.878114,-87.629798");
            var second = await Push(new WhatsNear());
            await Until(() => Names(second).FirstOrDefault() == "Loop Rooftop");
            Assert.Equal("Cicero Corner Pub", Names(first).First());

            // Checks that selecting a row pushes exactly one CustomerInfo and that clearing the
            // selection pushes no other.
            await ARowOpensOneCustomerAndAClearedSelectionNone(List(second), Items<BarDistance>(List(second))[0]);
        }

        [Fact]
        public async Task PinsStandAtTheCustomersUnderACommaCultureAndOneWithoutCoordinatesIsLeftOff()
        {
            await Reset();
            var page = await Page();
            await Until(() => Names(page).Length > 2);
            var bars = Items<BarDistance>(List(page));
            var map = Field<Map>(page, "map");
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // Under de-DE the decimal separator is a comma. The pins should still match the
                // bars' coordinates parsed with the invariant culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                List(page).SendRefreshing();
                await Until(() => !List(page).IsRefreshing);
                Assert.Equal(bars.Select(b => (double.Parse(b.Bar.Latitude, CultureInfo.InvariantCulture), double.Parse(b.Bar.Longitude, CultureInfo.InvariantCulture))),
                    map.Pins.Select(p => (p.Position.Latitude, p.Position.Longitude)));
            }
            finally
            {
                // Restored in finally because CurrentCulture would otherwise carry over into the
                // tests that run next.
                CultureInfo.CurrentCulture = culture;
            }

            // Empty coordinate strings, and Distance keeps its default of zero.
            var unmapped = new BarDistance { Bar = new Bar { ID = "0", Name = "Unmapped", Latitude = "", Longitude = "" } };
            // SetMapPins is private and returns a Task, so it is called through reflection and the
            // result is awaited.
            var setPins = typeof(WhatsNear).GetMethod("SetMapPins", BindingFlags.Instance | BindingFlags.NonPublic);
            await (Task)setPins.Invoke(page, new object[] { bars.Take(2).Append(unmapped).ToList() });
            Assert.Equal(bars.Take(2).Select(b => b.Bar.Name), map.Pins.Select(p => p.Label));
            // The unmapped entry comes last and has distance 0. A radius that matches bars[1]
            // shows that the unmapped entry is left out of the region as well as the pins.
            Assert.InRange(map.VisibleRegion.Radius.Meters, bars[1].Distance * 1609.344 * 0.99, bars[1].Distance * 1609.344 * 1.01);
        }

        [Fact]
        public async Task OnIosTheMapAndTheListTakeTurns()
        {
            await Reset();
            var page = await Page();
            var map = Field<Map>(page, "map");
            var toggle = Field<Image>(page, "btnSwitchMapList");
            // Each tap shows one of the map and the list and hides the other.
            Tap(toggle);
            Assert.True(map.IsVisible);
            Assert.False(List(page).IsVisible);
            Tap(toggle);
            Assert.False(map.IsVisible);
            Assert.True(List(page).IsVisible);
        }

        [Fact]
        public async Task LocationOffShowsEnableLocationWhenTheCurrentLocationIsAskedFor()
        {
            await Reset();
            var page = await Page();
            // Location is turned off after the first load, so the typed place can still be
            // geocoded.
            Environment.SetEnvironmentVariable("TELVELIX_GPS", null);
            var location = Field<Entry>(page, "tbLocation");
            location.Text = "Oak Park";
            location.SendCompleted();
            await Until(() => Names(page).FirstOrDefault() == "Oak Park Wine & Cheese");

            // Asking for the current location with location off pushes EnableLocation, and the
            // page then shows its no-customers message.
            Tap(Field<Label>(page, "lblUseCurrent"));
            await Pushed<EnableLocation>();
            await Until(() => Field<Label>(page, "lblNoCustomers").IsVisible);
        }

        [Fact]
        public async Task AnUpdateIsOfferedOnceAndOpensTheInstallAddress()
        {
            await Reset();
            // Registered before the page is pushed, so the version check made when the page
            // appears uses it.
            DependencyService.RegisterSingleton<IAppInfo>(new OlderApp());
            var page = await Push(new WhatsNear());
            await Until(() => PhonePlatform.OpenedUris.Count == 1);
            Assert.Equal("There is an update to the app. Would you like to download it?", PhonePlatform.Alerts.Single().Message);
            // Reset leaves alerts answered yes, so the install address is opened.
            Assert.Equal("https://install.distributor.example/android", PhonePlatform.OpenedUris.Single().ToString());

            // EnableLocation closes itself while the GPS is set, so WhatsNear appears a second
            // time.
            await Push(new EnableLocation());
            await Until(() => Top == page);
            await Task.Delay(200);
            // After waiting, there must still be only the one alert from the first appearance.
            Assert.Single(PhonePlatform.Alerts);
        }
    }

    public class CustomerSearchTests
    {
        static CustomerSearch Page() => (CustomerSearch)Home().Children[1];
        static ListView List(CustomerSearch page) => Field<ListView>(page, "lstCustomers");

        [Fact]
        public async Task ANameListsTheMatchingCustomersAndARowOpensOne()
        {
            await Reset();
            var page = Page();
            // The surrounding spaces and lower-case text must still find the customer.
            Field<Entry>(page, "tbCustomer").Text = " cicero ";
            Button(page, "Search").SendClicked();
            await Until(() => Items<SearchTermResponse>(List(page)).Count == 1);
            var found = Items<SearchTermResponse>(List(page)).Single();
            Assert.Equal("Cicero Corner Pub", found.Name);

            List(page).SelectedItem = found;
            Assert.Equal("2", Field<string>(await Pushed<CustomerInfo>(), "CustomerID"));
        }

        [Fact]
        public async Task ASecondPageOpensOneCustomerAndAClearedSelectionNone()
        {
            await Reset();
            // Makes the home tabs the main page, so the search page below is pushed modally over
            // them.
            Page();
            var second = await Push(new CustomerSearch());
            Field<Entry>(second, "tbCustomer").Text = "cicero";
            Button(second, "Search").SendClicked();
            await Until(() => Items<SearchTermResponse>(List(second)).Count == 1);
            await ARowOpensOneCustomerAndAClearedSelectionNone(List(second), Items<SearchTermResponse>(List(second))[0]);
        }

        [Fact]
        public async Task NoMatchShowsNotFoundAndLocationOffShowsEnableLocation()
        {
            await Reset();
            var page = Page();
            var entry = Field<Entry>(page, "tbCustomer");
            entry.Text = "Nowhere Saloon";
            entry.SendCompleted();
            // No match shows the not-found label and leaves the list empty.
            await Until(() => Field<Label>(page, "lblNoCustomer").IsVisible);
            Assert.Empty(Items<SearchTermResponse>(List(page)));

            Environment.SetEnvironmentVariable("TELVELIX_GPS", null);
            // Repeating the search with location off pushes EnableLocation.
            entry.SendCompleted();
            await Pushed<EnableLocation>();
        }
    }

    public class EnableLocationTests
    {
        [Fact]
        public async Task ItClosesWhenLocationIsOnAndOnItsButton()
        {
            await Reset();
            await Push(new EnableLocation());
            // With location on, the page closes itself without any input.
            await Until(() => !(Top is EnableLocation));

            Environment.SetEnvironmentVariable("TELVELIX_GPS", null);
            var page = await Push(new EnableLocation());
            Assert.Same(page, Top);
            // The button closes the page even though the GPS variable is still null.
            Button(page, "I have enabled my location").SendClicked();
            await Until(() => !(Top is EnableLocation));
        }
    }
}
