/*
 * Static facade for analytics. Each call resolves the platform's IGAService through Xamarin.Forms
 * DependencyService and forwards page views, events and exceptions to it, so a platform project
 * must register an implementation. GAEventCategory supplies the fixed category names passed as an
 * event's first argument.
 */
using System;
using Xamarin.Forms;

namespace TelveLix.Services
{
    public class GASConnect
    {
		public static void Track_App_Page(String PageNameToTrack)
        {
            DependencyService.Get<IGAService>().Track_App_Page(PageNameToTrack);
        }

		public static void Track_App_Event(String GAEventCategory, String EventToTrack)
        {
            DependencyService.Get<IGAService>().Track_App_Event(GAEventCategory, EventToTrack);
        }

		public static void Track_App_Exception(String ExceptionMessageToTrack, Boolean isFatalException = false)
		{
			DependencyService.Get<IGAService>().Track_App_Exception(ExceptionMessageToTrack, isFatalException);
		}
    }

	/// <summary>
	/// The setters are empty, so assigning a category has no effect and each getter always returns
	/// its literal.
	/// </summary>
	public struct GAEventCategory 
	{
		public static string AppStartStop { get { return "Application Start Stop"; } set { } } 
		public static string BrandSearch { get { return "Brand Search"; } set { } } 
		public static string CustomerSearch { get { return "Customer Search"; } set { } } 
		public static string CustomerDetail { get { return "Customer Detail"; } set { } } 
		public static string Settings { get { return "Settings"; } set { } }
	}
}
