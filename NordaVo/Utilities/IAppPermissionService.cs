namespace NordaVo.Utilities
{
    /// <summary>
    /// Asks the person for the device permissions the uploads need.
    /// </summary>
    public interface IAppPermissionService
    {
        Task<bool> CheckCameraPermissionAsync();

        Task<bool> CheckStoragePermissionAsync();
    }
}
