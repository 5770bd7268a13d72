using System;
using TelveLix.Phone;
using TelveLix.Services;
using Xamarin.Forms;

namespace TelveLix.Host
{
    /// <summary>
    /// The start: does what the app's phone head project does, on the phone stand-in.
    /// </summary>
    public static class Program
    {
        public static App Start()
        {
            PhonePlatform.Init();
            DependencyService.Register<IAppInfo, AppInfo>();
            DependencyService.Register<IGAService, ConsoleGAService>();
            var app = new App();
            app.SendStart();
            PhonePlatform.Show(app);
            return app;
        }

        public static void Main()
        {
            var app = Start();
            Print(((ContentPage)app.MainPage).Content);
            app.SendSleep();
        }

        static void Print(View view)
        {
            if (view is Label label)
                Console.WriteLine(label.Text);
            else if (view is Button button)
                Console.WriteLine("[" + button.Text + "]");
            else if (view is Layout<View> layout)
                foreach (var child in layout.Children)
                    Print(child);
        }
    }

    /// <summary>
    /// The installed app's version, as the build file sets it.
    /// </summary>
    class AppInfo : IAppInfo
    {
        public string GetAppVersion()
        {
            return typeof(App).Assembly.GetName().Version.ToString(3);
        }
    }
}
