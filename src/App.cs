using Xamarin.Forms;
using TelveLix.ContentPages;
using TelveLix.GlobalResources;

namespace TelveLix
{
	public class App : Application
	{
		/// <summary>
		/// Shared by every page for the whole app lifetime; a new instance starts before any login
		/// has run.
		/// </summary>
		public static UserLoggedIn _user = new UserLoggedIn();

		public App()
		{
            // The root page of your application
            MainPage = new Decommission();
		}

		protected override void OnStart()
		{
			// Handle when your app starts
            Services.GASConnect.Track_App_Event(Services.GAEventCategory.AppStartStop, "Starting");
        }

		protected override void OnSleep()
		{
			// Handle when your app sleeps
            Services.GASConnect.Track_App_Event(Services.GAEventCategory.AppStartStop, "Sleeping");
        }

		protected override void OnResume()
		{
			// Handle when your app resumes
            Services.GASConnect.Track_App_Event(Services.GAEventCategory.AppStartStop, "Resuming");
        }
	}
}
