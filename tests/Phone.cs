using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TelveLix.ContentPages;
using TelveLix.Phone;
using TelveLix.Server;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelveLix.Tests
{
    /// <summary>
    /// The phone that every test shares, since Forms state is static: the server stand-in on a free
    /// loopback port, the settings pointing at it, and the app booted through the start.
    /// </summary>
    static class Phone
    {
        public const string Cicero = "41.830631,-87.750344";

        public static readonly string Server;
        public static App StartedApp { get; private set; }
        static readonly StringWriter output = new StringWriter();

        static Phone()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Server = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            DistributorServer.Build(new[] { "--urls", Server }).StartAsync().Wait();
            Environment.SetEnvironmentVariable("TELVELIX_DISTRIBUTOR_URL", Server);
            Environment.SetEnvironmentVariable("TELVELIX_TMT_URL", Server + "/tmt");
            Environment.SetEnvironmentVariable("TELVELIX_KEYCHAIN", Path.Combine(Path.GetTempPath(), "telvelix-tests-" + Guid.NewGuid()));
            Environment.SetEnvironmentVariable("TELVELIX_GPS", Cicero);
            Console.SetOut(TextWriter.Synchronized(output));
            StartedApp = Host.Program.Start();
        }

        /// <summary>
        /// What the analytics stand-in and the phone printed so far.
        /// </summary>
        public static string Output => output.ToString();

        static MainTabPage home;

        /// <summary>
        /// The home tabs, shown as the main page. One instance serves every test; it is built on iOS,
        /// whose layout holds the map.
        /// </summary>
        public static MainTabPage Home()
        {
            if (home == null)
            {
                Environment.SetEnvironmentVariable("TELVELIX_PLATFORM", "iOS");
                home = new MainTabPage();
                Environment.SetEnvironmentVariable("TELVELIX_PLATFORM", "Android");
            }
            StartedApp.MainPage = new ContentPage();
            StartedApp.MainPage = home;
            return home;
        }

        public static Page Top => StartedApp.MainPage.Navigation.ModalStack.LastOrDefault() ?? StartedApp.MainPage;

        /// <summary>
        /// Back to a phone with location on, Android, alerts accepted, no one signed in, and the app
        /// started anew, so that no page of an earlier test is left to appear again.
        /// </summary>
        public static Task Reset(string platform = "Android")
        {
            SynchronizationContext.SetSynchronizationContext(PhonePlatform.MainThread);
            PhonePlatform.MainThread.Send(_ =>
            {
                Environment.SetEnvironmentVariable("TELVELIX_DISTRIBUTOR_URL", Server);
                Environment.SetEnvironmentVariable("TELVELIX_GPS", Cicero);
                Environment.SetEnvironmentVariable("TELVELIX_PLATFORM", platform);
                PhonePlatform.AlertAnswer = true;
                GlobalResources.Credentials.DeleteCredentials();
                TelveLix.App._user.IsUserLoggedIn = false;
                StartedApp.MainPage = new ContentPage();
                StartedApp = Host.Program.Start();
                PhonePlatform.OpenedUris.Clear();
                PhonePlatform.Alerts.Clear();
            }, null);
            return Task.Delay(100);
        }

        public static async Task Until(Func<bool> condition, int seconds = 10)
        {
            for (var waited = 0; !condition() && waited < seconds * 1000; waited += 20)
                await Task.Delay(20);
            Assert.True(condition());
        }

        public static async Task<T> Push<T>(T page) where T : Page
        {
            await StartedApp.MainPage.Navigation.PushModalAsync(page);
            return page;
        }

        public static async Task<T> Pushed<T>() where T : Page
        {
            await Until(() => Top is T);
            return (T)Top;
        }

        /// <summary>
        /// Selecting the row opens its customer; clearing the selection afterwards opens no other.
        /// </summary>
        public static async Task ARowOpensOneCustomerAndAClearedSelectionNone(ListView list, object row)
        {
            list.SelectedItem = row;
            await Pushed<CustomerInfo>();
            list.SelectedItem = null;
            await Task.Delay(200);
            Assert.Single(StartedApp.MainPage.Navigation.ModalStack.OfType<CustomerInfo>());
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic).GetValue(owner);
        }

        public static IEnumerable<Element> All(Element root)
        {
            yield return root;
            foreach (var child in ((IElementController)root).LogicalChildren)
                foreach (var element in All(child))
                    yield return element;
        }

        public static T Find<T>(Element root, Func<T, bool> match) where T : Element
        {
            return All(root).OfType<T>().First(match);
        }

        public static Button Button(Element root, string text) => Find<Button>(root, b => b.Text == text);

        public static void Tap(View view)
        {
            ((TapGestureRecognizer)view.GestureRecognizers[0]).Command.Execute(null);
        }


        public static List<T> Items<T>(ListView list) => list.ItemsSource?.Cast<T>().ToList() ?? new List<T>();
    }
}
