/*
 * Builds the list of GPU adapters by joining DXGI adapter records with Vulkan device properties on
 * their LUID, and adds driver-registry, blocklist and currentness data to each one. GetAsync
 * fetches both sources and tries the join. If that fails, it fetches both again, passing true
 * instead of false to the DXGI provider, and tries once more. If the second attempt also fails, it
 * records the raw data and throws; on success it hands the list to the driver observer before
 * returning it. DXGI adapters that have no Vulkan match are appended with default Vulkan fields.
 * Recorder events are optional and are skipped when no recorder module is injected.
 */
using Google.Hpe.HardwareInfo;
using Google.Hpe.Utils;
using Google.Play.Games.Metrics;
using Google.Play.Games.Service.Recorder.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Logger = Google.Play.Games.Logging.Logger;

namespace Google.Play.Games.Service.HardwareInfo.Impl
{
    /// <summary>
    /// Concrete service source to retrieve gpu adapter information.
    /// </summary>
    public sealed class GpuAdapterRetriever : IGpuAdapterRetriever
    {
        private static readonly Logger _log = Logger.ForEnclosingType();

        private readonly IDxgiAdapterInfoProvider _dxgiAdapterInfoProvider;
        private readonly IGpuDriverObserver _gpuDriverObserver;
        private readonly IGraphicsDriverBlockStrategy _graphicsDriverBlockStrategy;
        private readonly IGraphicsDriverCurrentnessStrategy _graphicsDriverCurrentnessStrategy;
        private readonly IVulkanDevicePropertiesProvider _vulkanDevicePropertiesProvider;
        private readonly IVulkanDriverInfoProvider _vulkanDriverInfoProvider;
        /// <summary>
        /// Null when no recorder module was injected, so every use is null-conditional or guarded
        /// first.
        /// </summary>
        private readonly IRecorderLogger _recorderLogger;

        /// <summary>
        /// Constructs an instance of <see cref="GpuAdapterRetriever"/>.
        /// </summary>
        /// <remarks>The public constructor for Unity injector.</remarks>
        public GpuAdapterRetriever(
            IDxgiAdapterInfoProvider dxgiAdapterInfoProvider,
            IVulkanDevicePropertiesProvider vulkanDevicePropertiesProvider,
            IGraphicsDriverCurrentnessStrategy graphicsDriverCurrentnessStrategy,
            IGraphicsDriverBlockStrategy graphicsDriverBlockStrategy,
            IVulkanDriverInfoProvider vulkanDriverInfoProvider,
            IGpuDriverObserver gpuDriverObserver,
            IRecorderModule recorderModule = null)
        {
            _dxgiAdapterInfoProvider = Require.NotNull(dxgiAdapterInfoProvider);
            _vulkanDevicePropertiesProvider = Require.NotNull(vulkanDevicePropertiesProvider);
            _graphicsDriverCurrentnessStrategy = Require.NotNull(graphicsDriverCurrentnessStrategy);
            _graphicsDriverBlockStrategy = Require.NotNull(graphicsDriverBlockStrategy);
            _vulkanDriverInfoProvider = Require.NotNull(vulkanDriverInfoProvider);
            _gpuDriverObserver = Require.NotNull(gpuDriverObserver);
            // The recorder module is optional; without it the recorder logger stays null and only
            // the plain logger reports problems.
            _recorderLogger = recorderModule?.GlobalRecorderLogger;
        }

