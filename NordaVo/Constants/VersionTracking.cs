/*
 * Exposes the static MAUI VersionTracking API through the IVersionTracking interface, so callers
 * can receive it as an instance. Every member forwards directly to the static class, and the
 * wrapper holds no state of its own.
 */
namespace NordaVo.ServerConstants;

public class VersionTracking : IVersionTracking
{
    public bool IsFirstLaunchEver => Microsoft.Maui.ApplicationModel.VersionTracking.IsFirstLaunchEver;

    public bool IsFirstLaunchForCurrentVersion => Microsoft.Maui.ApplicationModel.VersionTracking.IsFirstLaunchForCurrentVersion;

    public bool IsFirstLaunchForCurrentBuild => Microsoft.Maui.ApplicationModel.VersionTracking.IsFirstLaunchForCurrentBuild;

    public string CurrentBuild => Microsoft.Maui.ApplicationModel.VersionTracking.CurrentBuild;

    public string CurrentVersion => Microsoft.Maui.ApplicationModel.VersionTracking.CurrentVersion;

    public string PreviousBuild => Microsoft.Maui.ApplicationModel.VersionTracking.PreviousBuild;

    public string PreviousVersion => Microsoft.Maui.ApplicationModel.VersionTracking.PreviousVersion;

    /// <summary>
    /// ToList copies the history, so each read returns a new list that later tracking does not
    /// change.
    /// </summary>
    public IReadOnlyList<string> BuildHistory => Microsoft.Maui.ApplicationModel.VersionTracking.BuildHistory.ToList();

    public IReadOnlyList<string> VersionHistory => Microsoft.Maui.ApplicationModel.VersionTracking.VersionHistory.ToList();

    public string FirstInstalledVersion => Microsoft.Maui.ApplicationModel.VersionTracking.FirstInstalledVersion;

    public string FirstInstalledBuild => Microsoft.Maui.ApplicationModel.VersionTracking.FirstInstalledBuild;

    public bool IsFirstLaunchForVersion(string version) => Microsoft.Maui.ApplicationModel.VersionTracking.IsFirstLaunchForVersion(version);

    public bool IsFirstLaunchForBuild(string build) => Microsoft.Maui.ApplicationModel.VersionTracking.IsFirstLaunchForBuild(build);

    /// <summary>
    /// Records the current version and build in the platform's stored history, which the launch
    /// checks and history properties above read.
    /// </summary>
    public void Track()
    {
        Microsoft.Maui.ApplicationModel.VersionTracking.Track();
    }
}
