namespace NordaVo.ServerConstants;

/// <summary>
/// Forwards each member to MAUI's static VersionTracking so callers can depend on IVersionTracking
/// instead of the static class.
/// </summary>
public class VersionTracking : IVersionTracking
{
    public bool IsFirstLaunchEver => Microsoft.Maui.ApplicationModel.VersionTracking.IsFirstLaunchEver;

    public bool IsFirstLaunchForCurrentVersion => Microsoft.Maui.ApplicationModel.VersionTracking.IsFirstLaunchForCurrentVersion;

    public bool IsFirstLaunchForCurrentBuild => Microsoft.Maui.ApplicationModel.VersionTracking.IsFirstLaunchForCurrentBuild;

    public string CurrentBuild => Microsoft.Maui.ApplicationModel.VersionTracking.CurrentBuild;

    public string CurrentVersion => Microsoft.Maui.ApplicationModel.VersionTracking.CurrentVersion;

    public string PreviousBuild => Microsoft.Maui.ApplicationModel.VersionTracking.PreviousBuild;

    public string PreviousVersion => Microsoft.Maui.ApplicationModel.VersionTracking.PreviousVersion;

    public IEnumerable<string> BuildHistory => Microsoft.Maui.ApplicationModel.VersionTracking.BuildHistory;

    public IEnumerable<string> VersionHistory => Microsoft.Maui.ApplicationModel.VersionTracking.VersionHistory;

    /// <summary>
    /// Records the current version and build in the history that the other members read.
    /// </summary>
    public void Track()
    {
        Microsoft.Maui.ApplicationModel.VersionTracking.Track();
    }
}
