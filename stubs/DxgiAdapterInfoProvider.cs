// Stand-in for DXGI: enumerates the adapters of the machine description ("dxgiAdapters") and
// answers whether each can present with the flip model.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.HardwareInfo;
using Google.Play.Games.Service.HardwareInfo;

namespace Stubs
{
    public sealed class DxgiAdapterInfoProvider : IDxgiAdapterInfoProvider
    {
        private record FlipModel(long Luid, bool FlipModelSupported);

        public Task<IList<DxgiAdapterInfo>> GetDxgiAdapterInfoAsync(bool forceRefresh,
            CancellationToken cancellationToken) =>
            Task.FromResult<IList<DxgiAdapterInfo>>(
                MachineDescription.ReadList<DxgiAdapterInfo>("dxgiAdapters"));

        public bool GetDxgiFlipModelSupported(long luid) =>
            MachineDescription.ReadList<FlipModel>("dxgiAdapters")
                .Any(adapter => adapter.Luid == luid && adapter.FlipModelSupported);
    }
}
