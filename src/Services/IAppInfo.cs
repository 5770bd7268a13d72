namespace TelveLix.Services
{
    /// <summary>
    /// The platform's view of the installed app, resolved through DependencyService.
    /// </summary>
    public interface IAppInfo
    {
        string GetAppVersion();
    }
}