        /// <summary>
        /// Makes at most two construction attempts, re-fetching both sources before the second, and
        /// throws InvalidOperationException if both fail.
        /// </summary>
        async Task<IList<GpuAdapter>> IGpuAdapterRetriever.GetAsync(CancellationToken cancellationToken)
        {
            _log.Debug($"Getting GPU adapters information.");

            // Fetch raw data
            var adapters = await _dxgiAdapterInfoProvider.GetDxgiAdapterInfoAsync(false, cancellationToken);
            var vulkanResults = await _vulkanDevicePropertiesProvider.GetVulkanDevicePropertiesAsync(cancellationToken);
            // Materialized once so this snapshot can be enumerated several times, both for
            // construction and for failure logging.
            var vulkanDeviceProperties = vulkanResults.ToArray();

            // Attempt to construct adapters
            bool success = TryConstructGpuAdapters(adapters, vulkanDeviceProperties, false, out var gpuAdapters);
            if (!success)
            {
                _log.Info($"GPU retrieval mismatch/failure detected. Retrying...");
                adapters = await _dxgiAdapterInfoProvider.GetDxgiAdapterInfoAsync(true, cancellationToken);
                // The retry re-reads Vulkan too, so both sides of the LUID join reflect the same
                // later moment.
                vulkanDeviceProperties = (await _vulkanDevicePropertiesProvider.GetVulkanDevicePropertiesAsync(cancellationToken)).ToArray();

                // Passing true makes matched adapters that have a registry entry report
                // AfterRetrying instead of NotApplicable.
                success = TryConstructGpuAdapters(adapters, vulkanDeviceProperties, true, out gpuAdapters);
                if (success)
                {
                    _log.Info($"GPU retrieval mismatch/failure resolved on retry.");
                    // Recorded only when the first attempt failed and the second succeeded.
                    _recorderLogger?.LogInstantEvent(BattlestarEventCode.GpuRetrievalMismatchResolved);
                }
                else
                {
                    _log.Warn($"GPU retrieval mismatch/failure persisted after retry.");
                }
            }

            // Still false only after both attempts failed; the details logged below describe the
            // second fetch.
            if (!success)
            {
                // Unexpected failure construction GpuAdapters, log and throw an exception.
                _log.Error("Failed to construct GPU adapters due to mismatch/failure. Driver probably got reinstalled.");
                LogGpuRetrievalFailureDetails(adapters, vulkanDeviceProperties);
                throw new InvalidOperationException("Failed to construct GPU adapters due to mismatch/failure. Driver probably got reinstalled.");
            }

            // The observer is notified only on success, before the caller gets the list.
            _gpuDriverObserver.UpdateGpuDriversData(gpuAdapters);
            return gpuAdapters;
        }

