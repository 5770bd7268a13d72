using System;
using System.Linq;
using System.Threading.Tasks;
using TelveLix.ContentPages;
using TelveLix.GlobalResources;
using TelveLix.Models;
using TelveLix.Phone;
using TelveLix.Server;
using TelveLix.Services;
using Xamarin.Forms;
using Xunit;
using static TelveLix.Tests.Phone;
using CustomerInfo = TelveLix.ContentPages.CustomerInfo;

namespace TelveLix.Tests
{
    public class LoginTests
    {
        const string User = "FENTATRA\\jsmith";
        const string Password = "Tap-2026!";

        static async Task<Login> Fill(string user, string password)
        {
            var page = await Push(new Login());
            Field<Entry>(page, "tbUsername").Text = user;
            Field<Entry>(page, "tbPassword").Text = password;
            return page;
        }

        [Fact]
        public async Task ValidCredentialsSignInAreSavedAndCloseThePage()
        {
            await Reset();
            var page = await Fill(User, Password);
            // Completing the password entry, not tapping Login, starts this sign-in; success shows
            // as the Login page leaving the top.
            Field<Entry>(page, "tbPassword").SendCompleted();
            await Until(() => !(Top is Login));
            Assert.True(App._user.IsUserLoggedIn);
            // The closed page's stacks still follow the shared flag.
            Assert.True(Field<StackLayout>(page, "slLoggedIn").IsVisible);
            Assert.False(Field<StackLayout>(page, "slNotLoggedIn").IsVisible);
            Assert.Equal(User, Credentials.UserName);
            Assert.Equal(Password, Credentials.Password);
        }

        [Fact]
        public async Task InvalidCredentialsSayWhyAndBlankOnesDoNothing()
        {
            await Reset();
            var page = await Fill(User, "wrong");
            Button(page, "Login").SendClicked();
            var message = Field<Label>(page, "lblNotLoggedIn");
            // The message arrives only after the server answers, with the server's reason after
            // the app's own prefix.
            await Until(() => message.Text != null);
            Assert.Equal("Login Failed. Incorrect password.", message.Text);
            Assert.False(App._user.IsUserLoggedIn);
            Assert.Null(Credentials.UserName);

            // Clearing the label lets the next check tell a new message from the old one; a
            // whitespace password must send nothing, which only a fixed wait can show.
            message.Text = null;
            Field<Entry>(page, "tbPassword").Text = " ";
            Button(page, "Login").SendClicked();
            await Task.Delay(200);
            Assert.Null(message.Text);
            Assert.Same(page, Top);
        }

        [Fact]
        public async Task TheSavedUserIsPrefilledAndLogoutDeletesIt()
        {
            await Reset();
            Credentials.SaveCredentials(User, Password);
            App._user.IsUserLoggedIn = true;
            var page = await Push(new Login());
            Assert.Equal(User, Field<Entry>(page, "tbUsername").Text);
            Assert.True(Field<StackLayout>(page, "slLoggedIn").IsVisible);

            // Logout acts at once, so the checks below need no wait.
            Button(page, "Logout").SendClicked();
            Assert.Null(Credentials.UserName);
            Assert.False(App._user.IsUserLoggedIn);
            Assert.True(Field<StackLayout>(page, "slNotLoggedIn").IsVisible);
        }

        [Fact]
        public async Task TheHomeTabsSignInWithSavedCredentialsThatTheSignInAccepts()
        {
            await Reset();
            // The rounds are a saved but rejected password, nothing saved after Reset, and an
            // accepted one; the first two use fixed waits because a failed sign-in leaves nothing
            // to wait for.
            Credentials.SaveCredentials(User, "stale");
            Home();
            await Task.Delay(300);
            Assert.False(App._user.IsUserLoggedIn);

            await Reset();
            Home();
            await Task.Delay(300);
            Assert.False(App._user.IsUserLoggedIn);

            Credentials.SaveCredentials(User, Password);
            Home();
            await Until(() => App._user.IsUserLoggedIn);
        }
    }

