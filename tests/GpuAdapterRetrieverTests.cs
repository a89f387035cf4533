/*
 * Tests how the GPU adapter retriever joins the DXGI adapters with the Vulkan devices of a test
 * machine, marks fallbacks, hands its list to the driver observer and records events. The first
 * test feeds a whole description. The other two swap in DxgiAnswers, which cuts the DXGI answer
 * short to force a mismatch with the Vulkan devices, and check the single retry and the failure
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.HardwareInfo;
using Google.Play.Games.Metrics;
using Google.Play.Games.Service.HardwareInfo;
using Stubs;
using Xunit;
using static Google.Hpe.HardwareInfo.GpuAdapter;

namespace HardwareAssessor.Tests
{
    public class GpuAdapterRetrieverTests
    {
        [Fact]
        public async Task JoinsDxgiAdaptersWithVulkanDevices()
        {
            // Four DXGI adapters meet three Vulkan devices: 70246 repeats the NVIDIA name with no
            // vendor, 70999 has no Vulkan device, and llvmpipe has LUID 0.
            var machine = new TestMachine(@"{""dxgiAdapters"": [
                {""name"": ""NVIDIA GeForce GTX 1660 SUPER"", ""luid"": 70245, ""vendorId"": 4318, ""driverVersion"": ""31.0.15.3623""},
                {""name"": ""Intel(R) UHD Graphics 630"", ""luid"": 70512, ""vendorId"": 32902, ""driverVersion"": ""27.20.100.8935""},
                {""name"": ""NVIDIA GeForce GTX 1660 SUPER"", ""luid"": 70246, ""driverVersion"": ""31.0.15.3623""},
                {""name"": ""Microsoft Basic Render Driver"", ""luid"": 70999, ""driverVersion"": ""10.0.19041.1""}],
                ""vulkanDevices"": [{""deviceName"": ""NVIDIA GeForce GTX 1660 SUPER"", ""discrete"": true, ""uniqueIdentifier"": {""luid"": 70245}},
                {""deviceName"": ""Intel(R) UHD Graphics 630"", ""discrete"": false, ""uniqueIdentifier"": {""luid"": 70512}},
                {""deviceName"": ""llvmpipe"", ""discrete"": false, ""uniqueIdentifier"": {""luid"": 0}}]}");

            var adapters = await machine.GpuAdapterRetriever.GetAsync(CancellationToken.None);

            // The result is in DXGI order and omits both 70246 and the LUID 0 device.
            Assert.Equal(new long[] { 70245, 70512, 70999 }, adapters.Select(a => a.Luid));
            Assert.Equal(new[] { TriState.Yes, TriState.No, TriState.Yes }, adapters.Select(a => a.Discrete));
            // Only the non-discrete Intel adapter is expected as a NoRegistry fallback; the
            // adapter without a Vulkan device still counts as NotApplicable.
            Assert.Equal(new[] { GpuFallbackType.NotApplicable, GpuFallbackType.NoRegistry, GpuFallbackType.NotApplicable },
                adapters.Select(a => a.FallbackType));
            Assert.EndsWith("nexus.cab", adapters[0].NexusCabFile);
            Assert.Equal(new[] { true, false, false }, adapters.Select(a => a.SupportsVulkan));
            Assert.True(adapters[1].VulkanBlocklisted);
            // 70999 matched no Vulkan device, so it carries no device properties.
            Assert.Null(adapters[2].DeviceProperties);
            Assert.Same(adapters, machine.Observer.LastGpuAdapters);
            // Exactly one event is expected, the one for a missing Vulkan driver.
            Assert.Equal(new Enum[] { BattlestarEventCode.GpuRetrievalVulkanDriverNotFound },
                machine.Recorder.Events.Select(e => e.Code));
        }

        [Fact]
        public async Task RetriesOnceWhenAVulkanDeviceHasNoDxgiAdapter()
        {
            // The first DXGI call sees only 70245 while Vulkan still lists 70245 and 70512; the
            // retry gets every adapter.
            var dxgi = new DxgiAnswers(first: 1);
            var machine = new TestMachine(dxgiAdapterInfoProvider: dxgi);

            var adapters = await machine.GpuAdapterRetriever.GetAsync(CancellationToken.None);

            // The retriever first asks without forcing a refresh, then once more with it.
            Assert.Equal(new[] { false, true }, dxgi.Refreshes);
            Assert.Equal(new[] { GpuFallbackType.AfterRetrying, GpuFallbackType.NoRegistry },
                adapters.Select(a => a.FallbackType));
            Assert.Contains(machine.Recorder.Events, e => e.Code.Equals(BattlestarEventCode.GpuRetrievalMismatchResolved));
        }

        [Fact]
        public async Task ThrowsAndRecordsTheDetailsWhenTheRetryFailsToo()
        {
            // Both calls see only 70245, so the mismatch remains after the retry.
            var machine = new TestMachine(dxgiAdapterInfoProvider: new DxgiAnswers(first: 1, second: 1));

            // The system spec still completes, with no cards, while the adapter query throws.
            Assert.Empty((await machine.Module.GetSystemSpecAsync()).CardSpecs);
            await Assert.ThrowsAsync<InvalidOperationException>(() => machine.Module.GetGpuAdaptersAsync());

            var details = machine.Recorder.Events.Single(e => e.Code.Equals(BattlestarEventCode.GpuRetrievalFailure))
                .Details.GpuRetrievalDetails;
            Assert.Equal(new long[] { 70245 }, details.DxgiAdapters.Select(a => a.Luid));
            Assert.Equal(new long[] { 70245, 70512 }, details.VulkanDevices.Select(d => d.Luid));
            // A failed retrieval never reaches the observer.
            Assert.Null(machine.Observer.LastGpuAdapters);
        }

        /// <summary>
        /// DXGI answering with the first few adapters of the description, then with the next count.
        /// </summary>
        private sealed class DxgiAnswers : IDxgiAdapterInfoProvider
        {
            /// <summary>
            /// The queue holds only two counts, so a third call would make Dequeue throw
            /// InvalidOperationException.
            /// </summary>
            private readonly Queue<int> _counts;

            /// <summary>
            /// The default second count of int.MaxValue lets Take return every adapter.
            /// </summary>
            public DxgiAnswers(int first, int second = int.MaxValue) =>
                _counts = new Queue<int>(new[] { first, second });

            public List<bool> Refreshes { get; } = new List<bool>();

            public async Task<IList<DxgiAdapterInfo>> GetDxgiAdapterInfoAsync(bool forceRefresh,
                CancellationToken cancellationToken)
            {
                Refreshes.Add(forceRefresh);
                var all = await new DxgiAdapterInfoProvider().GetDxgiAdapterInfoAsync(forceRefresh, cancellationToken);
                return all.Take(_counts.Dequeue()).ToList();
            }

            /// <summary>
            /// Flip model support is always false here.
            /// </summary>
            public bool GetDxgiFlipModelSupported(long luid) => false;
        }
    }
}
