// Stand-in for the phone's analytics service: writes each page, event and exception to standard output.
using System;
using TelveLix.Services;

namespace TelveLix.Phone
{
    public class ConsoleGAService : IGAService
    {
        public void Track_App_Page(String PageNameToTrack)
        {
            Console.WriteLine("[page] " + PageNameToTrack);
        }

        public void Track_App_Event(String GAEventCategory, String EventToTrack)
        {
            Console.WriteLine("[event] " + GAEventCategory + ": " + EventToTrack);
        }

        public void Track_App_Exception(String ExceptionMessageToTrack, Boolean isFatalException)
        {
            Console.WriteLine("[exception] " + ExceptionMessageToTrack + (isFatalException ? " (fatal)" : ""));
        }
    }
}