    public class BrandSearchTests
    {
        static ListView Brands(BrandSearch page) => Field<ListView>(page, "lstBrands");
        static ListView Customers(BrandSearch page) => Field<ListView>(page, "lstCustomers");
        static string[] BrandNames(BrandSearch page) => Items<BrandAutocomplete>(Brands(page)).Select(b => b.Name).ToArray();

        static async Task<BrandSearch> Search(string brand)
        {
            // Setting the flag directly gives the signed-in view without a real sign-in; reusing a
            // search page already on top lets a second search type into the same page.
            App._user.IsUserLoggedIn = true;
            var page = Top as BrandSearch ?? await Push(new BrandSearch());
            Field<Entry>(page, "tbBrand").Text = brand;
            Button(page, "Search").SendClicked();
            return page;
        }

        [Fact]
        public async Task SignedOutItAsksForTheLoginThatOpensIt()
        {
            await Reset();
            var search = await Push(new BrandSearch());
            var signedOut = Field<StackLayout>(search, "slNotLoggedIn");
            Assert.True(signedOut.IsVisible);
            Assert.False(Field<StackLayout>(search, "slLoggedIn").IsVisible);
            Assert.NotNull(Find<Label>(signedOut, l => l.Text == "You must be logged in to be able to access this."));

            // The signed-out stack's own Login button opens Login; after a different valid user
            // signs in, the search page switches views without being reopened.
            Button(signedOut, "Login").SendClicked();
            var login = await Pushed<Login>();
            Field<Entry>(login, "tbUsername").Text = "FENTATRA\\mlopez";
            Field<Entry>(login, "tbPassword").Text = "Cheers#42";
            Button(login, "Login").SendClicked();
            await Until(() => Top == search);
            Assert.True(Field<StackLayout>(search, "slLoggedIn").IsVisible);
            Assert.False(signedOut.IsVisible);
        }

        [Fact]
        public async Task ABrandNameListsTheMatchingBrandsOrSaysNoneMatch()
        {
            await Reset();
            // The server matches ignoring case, so the capitalised term still finds three brands;
            // a term matching none shows lblNoBrands instead.
            var search = await Search("CANAL");
            await Until(() => BrandNames(search).Length == 3);
            Assert.True(Brands(search).IsVisible);

            await Search("Moonshine");
            await Until(() => Field<Label>(search, "lblNoBrands").IsVisible);
        }

        [Fact]
        public async Task PickingABrandListsTheCustomersNearThatCarryItAndARowOpensOne()
        {
            await Reset();
            var search = await Search("bourbon");
            await Until(() => BrandNames(search).SequenceEqual(new[] { "Old Canal Bourbon" }));
            Brands(search).SelectedItem = Items<BrandAutocomplete>(Brands(search))[0];
            // Customers come nearest first within five miles of the phone's position, so both this
            // count and the order below depend on that position and data.json.
            await Until(() => Items<BarDistance>(Customers(search)).Count == 3);
            Assert.Equal(new[] { "Cicero Corner Pub", "Cermak Tap House", "Lyons Lodge" }, Items<BarDistance>(Customers(search)).Select(b => b.Bar.Name));
            Assert.False(Brands(search).IsVisible);
            // Picking a brand hides the suggestions and writes its full name into the search box.
            Assert.Equal("Old Canal Bourbon", Field<Entry>(search, "tbBrand").Text);

            // The third, farthest row opens that bar's customer page, which holds the bar's ID as
            // text.
            Customers(search).SelectedItem = Items<BarDistance>(Customers(search))[2];
            Assert.Equal("8", Field<string>(await Pushed<CustomerInfo>(), "CustomerID"));

            await Reset();
            Environment.SetEnvironmentVariable("TELVELIX_GPS", "41.6,-88.5");
            search = await Search("prairie pale");
            await Until(() => BrandNames(search).SequenceEqual(new[] { "Prairie Pale Ale" }));
            Brands(search).SelectedItem = Items<BrandAutocomplete>(Brands(search))[0];
            await Until(() => Field<Label>(search, "lblNoCustomer").IsVisible);
        }
    }

    public class AboutTests
    {
        const string Summary = "Device: Android - Phone\n\nApp Version: 1.0.0\n\nLatitude: 41.830631\nLongitude: -87.750344";