        /// <summary>
        /// Exit point for constructing <see cref="GpuAdapter"/> objects.
        /// </summary>
        /// <param name="adapters">List of adapters</param>
        /// <param name="vulkanDeviceProperties">List of Vulkan properties</param>
        /// <param name="retryAttempted">True if it need to do a retry.</param>
        /// <param name="gpuAdapters">The constructed adapters</param>
        /// <returns>
        /// Returns true if the construction is successful from all sources, false if device id/driver versions mismatch or Vulkan driver does not report GPU.
        /// If returned false, it requires a retry.
        /// </returns>
        private bool TryConstructGpuAdapters(
            IList<DxgiAdapterInfo> adapters,
            VulkanDeviceProperties[] vulkanDeviceProperties,
            bool retryAttempted,
            out List<GpuAdapter> gpuAdapters)
        {
            // Assigned first so the out parameter is set even on the early false returns; a
            // partial list is never returned by GetAsync.
            gpuAdapters = new List<GpuAdapter>();

            // Vulkan entries with a LUID of 0 are left out of the join entirely, so they neither
            // fail the attempt nor produce an adapter.
            var groupedDevices = vulkanDeviceProperties.Where(props => props.UniqueIdentifier.Luid != 0).GroupBy(props => props.UniqueIdentifier.Luid).ToList();
            foreach (var luidGroup in groupedDevices)
            {
                // Duplicates only produce a warning; which entry survives is decided by the
                // dictionary step below.
                if (luidGroup.Count() > 1)
                {
                    _log.Warn($"Duplicate Vulkan device entries found for LUID {luidGroup.Key}.", $"Count: {luidGroup.Count()}. Choosing first entry.");
                }
            }

            Dictionary<long, VulkanDeviceProperties> devicesByLuid = null;
            try
            {
                // Each LUID group keeps the entry that sorts first by DriverVersion. For example,
                // two entries for one LUID with versions 7 and 3 keep the one with 3. Any
                // exception here fails the attempt, which makes GetAsync retry.
                devicesByLuid = groupedDevices.ToDictionary(g => g.Key, g => g.OrderBy(v => v.DriverVersion).First());
            }
            catch (Exception ex)
            {
                _log.Warn($"Failed to group Vulkan devices by LUID: {ex.Message}");
                return false;
            }

            // Fetched once per attempt and matched below against the DXGI driver version, not the
            // Vulkan one.
            var vulkanDriverInfos = _vulkanDriverInfoProvider.GetVulkanDriverInfos();

            var processedGpuNames = new List<string>();
            bool hasNonDiscreteGpu = false;

            // Vulkan-matched adapters are added before any DXGI-only ones, so they appear first in
            // the result.
            foreach (var (luid, deviceProps) in devicesByLuid)
            {
                // A Vulkan LUID with no DXGI adapter fails the whole attempt rather than being
                // skipped. If several DXGI entries share the LUID, the first one is used.
                var dxgiAdapter = adapters.FirstOrDefault(adapter => adapter.Luid == luid);
                if (dxgiAdapter == null)
                {
                    _log.Warn($"No DXGIAdapter found for Vulkan LUID {luid}. Triggering retry.");
                    return false;
                }

                // A name mismatch is only logged; the adapter still uses the DXGI name.
                if (dxgiAdapter.Name != deviceProps.DeviceName)
                {
                    _log.Warn($"Mismatch between Vulkan DeviceName: {deviceProps.DeviceName}", $"and DXGI adapter Name: {dxgiAdapter.Name} for adapter with LUID {luid}.");
                }

                var driverInfo = vulkanDriverInfos.FirstOrDefault(info => info.DriverVersion == dxgiAdapter.DriverVersion);

                string cabFilePath = null;
                // With no registry entry, NexusCabFile stays null and FallbackType is NoRegistry,
                // whether or not this is a retry.
                if (driverInfo == null)
                {
                    _log.Warn($"No driver registry entry found for driver version {dxgiAdapter.DriverVersion}", $"of {dxgiAdapter.Name}. Bypassing registry check.");
                    _recorderLogger?.LogInstantEvent(BattlestarEventCode.GpuRetrievalVulkanDriverNotFound);
                }
                else
                {
                    cabFilePath = driverInfo.CabFilePath;
                    // An empty path is only warned about and is still stored on the adapter.
                    if (string.IsNullOrEmpty(cabFilePath))
                    {
                        _log.Warn($"Nexus cab file path is empty for driver version {dxgiAdapter.DriverVersion}.");
                    }
                }

                // Recorded so the DXGI-only pass can skip other DXGI entries that share this name.
                processedGpuNames.Add(dxgiAdapter.Name);
                // Becomes true once any matched Vulkan device is non-discrete and never resets;
                // the DXGI-only adapters below read it.
                hasNonDiscreteGpu = hasNonDiscreteGpu || !deviceProps.Discrete;
                // FallbackType example: a registry entry found on the first attempt gives
                // NotApplicable, found on the retry gives AfterRetrying, and not found gives
                // NoRegistry.
                gpuAdapters.Add(new GpuAdapter()
                {
                    Name = dxgiAdapter.Name,
                    Luid = dxgiAdapter.Luid,
                    DeviceId = dxgiAdapter.DeviceId,
                    DeviceProperties = deviceProps,
                    VendorId = dxgiAdapter.VendorId,
                    Vendor = dxgiAdapter.Vendor,
                    DedicatedSystemMemory = dxgiAdapter.DedicatedSystemMemory,
                    DedicatedVideoMemory = dxgiAdapter.DedicatedVideoMemory,
                    Software = dxgiAdapter.Software,
                    Uma = dxgiAdapter.Uma,
                    DriverVersion = dxgiAdapter.DriverVersion,
                    Discrete = deviceProps.Discrete ? TriState.Yes : TriState.No,
                    Preferred = deviceProps.Preferred ? TriState.Yes : TriState.No,
                    GuestAngleSupported = deviceProps.GuestAngleSupported,
                    VulkanBlocklisted = _graphicsDriverBlockStrategy.IsDeviceDriverBlocklisted(deviceProps, dxgiAdapter),
                    GuestCompressionSupportedForNexus = deviceProps.GuestCompressionSupportedForNexus,
                    DriverCurrentness = _graphicsDriverCurrentnessStrategy.GetDriverCurrentnessStatus(dxgiAdapter),
                    OutputCount = dxgiAdapter.OutputCount,
                    NexusCabFile = cabFilePath,
                    FallbackType = driverInfo == null
                        ? GpuAdapter.GpuFallbackType.NoRegistry
                        : (retryAttempted
                            ? GpuAdapter.GpuFallbackType.AfterRetrying
                            : GpuAdapter.GpuFallbackType.NotApplicable)
                });
            }

            // Handle GPUs reported by DXGI but not Vulkan
            foreach (var dxgiAdapter in adapters)
            {
                // Skips adapters whose LUID was already added, and any whose name matches a
                // Vulkan-matched adapter. For example, if DXGI lists one name under LUIDs 1 and 2
                // and Vulkan reports only LUID 1, LUID 2 is dropped.
                if (gpuAdapters.Any(added => added.Luid == dxgiAdapter.Luid)) continue;
                if (processedGpuNames.Contains(dxgiAdapter.Name)) continue; // check since Nvidia GPUs report multiple times in DXGI

                // Vulkan-only flags default to false and NexusCabFile is left unset. Discrete and
                // Preferred are Yes when any matched Vulkan device was non-discrete, and Unknown
                // otherwise.
                gpuAdapters.Add(new GpuAdapter()
                {
                    Name = dxgiAdapter.Name,
                    Luid = dxgiAdapter.Luid,
                    DeviceId = dxgiAdapter.DeviceId,
                    DeviceProperties = null,  // No Vulkan properties
                    VendorId = dxgiAdapter.VendorId,
                    Vendor = dxgiAdapter.Vendor,
                    DedicatedSystemMemory = dxgiAdapter.DedicatedSystemMemory,
                    DedicatedVideoMemory = dxgiAdapter.DedicatedVideoMemory,
                    Software = dxgiAdapter.Software,
                    Uma = dxgiAdapter.Uma,
                    DriverVersion = dxgiAdapter.DriverVersion,
                    Discrete = hasNonDiscreteGpu ? TriState.Yes : TriState.Unknown,
                    Preferred = hasNonDiscreteGpu ? TriState.Yes : TriState.Unknown,
                    GuestAngleSupported = false,
                    VulkanBlocklisted = false,
                    GuestCompressionSupportedForNexus = false,
                    DriverCurrentness = _graphicsDriverCurrentnessStrategy.GetDriverCurrentnessStatus(dxgiAdapter),
                    OutputCount = dxgiAdapter.OutputCount,
                    FallbackType = GpuAdapter.GpuFallbackType.NotApplicable,
                });
            }

            // Returns true even when both sources yield no adapters, so an empty list counts as
            // success.
            return true;
        }

