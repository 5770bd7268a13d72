// Stand-in for the phone that a platform head project hands the app to: what Forms needs from the
// platform, the phone's browser, maps and dialer (each Device.OpenUri is recorded and printed), its
// alert dialogs (printed and answered, accept by default), and its page lifecycle (a page appears
// when it becomes MainPage, is pushed, or is uncovered by a pop). Nothing is rendered.
// Settings: TELVELIX_PLATFORM (Android by default, or iOS) and TELVELIX_ALERT_ANSWER (accept or cancel).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TelveLix.Phone
{
    public class PhonePlatform : IPlatformServices, ISystemResourcesProvider
    {
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        public static List<AlertArguments> Alerts { get; } = new List<AlertArguments>();

        public static bool AlertAnswer { get; set; } = Environment.GetEnvironmentVariable("TELVELIX_ALERT_ANSWER") != "cancel";

        /// <summary>
        /// The phone's main thread: what is posted to it runs one piece at a time, as on a phone.
        /// </summary>
        public static SynchronizationContext MainThread { get; } = new MainThreadContext();

        static bool initialised;

        public static void Init()
        {
            if (initialised)
                return;
            initialised = true;
            SynchronizationContext.SetSynchronizationContext(MainThread);
            Device.PlatformServices = new PhonePlatform();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, PhonePlatform>();
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(PhonePlatform), Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine("[alert] " + alert.Title + ": " + alert.Message);
                Alerts.Add(alert);
                alert.SetResult(AlertAnswer);
            });
        }

        /// <summary>
        /// Hands the app to the phone: its MainPage shows now and whenever it is replaced, and modal
        /// pages show as they are pushed and popped. The page that they cover disappears.
        /// </summary>
        public static void Show(Application app)
        {
            Page shown = null;
            void Appear(Page page)
            {
                shown?.SendDisappearing();
                shown = page;
                Render(page);
                page.SendAppearing();
            }
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Appear(app.MainPage);
            };
            app.ModalPushed += (s, e) => Appear(e.Modal);
            app.ModalPopped += (s, e) => Appear(app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage);
            app.DescendantAdded += (s, e) => Render(e.Element);
            Appear(app.MainPage);
        }

        static readonly PropertyInfo IsPlatformEnabled =
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        /// <summary>
        /// A page that the phone renders is ready for its alerts.
        /// </summary>
        static void Render(Element element)
        {
            if (element is Page page)
                IsPlatformEnabled.SetValue(page, true);
            foreach (var child in ((IElementController)element).LogicalChildren)
                Render(child);
        }

        public string RuntimePlatform => Environment.GetEnvironmentVariable("TELVELIX_PLATFORM") == Device.iOS ? Device.iOS : Device.Android;

        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine("[open] " + uri);
            OpenedUris.Add(uri);
        }

        public bool IsInvokeRequired => false;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(_ => action(), null);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            throw new NotSupportedException("The phone stand-in loads no remote images.");

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("The phone stand-in has no isolated storage.");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => { if (!callback()) timer.Dispose(); }, null, interval, interval);
        }

        public void QuitApplication() { }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        class MainThreadContext : SynchronizationContext
        {
            readonly object gate = new object();

            public override void Post(SendOrPostCallback callback, object state)
            {
                ThreadPool.QueueUserWorkItem(_ => Send(callback, state));
            }

            public override void Send(SendOrPostCallback callback, object state)
            {
                lock (gate)
                {
                    SetSynchronizationContext(this);
                    callback(state);
                }
            }
        }

        class PhoneTicker : Ticker
        {
            protected override void EnableTimer() { }

            protected override void DisableTimer() { }
        }
    }
}
