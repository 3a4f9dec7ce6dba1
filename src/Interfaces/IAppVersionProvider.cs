namespace BradeNo.Interfaces
{
    /// <summary>
    /// Each platform provides the app's version through DependencyService.
    /// </summary>
    public interface IAppVersionProvider
    {
        string AppVersion { get; }
    }
}
