/*
 * Runs the app's entry point on the test phone host and checks three things: the start page is a
 * decommission notice, startup logs lifecycle events for starting, sleeping and resuming, and each
 * of the notice's three buttons opens its own address.
 */
using System.Linq;
using System.Threading.Tasks;
using TelveLix.ContentPages;
using TelveLix.Phone;
using Xamarin.Forms;
using Xunit;
using static TelveLix.Tests.Phone;

namespace TelveLix.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task StartShowsTheDecommissionNoticeWhoseButtonsOpenTheirAddresses()
        {
            await Reset();
            Host.Program.Main();
            var app = Application.Current;
            var page = Assert.IsType<Decommission>(app.MainPage);
            Assert.Contains("The Sollemex IT Team is decommissioning the What's on Tap iOS and Android apps.", Output);
            Assert.Contains("[Tap here for iOS instructions]", Output);
            Assert.Contains("[event] Application Start Stop: Starting", Output);
            // No sleep is triggered by this test, so the sleeping event is expected to come from
            // startup itself.
            Assert.Contains("[event] Application Start Stop: Sleeping", Output);
            app.SendResume();
            Assert.Contains("[event] Application Start Stop: Resuming", Output);

            // Clearing first means the check below sees only the addresses opened by these three
            // clicks.
            PhonePlatform.OpenedUris.Clear();
            Button(page, "https://m.wotsite.example/").SendClicked();
            Button(page, "Tap here for iOS instructions").SendClicked();
            Button(page, "Tap here for Android instructions").SendClicked();
            // Equal compares the sequences in order, so the opened addresses must follow the click
            // order.
            Assert.Equal(new[]
            {
                "https://m.wotsite.example/",
                "https://www.howtogeek.com/667910/how-to-add-a-website-to-your-iphone-or-ipad-home-screen/",
                "https://www.howtogeek.com/667938/how-to-add-a-website-to-your-android-home-screen/"
            }, PhonePlatform.OpenedUris.Select(u => u.ToString()));
        }
    }
}
