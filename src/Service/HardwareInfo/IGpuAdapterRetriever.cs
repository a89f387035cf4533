/*
 * Produces the joined GPU adapter list, cancellably, and answers by adapter LUID whether
 * flip-model presentation is supported.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.HardwareInfo;

namespace Google.Play.Games.Service.HardwareInfo
{
    public interface IGpuAdapterRetriever
    {
        Task<IList<GpuAdapter>> GetAsync(CancellationToken cancellationToken);

        bool GetDxgiFlipModelSupported(long luid);
    }
}
