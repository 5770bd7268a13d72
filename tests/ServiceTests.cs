/*
 * Calls the web service classes directly against the server started in Phone, without any pages.
 * Each test runs Reset first, which restores the distributor address and the Cicero GPS that some
 * calls read. The tests cover bars near a point filtered by customer type, search by name, brand
 * autocomplete and the bars that carry a brand, one customer's details, behaviour under a
 * comma-decimal culture, feedback, the current app version and login.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TelveLix.Server;
using TelveLix.Services;
using Xunit;
using static TelveLix.Tests.Phone;

namespace TelveLix.Tests
{
    public class ServiceTests
    {
        [Fact]
        public async Task BarsNearALocationComeByCustomerTypeNearestFirst()
        {
            await Reset();
            var service = new BarsWebService();
            // "All" returns every customer type. The coordinates are the Cicero point, so Cicero
            // Corner Pub comes first.
            var all = (await service.GetBarsAsync("All", 41.830631, -87.750344)).BarDistances;
            Assert.Equal("Cicero Corner Pub", all[0].Bar.Name);
            Assert.Equal(all.OrderBy(b => b.Distance), all);
            // No bar further than 5 miles is returned.
            Assert.All(all, b => Assert.True(b.Distance <= 5));

            // The type names are matched regardless of case: "tenzing" and "NEW" still select
            // their flags.
            var blackhawks = (await service.GetBarsAsync("Blackhawks", 41.830631, -87.750344)).BarDistances;
            var tenzing = (await service.GetBarsAsync("tenzing", 41.830631, -87.750344)).BarDistances;
            var newAccounts = (await service.GetBarsAsync("NEW", 41.830631, -87.750344)).BarDistances;
            Assert.All(blackhawks, b => Assert.True(b.Bar.IsBlackhawks));
            Assert.All(tenzing, b => Assert.True(b.Bar.IsTenzing));
            Assert.All(newAccounts, b => Assert.True(b.Bar.NewBlackhawkCust));
            // Each filter must return fewer bars than "All", and at least one filter must return
            // some bars.
            Assert.True(blackhawks.Count < all.Count && tenzing.Count < all.Count && newAccounts.Count < all.Count);
            Assert.NotEmpty(blackhawks.Concat(tenzing).Concat(newAccounts));

            // An unknown type, a blank type or null all give the same IDs as "All", in the same
            // order.
            foreach (var other in new[] { "Regulars", " ", null })
                Assert.Equal(all.Select(b => b.Bar.ID), (await service.GetBarsAsync(other, 41.830631, -87.750344)).BarDistances.Select(b => b.Bar.ID));

            var loop = (await service.GetBarsAsync("All", 41.878114, -87.629798)).BarDistances;
            Assert.Equal("Loop Rooftop", loop[0].Bar.Name);
        }

        [Fact]
        public async Task BarsByNameNeedTheLocation()
        {
            await Reset();
            var service = new BarsWebService();
            // Search by name reads the GPS variable. Upper-case text still finds the customer.
            var found = await service.GetBarsAsync("TAP HOUSE");
            Assert.Equal("Cermak Tap House", Assert.Single(found).Name);
            Assert.Empty(await service.GetBarsAsync("Tap"));

            Environment.SetEnvironmentVariable("TELVELIX_GPS", null);
            Assert.Null(await service.GetBarsAsync("Tap House"));
        }

        [Fact]
        public async Task BrandsByNameAndTheBarsThatCarryThem()
        {
            await Reset();
            var service = new BarsWebService();
            var brands = await service.GetBrandAutocompleteAsync("old canal");
            // The order of the autocomplete results is checked too: Whiskey before Bourbon.
            Assert.Equal(new[] { "Old Canal Whiskey", "Old Canal Bourbon" }, brands.Select(b => b.Name));

            var bars = (await service.GetBarsByBrandAsync(brands.Single(b => b.Name == "Old Canal Bourbon").ID)).BarDistances;
            Assert.Equal(new[] { "Cicero Corner Pub", "Cermak Tap House", "Lyons Lodge" }, bars.Select(b => b.Bar.Name));
            Assert.All(bars, b => Assert.Contains(b.Bar.Products, p => p.ID == 204));
        }

        [Fact]
        public async Task OneCustomersDetails()
        {
            await Reset();
            // CustomerID is set before the call, and the call reads it.
            var info = await new CustomerWebService { CustomerID = "4" }.GetCustInfoAsync();
            Assert.Equal("Oak Park Wine & Cheese", info.Bar.Name);
            Assert.Equal("(708) 555-0104", info.Bar.PhoneView);
            // The distance is measured from the Cicero GPS set by Reset.
            Assert.Equal("4.1 miles", info.DistanceView);
            Assert.Contains(info.Bar.Products, p => p.Name == "Lakeshore Chardonnay" && p.Categories.Single().Name == "White Wine");
        }

        [Fact]
        public async Task UnderACommaDecimalCultureTheLocationStillReachesTheService()
        {
            await Reset();
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // Each call below must give the same result under de-DE as under the culture Reset
                // leaves.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var service = new BarsWebService();
                Assert.Equal("Cicero Corner Pub", (await service.GetBarsAsync("All", 41.830631, -87.750344)).BarDistances[0].Bar.Name);
                Assert.Single(await service.GetBarsAsync("TAP HOUSE"));
                Assert.Equal(2, (await service.GetBrandAutocompleteAsync("old canal")).Length);
                Assert.Equal(3, (await service.GetBarsByBrandAsync(204)).BarDistances.Count);
                Assert.Equal("4.1 miles", (await new CustomerWebService { CustomerID = "4" }.GetCustInfoAsync()).DistanceView);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public async Task FeedbackIsSentAndEmptyFeedbackIsRefused()
        {
            await Reset();
            var service = new FeedbackWebService();
            // Quotes and a newline must reach the server unchanged.
            Assert.True(await service.Submit("Says \"cheers\"\nfrom the bar"));
            Assert.Contains("Says \"cheers\"\nfrom the bar", DistributorServer.Feedback);
            // Empty feedback is refused and returns false.
            Assert.False(await service.Submit(""));
        }

        [Fact]
        public async Task TheCurrentAppVersion()
        {
            await Reset();
            var app = await new AppWebService().GetCurrentVersion();
            Assert.Equal("1.0.0", app.CurrentVersion);
            Assert.Equal("https://install.distributor.example/android", app.AndroidInstallURL);
        }

        [Fact]
        public async Task LoginAcceptsAListedPairAndSaysWhyOthersFail()
        {
            await Reset();
            var service = new LoginService();
            Assert.True((await service.LoginUser("FENTATRA\\jsmith", "Tap-2026!")).IsValid);

            // A password that differs only in letter case fails with its own message, distinct
            // from the message for an unknown user.
            var wrong = await service.LoginUser("FENTATRA\\jsmith", "tap-2026!");
            Assert.False(wrong.IsValid);
            Assert.Equal("Incorrect password.", wrong.Message);
            Assert.Equal("Unknown user name.", (await service.LoginUser("nobody", "Tap-2026!")).Message);
        }
    }
}
