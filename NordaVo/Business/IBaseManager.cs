using NordaVo.Models;

namespace NordaVo.Business
{
    /// <summary>
    /// Contract that every manager shares: calling the agents' web services.
    /// </summary>
    public interface IBaseManager
    {
        Task<ServiceResponse<T>> InvokeWebService<T>(ServiceUrlInfo serviceUrlInfo, string uri, object request = null);
    }
}
