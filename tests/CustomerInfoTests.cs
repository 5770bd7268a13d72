/*
 * Drives the customer detail page, a four-tab page that loads one customer from the server started
 * in Phone, through the Phone helpers. Each test calls Reset, pushes a CustomerInfo modally and
 * polls with Until until the loaded tabs have replaced the placeholders. Controls are read from
 * private fields by name through reflection, so renaming lstBrands or pickCategory in the pages
 * breaks these tests at run time rather than at compile time. The tests cover the product lists
 * per tab, the message for a type with no products, category filtering, map and phone links on
 * each platform, two open customers side by side, and the redirect when location is off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelveLix.ContentPages;
using TelveLix.Models;
using TelveLix.Phone;
using Xamarin.Forms;
using Xunit;
using static TelveLix.Tests.Phone;
using CustomerInfo = TelveLix.ContentPages.CustomerInfo;

namespace TelveLix.Tests
{
    public class CustomerInfoTests
    {
        /// <summary>
        /// Waits for exactly four tabs that each have a label showing the customer's name somewhere
        /// in their logical tree. The name check is what proves the data has arrived, because a
        /// freshly built page shows Loading... labels instead (see the first test).
        /// </summary>
        static async Task<CustomerInfo> Open(string id, string name)
        {
            var page = await Push(new CustomerInfo(id));
            await Until(() => page.Children.Count == 4 && page.Children.All(tab => All(tab).OfType<Label>().Any(l => l.Text == name)));
            return page;
        }

        static ListView List(Page tab) => Field<ListView>(tab, "lstBrands");
        /// <summary>
        /// Calls Cast directly on ItemsSource, so a null source throws here, whereas Phone.Items
        /// returns an empty list for a null source.
        /// </summary>
        static string[] Names(Page tab) => List(tab).ItemsSource.Cast<Product>().Select(p => p.Name).ToArray();
        /// <summary>
        /// The as-cast gives null for an image whose Source is not a file source, so such images
        /// never match. Find throws if no image in the tab uses that file name.
        /// </summary>
        static View Image(Page tab, string file) => Find<Image>(tab, i => (i.Source as FileImageSource)?.File == file);

        [Fact]
        public async Task TheLoadingTabsGiveWayToOneTabOfProductsPerType()
        {
            await Reset();
            // Built but not pushed, so the tabs can be checked in their state before any load
            // completes.
            var loading = new CustomerInfo("1");
            Assert.All(loading.Children, tab => Assert.NotNull(Find<Label>(tab, l => l.Text == "Loading...")));

            var page = await Open("1", "Cermak Tap House");
            // The tab order is Wine, Spirits, Beer, Non-Alcoholic, and the rows of expected and
            // the loop below index the tabs in that same order.
            Assert.Equal(new[] { "Wine", "Spirits", "Beer", "Non-Alcoholic" }, page.Children.Select(tab => tab.Title));
            var expected = new[]
            {
                new[] { "Harbor Ridge Merlot", "Harbor Ridge Red Blend", "Lakeshore Chardonnay", "Prairie Bubbles Brut" },
                new[] { "Island Breeze Rum", "North Wind Vodka", "Old Canal Bourbon", "Old Canal Whiskey" },
                new[] { "Canal Street Lager", "Lakefront Hazy IPA", "Prairie Pale Ale", "Windy City IPA" },
                new[] { "Bolt Energy", "Sparkling Tonic", "Spring Mineral Water" }
            };
            for (var i = 0; i < 4; i++)
            {
                var tab = page.Children[i];
                // Assert.Equal compares order as well as content, and each expected row is in
                // alphabetical order.
                Assert.Equal(expected[i], Names(tab));
                // Every tab repeats the same header: the distance, the address on two lines joined
                // by a newline, and the phone number.
                foreach (var text in new[] { "1.5 miles", "5200 W Cermak Rd\nCicero, IL 60804", "(708) 555-0101" })
                    Assert.NotNull(Find<Label>(tab, l => l.Text == text));
                Assert.True(List(tab).IsVisible);
            }
        }

        [Fact]
        public async Task ATypeWithNoProductsSaysSoInsteadOfTheList()
        {
            await Reset();
            // Customer 4 has wine products but no spirits or beer products, which is why tab 0
            // shows its list while tabs 1 and 2 show the message instead.
            var page = await Open("4", "Oak Park Wine & Cheese");
            Assert.True(List(page.Children[0]).IsVisible);
            foreach (var (tab, text) in new[] { (page.Children[1], "Spirits beverages"), (page.Children[2], "Beer for sale") })
            {
                // The message is matched by its prefix only, so any text after the type phrase may
                // vary. The null check stops StartsWith from being called on a label that has no
                // text.
                Assert.True(Find<Label>(tab, l => l.Text != null && l.Text.StartsWith("We didn't find any Sollemex distributed " + text)).IsVisible);
                Assert.False(List(tab).IsVisible);
                // The category picker is hidden together with the list, leaving only the message.
                Assert.False(Field<Picker>(tab, "pickCategory").IsVisible);
            }
        }

        [Fact]
        public async Task TheCategoryPickerNarrowsEachTabsList()
        {
            await Reset();
            var page = await Open("1", "Cermak Tap House");
            // Each entry pairs a category with the subset of names it should leave, listed in tab
            // order.
            var picks = new[]
            {
                ("Red Wine", new[] { "Harbor Ridge Merlot", "Harbor Ridge Red Blend" }),
                ("Whiskey", new[] { "Old Canal Bourbon", "Old Canal Whiskey" }),
                ("IPA", new[] { "Lakefront Hazy IPA", "Windy City IPA" }),
                ("Water", new[] { "Spring Mineral Water" })
            };
            for (var i = 0; i < 4; i++)
            {
                var tab = page.Children[i];
                var all = Names(tab);
                var picker = Field<Picker>(tab, "pickCategory");
                Assert.StartsWith("Select a", picker.Items[0]);
                picker.SelectedIndex = picker.Items.IndexOf(picks[i].Item1);
                // No Until is used here, so the list is expected to be filtered as soon as
                // SelectedIndex is set.
                Assert.Equal(picks[i].Item2, Names(tab));
                picker.SelectedIndex = 0;
                Assert.Equal(all, Names(tab));
            }
        }

        [Fact]
        public async Task OnAndroidTheAddressOpensMapsAndThePhoneDialsOnceAccepted()
        {
            await Reset();
            var page = await Open("1", "Cermak Tap House");
            foreach (var tab in page.Children)
            {
                // Cleared for each tab so that the count of 4 below counts only the taps made on
                // this tab.
                PhonePlatform.OpenedUris.Clear();
                // The address label and the map image should both open the maps link, and the
                // phone label and the call image should both dial. Reset leaves alerts answered
                // yes.
                Tap(Find<Label>(tab, l => l.Text == "5200 W Cermak Rd\nCicero, IL 60804"));
                Tap(Image(tab, "mapbutton.png"));
                Tap(Find<Label>(tab, l => l.Text == "(708) 555-0101"));
                Tap(Image(tab, "callbutton.png"));
                await Until(() => PhonePlatform.OpenedUris.Count == 4);
                // The two address lines are joined with a comma, giving "5200 W Cermak Rd, Cicero,
                // IL 60804". This text is percent-encoded (space as %20, comma as %2C), and the
                // customer name is added in parentheses.
                var maps = "geo:0,0?q=5200%20W%20Cermak%20Rd%2C%20Cicero%2C%20IL%2060804(Cermak Tap House)";
                // The tel: link keeps only the digits: "(708) 555-0101" becomes 7085550101.
                Assert.Equal(new[] { maps, maps, "tel:7085550101", "tel:7085550101" }, PhonePlatform.OpenedUris.Select(u => u.OriginalString));
            }
        }

        [Fact]
        public async Task OnIosTheAddressOpensAppleMapsAndADeclinedAlertOpensNothing()
        {
            await Reset("iOS");
            var page = await Open("6", "Midway Grill & Bar");
            foreach (var tab in page.Children)
            {
                PhonePlatform.OpenedUris.Clear();
                PhonePlatform.AlertAnswer = true;
                Tap(Image(tab, "mapbutton.png"));
                await Until(() => PhonePlatform.OpenedUris.Count == 1);
                // Apple Maps encodes a space as + and a comma as %2C, and adds the customer's
                // latitude,longitude as sll.
                Assert.Equal("http://maps.apple.com/maps?q=5700+S+Cicero+Ave%2C+Chicago%2C+IL+60638&sll=41.7868,-87.7522", PhonePlatform.OpenedUris[0].OriginalString);

                // With alerts declined, neither the call tap nor the map tap may open anything.
                PhonePlatform.AlertAnswer = false;
                Tap(Image(tab, "callbutton.png"));
                Tap(Image(tab, "mapbutton.png"));
                // An event that should never happen cannot be polled for, so the test waits a
                // fixed time and then checks that only the earlier map link was opened.
                await Task.Delay(100);
                Assert.Single(PhonePlatform.OpenedUris);
            }
        }

        [Fact]
        public async Task ASecondCustomerLeavesTheFirstCustomersListsAlone()
        {
            await Reset();
            var first = await Open("1", "Cermak Tap House");
            // The list instances and their names are captured before the second customer is
            // opened, so they can be compared by identity afterwards.
            var lists = first.Children.Select(List).ToArray();
            var names = first.Children.Select(Names).ToArray();
            var second = await Open("4", "Oak Park Wine & Cheese");
            for (var i = 0; i < 4; i++)
            {
                Assert.Same(lists[i], List(first.Children[i]));
                // The captured list must still be in the first page's logical tree, not just held
                // in its field.
                Assert.Contains(lists[i], All(first.Children[i]));
                Assert.Equal(names[i], Names(first.Children[i]));
                // Each page has its own list, so loading customer 4 cannot replace what customer
                // 1's tabs show.
                Assert.NotSame(lists[i], List(second.Children[i]));
            }
        }

        [Fact]
        public async Task AnAddressWithASuiteSignOrNoneStillOpensMapsAtTheCustomer()
        {
            // The one-line address contains "#" and "&", which must be escaped in the maps query.
            // The bar is built in memory, so no server load is involved.
            var bar = new Bar { ID = "99", Name = "Annex", Latitude = "41.8", Longitude = "-87.7", AddressViewOneLine = "100 Main St #2 & Annex, Cicero", AddressViewTwoLines = "100 Main St #2", PhoneView = "", Products = new List<Product>() };
            // Each case is a platform, the one-line address to use and the expected link. With a
            // null one-line address, the Android link falls back to the coordinates "41.8,-87.7".
            foreach (var (platform, oneLine, maps) in new[]
            {
                ("iOS", bar.AddressViewOneLine, "http://maps.apple.com/maps?q=100+Main+St+%232+%26+Annex%2C+Cicero&sll=41.8,-87.7"),
                ("Android", bar.AddressViewOneLine, "geo:0,0?q=100%20Main%20St%20%232%20%26%20Annex%2C%20Cicero(Annex)"),
                ("Android", null, "geo:0,0?q=41.8,-87.7(Annex)")
            })
            {
                await Reset(platform);
                // The same bar object is reused and only its one-line address changes for each
                // case. Reset in the loop clears the opened links from the previous case.
                bar.AddressViewOneLine = oneLine;
                // Qualified because the CustomerInfo alias in this file names the page, not the
                // model.
                var info = new Models.CustomerInfo { Bar = bar };
                // The four detail tabs are built directly from the model, so the test skips both
                // CustomerInfo's loading and its location check.
                var tabs = await Push(new TabbedPage { Children = { new CustomerDetailWine(info), new CustomerDetailSpirits(info), new CustomerDetailBeer(info), new CustomerDetailNonAlc(info) } });
                foreach (var tab in tabs.Children)
                    Tap(Find<Label>(tab, l => l.Text == "100 Main St #2"));
                await Until(() => PhonePlatform.OpenedUris.Count == 4);
                Assert.All(PhonePlatform.OpenedUris, uri => Assert.Equal(maps, uri.OriginalString));
            }
        }

        [Fact]
        public async Task LocationOffShowsEnableLocation()
        {
            await Reset();
            // A null GPS variable stands for location being off.
            Environment.SetEnvironmentVariable("TELVELIX_GPS", null);
            await Push(new CustomerInfo("1"));
            await Pushed<EnableLocation>();
        }
    }
}
