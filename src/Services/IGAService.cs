using System;

namespace TelveLix.Services
{
    /// <summary>
    /// The platform's analytics, resolved by GASConnect through DependencyService.
    /// </summary>
    public interface IGAService
    {
        void Track_App_Page(String PageNameToTrack);

        void Track_App_Event(String GAEventCategory, String EventToTrack);

        void Track_App_Exception(String ExceptionMessageToTrack, Boolean isFatalException);
    }
}