        static async Task<About> Open()
        {
            var page = await Push(new About());
            // The summary fills in asynchronously once the location arrives, so callers wait for
            // it.
            await Until(() => Field<Label>(page, "lblLocInfo").Text != null);
            return page;
        }

        [Fact]
        public async Task FeedbackIsSentWithTheDeviceSummary()
        {
            await Reset();
            var page = await Open();
            Assert.Equal(Summary, Field<Label>(page, "lblLocInfo").Text);
            Field<Editor>(page, "tbFeedback").Text = "More bars on the map";
            Button(page, "Send Feedback").SendClicked();
            var result = Field<Label>(page, "lblResult");
            await Until(() => result.IsVisible);
            Assert.Equal("Successfully sent feedback.", result.Text);
            // The server receives the typed text, a blank line, then the summary; Assert.Contains
            // on the list needs one exactly equal entry.
            Assert.Contains("More bars on the map\n\n" + Summary, DistributorServer.Feedback);
            Assert.False(Field<Button>(page, "btnSendFeedback").IsVisible);

            // This page is never pushed, so it never appears and its summary stays unfilled; the
            // exact entry shows such a send goes out with nothing after the blank line.
            var early = new About();
            Field<Editor>(early, "tbFeedback").Text = "Sent before the summary";
            Button(early, "Send Feedback").SendClicked();
            await Until(() => Field<Label>(early, "lblResult").IsVisible);
            Assert.Contains("Sent before the summary\n\n", DistributorServer.Feedback);
        }

        [Fact]
        public async Task EmptyFeedbackIsRefusedAndAFailedSendOffersMail()
        {
            await Reset();
            var page = await Open();
            var sent = DistributorServer.Feedback.Count;
            Button(page, "Send Feedback").SendClicked();
            // The empty editor is refused on the phone: exactly one alert is raised at once,
            // before any request, and the editor turns light red.
            Assert.Equal("Please enter feedback into the textbox.", PhonePlatform.Alerts.Single().Message);
            Assert.Equal(Color.FromRgb(255, 153, 153), Field<Editor>(page, "tbFeedback").BackgroundColor);

            Environment.SetEnvironmentVariable("TELVELIX_DISTRIBUTOR_URL", Phone.Server + "/elsewhere");
            Field<Editor>(page, "tbFeedback").Text = "Lost";
            Button(page, "Send Feedback").SendClicked();
            var result = Field<Label>(page, "lblResult");
            await Until(() => result.IsVisible);
            Assert.StartsWith("Unsuccessfully sent feedback.", result.Text);
            Assert.Equal(sent, DistributorServer.Feedback.Count);
            // The failure text is tappable and opens a mail link, the only URI opened in this
            // test.
            Tap(result);
            Assert.Equal("mailto:feedback@example.com", PhonePlatform.OpenedUris.Single().ToString());
        }

        [Fact]
        public async Task TheUpdateCheckComparesVersionsAndOffersTheInstallAddress()
        {
            // Running as iOS makes the offered install address the iOS one.
            await Reset("iOS");
            var page = await Open();
            Button(page, "Check for app updates").SendClicked();
            await Until(() => PhonePlatform.Alerts.Count == 1);
            Assert.Equal("You have the current version of the app.", PhonePlatform.Alerts[0].Message);

            // Later IAppInfo lookups get 0.9.0, older than the server's current version, so the
            // second check asks to update and the alert is accepted by default.
            DependencyService.RegisterSingleton<IAppInfo>(new OlderApp());
            Button(page, "Check for app updates").SendClicked();
            // Waiting on the opened URI covers both the question and its accepted answer.
            await Until(() => PhonePlatform.OpenedUris.Count == 1);
            Assert.Equal("There is an update to the app. Would you like to download it?", PhonePlatform.Alerts[1].Message);
            Assert.Equal("https://install.distributor.example/ios", PhonePlatform.OpenedUris[0].ToString());
        }
    }

    /// <summary>
    /// Reports a version below the app's own 1.0.0 so that an update looks available.
    /// </summary>
    class OlderApp : IAppInfo
    {
        public string GetAppVersion() => "0.9.0";
    }
}