        /// <summary>
        /// Delegates straight to the DXGI provider; no construction or retry is involved.
        /// </summary>
        bool IGpuAdapterRetriever.GetDxgiFlipModelSupported(long luid)
        {
            return _dxgiAdapterInfoProvider.GetDxgiFlipModelSupported(luid);
        }

        private void LogGpuRetrievalFailureDetails(IEnumerable<DxgiAdapterInfo> dxgiAdapters, IEnumerable<VulkanDeviceProperties> vulkanDevices)
        {
            // These details go only to the recorder, so without one the failure leaves just the
            // plain log lines.
            if (_recorderLogger == null) return;

            var details = new GpuRetrievalDetails();
            // Includes every DXGI adapter and every Vulkan device as fetched, including LUID-0 and
            // duplicate Vulkan entries that the join ignored.
            details.DxgiAdapters.Add(dxgiAdapters.Select(adapter => new GpuRetrievalDetails.Types.DxgiAdapter
            {
                Name = adapter.Name,
                Luid = adapter.Luid,
                DeviceId = adapter.DeviceId,
                VendorId = adapter.VendorId,
                DriverVersion = adapter.DriverVersion
            }));

            details.VulkanDevices.Add(vulkanDevices.Select(device => new GpuRetrievalDetails.Types.VulkanDevice
            {
                Name = device.DeviceName,
                Luid = device.UniqueIdentifier.Luid,
                DriverVersion = device.DriverVersion,
                Discrete = device.Discrete,
                DeviceId = device.DeviceId,
                VendorId = device.VendorId
            }));

            _recorderLogger.LogInstantEvent(
                BattlestarEventCode.GpuRetrievalFailure,
                new RecordDetails { GpuRetrievalDetails = details });
        }
    }
}
