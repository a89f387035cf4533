using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.HardwareInfo;

namespace Google.Play.Games.Service.HardwareInfo
{
    /// <summary>
    /// Lists the adapters that DXGI enumerates.
    /// </summary>
    public interface IDxgiAdapterInfoProvider
    {
        /// <param name="forceRefresh">True to enumerate again rather than reuse an earlier
        /// enumeration.</param>
        Task<IList<DxgiAdapterInfo>> GetDxgiAdapterInfoAsync(bool forceRefresh,
            CancellationToken cancellationToken);

        /// <summary>
        /// Whether the adapter can present with the flip model.
        /// </summary>
        bool GetDxgiFlipModelSupported(long luid);
    }
}
