/*
 * Collects hardware and system details such as CPU, memory, GPU adapters, disks, operating system,
 * BIOS, page file and Vulkan support, and caches each result in the process-wide MemoryCache under
 * a fixed string key. Each public getter defines a local retrieval function and passes it, with
 * its key and an expiration, to GetHardwareInfoTaskAsync. That method stores a Lazy<Task<T>> with
 * AddOrGetExisting, so concurrent callers share one retrieval and each caller's token cancels only
 * its own wait. CPU and disk reads try a native provider first and fall back to WMI.
 * GetSystemSpecAsync starts many of the other getters and combines their results, and enabling or
 * disabling the automatic page file evicts the page-file-related entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.HardwareInfo;
using Google.Hpe.HardwareInfo.Vulkan;
using Google.Hpe.Metrics.SysEventCode;
using Google.Hpe.Utils;
using Google.Hpe.Utils.Timing;
using Google.Play.Games.Logging;
using Google.Play.Games.Service.BattlestarEnvironment.API;
using Google.Play.Games.Service.HardwareInfo.API;
using Google.Play.Games.Service.Recorder.API;
using OperatingSystem = Google.Hpe.HardwareInfo.OperatingSystem;

namespace Google.Play.Games.Service.HardwareInfo.Impl
{
    /// <summary>
    /// A Hardware Info module scope that captures and caches various information about the current system
    /// on which this application is running.
    /// </summary>
    public sealed class HardwareInfoModuleScope : IHardwareInfoModule
    {
        /// <summary>
        /// These keys are public constants because SetAutomaticManagedPageFileAsync must evict
        /// exactly the entries the getters store under them; renaming one here changes both the
        /// stored key and the eviction.
        /// </summary>
        public const string PageFileStateKey = "pageFileState";
        public const string ComputerSystemKey = "computerSystem";
        public const string PageFileSettingEntriesKey = "pageFileSettingEntries";

        private static readonly Logger _log = Logger.ForEnclosingType();

        private readonly IHardwareInfoDelegates _hardwareInfoDelegates;
        private readonly IRecorderModule _recorderModule;
        private readonly ICpuInfoNativeProvider _cpuInfoNativeProvider;
        private readonly IDiskInfoNativeProvider _diskInfoNativeProvider;

        private readonly IClock _clock;
        private readonly ObjectCache _cache;
        private readonly IGpuAdapterRetriever _gpuAdapterRetriever;
        private readonly IVulkanDevicePropertiesProvider _vulkanDevicePropertiesProvider;
        private readonly IBattlestarEnvironment _battlestarEnvironment;
        private readonly IPageFileWmiProvider _pageFileWmiProvider;

        /// <summary>
        /// CPU info is kept per instance rather than in the MemoryCache, and the Lazy runs
        /// GetCpuInfoInternal at most once, so a null result is also kept for the life of the
        /// instance.
        /// </summary>
        private readonly Lazy<CpuEntry> _nativeCpuInfo;

        // cache for one day using sliding might cause the cached values to last for a long time
        private static readonly TimeSpan _defaultExpirationTimeSpan = TimeSpan.FromMinutes(5);


        public HardwareInfoModuleScope(
            IClock clock,
            IVulkanDevicePropertiesProvider vulkanDevicePropertiesProvider,
            IGpuAdapterRetriever gpuAdapterRetriever,
            IHardwareInfoDelegates hardwareInfoDelegates,
            IRecorderModule recorderModule,
            ICpuInfoNativeProvider cpuInfoNativeProvider,
            IDiskInfoNativeProvider diskInfoNativeProvider,
            IBattlestarEnvironment battlestarEnvironment,
            IPageFileWmiProvider pageFileWmiProvider)
        {
            _clock = Require.NotNull(clock);
            // MemoryCache.Default is shared by the whole process, so every instance of this class
            // reads and writes the same keys and sees the same cached tasks.
            _cache = MemoryCache.Default;
            _vulkanDevicePropertiesProvider = Require.NotNull(vulkanDevicePropertiesProvider);
            _gpuAdapterRetriever = Require.NotNull(gpuAdapterRetriever);

            _hardwareInfoDelegates = Require.NotNull(hardwareInfoDelegates);
            _recorderModule = Require.NotNull(recorderModule);
            _cpuInfoNativeProvider = Require.NotNull(cpuInfoNativeProvider);
            _diskInfoNativeProvider = Require.NotNull(diskInfoNativeProvider);

            
            _battlestarEnvironment = Require.NotNull(battlestarEnvironment);

            _pageFileWmiProvider = Require.NotNull(pageFileWmiProvider);

            // Nothing native runs in the constructor; the first GetCpuInfo or GetSystemSpecAsync
            // retrieval triggers the native CPU query.
            _nativeCpuInfo = new Lazy<CpuEntry>(GetCpuInfoInternal);
        }

        /// <inheritdoc />
        public CpuEntry GetCpuInfo()
        {
            // This can be null when both the native and the WMI read failed, and callers such as
            // GetSystemSpecAsync substitute an empty CpuEntry. The first call blocks the calling
            // thread for the whole native and WMI read.
            return _nativeCpuInfo.Value;
        }

        /// <inheritdoc />
        public Task<IReadOnlyCollection<MemoryEntry>> GetMemoryEntriesAsync(CancellationToken token)
        {
            const string key = "memoryEntries";

            Task<IReadOnlyCollection<MemoryEntry>> RetrieveMemoryEntriesAsync(CancellationToken ct)
            {
                // ct is None here, as the shared retrieval serves every caller, so the query is
                // never skipped; once the WMI query is running it is not interrupted either.
                return Task.Run(() => Retriever
                    .GetMemoryEntriesFromWmi()
                    .ToReadOnlyCollection(),
                    ct);
            }

            // With infinite expiration, memory entries are read once per process and stay cached
            // until something removes the key. This includes a faulted task.
            return GetHardwareInfoTaskAsync(key, RetrieveMemoryEntriesAsync, ObjectCache.InfiniteAbsoluteExpiration, token);
        }

        /// <inheritdoc />
        public Task<IReadOnlyCollection<GpuAdapter>> GetGpuAdaptersAsync(CancellationToken token)
        {
            const string key = "gpuAdapters";

            Task<IReadOnlyCollection<GpuAdapter>> RetrieveGpuAdaptersAsync(CancellationToken ct)
            {
                // ct is always None here, because GetHardwareInfoTaskAsync starts every shared
                // retrieval without a caller token.
                return Task.Run(async () => (await _gpuAdapterRetriever.GetAsync(ct)).ToReadOnlyCollection(), ct);
            }

            // The expiration is computed on every call, but it takes effect only when this call is
            // the one that adds the entry.
            return GetHardwareInfoTaskAsync(key, RetrieveGpuAdaptersAsync, _clock.Now + _defaultExpirationTimeSpan, token);
        }

        /// <inheritdoc />
        public Task<bool> GetDxgiFlipModelSupportedAsync(long luid, CancellationToken token)
        {
            // Including the LUID gives each adapter its own cache entry. For example, a luid of 5
            // is stored under "flipPresentModel_5", separate from every other adapter.
            var key = $"flipPresentModel_{luid}";

            Task<bool> RetrieveDxgiFlipModelSupportedAsync(CancellationToken ct)
            {
                return Task.Run(() => _gpuAdapterRetriever.GetDxgiFlipModelSupported(luid), ct);
            }

            return GetHardwareInfoTaskAsync(key, RetrieveDxgiFlipModelSupportedAsync, _clock.Now + _defaultExpirationTimeSpan, token);
        }

        /// <inheritdoc />
        public Task<OperatingSystem> GetOperatingSystemAsync(CancellationToken token)
        {
            const string key = "operatingSystem";

            Task<OperatingSystem> RetrieveOperatingSystemAsync(CancellationToken ct)
            {
                return Task.Run(Retriever.GetOperatingSystem, ct);
            }

            return GetHardwareInfoTaskAsync(key, RetrieveOperatingSystemAsync, ObjectCache.InfiniteAbsoluteExpiration, token);
        }

        /// <inheritdoc />
        public Task<int> GetRamSizeMbAsync(CancellationToken token)
        {
            const string key = "ramSizeMb";

            Task<int> RetrieveRamSizeMbAsync(CancellationToken ct)
            {
                return Task.Run(Retriever.GetRamSizeMb, ct);
            }

            return GetHardwareInfoTaskAsync(key, RetrieveRamSizeMbAsync, ObjectCache.InfiniteAbsoluteExpiration, token);
        }

        /// <inheritdoc />
        public Task<IncompatibleSoftware> GetIncompatibleSoftwareAsync(CancellationToken token)
        {
            const string key = "incompatibleSoftware";

            Task<IncompatibleSoftware> RetrieveIncompatibleSoftwareAsync(CancellationToken ct)
            {
                return Task.Run(Retriever.GetIncompatibleSoftware, ct);
            }

            return GetHardwareInfoTaskAsync(key, RetrieveIncompatibleSoftwareAsync, _clock.Now + _defaultExpirationTimeSpan, token);
        }

        /// <inheritdoc />
        public Task<TriState> GetIsWhpxPresentAsync(CancellationToken token)
        {
            const string key = "isWhpxPresent";

            Task<TriState> RetrieveIsWhpxPresentAsync(CancellationToken ct)
            {
                return Task.Run(Retriever.IsWhpxPresent, ct);
            }

            return GetHardwareInfoTaskAsync(key, RetrieveIsWhpxPresentAsync, ObjectCache.InfiniteAbsoluteExpiration, token);
        }

        /// <inheritdoc />
        public Task<PageFileState> GetPageFileStateAsync(CancellationToken token)
        {
            Task<PageFileState> RetrievePageFileStateAsync(CancellationToken ct)
            {
                return Task.Run(Retriever.GetPageFileState, ct);
            }

            return GetHardwareInfoTaskAsync(PageFileStateKey, RetrievePageFileStateAsync, _clock.Now + _defaultExpirationTimeSpan, token);
        }

        /// <inheritdoc />
        public Task<bool> SetAutomaticManagedPageFileAsync(bool enable, CancellationToken token)
        {
            // This operation is never cached. The token only stops the work if it is cancelled
            // before Task.Run starts the delegate.
            return Task.Run(() =>
            {
                try
                {
                    var result = _pageFileWmiProvider.SetAutomaticManagedPageFile(enable);
                    if (result)
                    {
                        // These entries describe page file state, so they are evicted only after a
                        // successful change; the next read then queries the system again instead
                        // of returning the value cached before the change.
                        _cache.Remove(PageFileStateKey);
                        _cache.Remove(ComputerSystemKey);
                        // The three removals are independent. A caller reading between them can
                        // briefly see an old value for a key that has not yet been removed.
                        _cache.Remove(PageFileSettingEntriesKey);
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    // Any exception is turned into false and the cache is left unchanged, so
                    // callers cannot tell a WMI failure from a refused change.
                    _log.Warn($"Failed to set automatic managed page file: {ex.Message}");
                    return false;
                }
            }, token);
        }


        /// <inheritdoc />
        public Task<VulkanSupport> GetVulkanSupportAsync(CancellationToken token)
        {
            const string key = "vulkanSupport";
            // Adapters are requested through the cached getter, so this shares the gpuAdapters
            // entry. The call is made even when vulkanSupport is already cached, which then costs
            // only a cache lookup.
            var gpuAdaptersTask = GetGpuAdaptersAsync(CancellationToken.None);
            
            async Task<VulkanSupport> RetrieveVulkanSupportAsync(CancellationToken ct)
            {
                // If the adapter retrieval faulted, this await rethrows, and the vulkanSupport
                // task faults and stays cached until it expires.
                IReadOnlyCollection<GpuAdapter> gpu = await gpuAdaptersTask;
                return Vulkan.VerifyPhysicalDeviceSupport(gpu);
            }

            return GetHardwareInfoTaskAsync(key, RetrieveVulkanSupportAsync, _clock.Now + _defaultExpirationTimeSpan, token);
        }

        public Task<SystemSpec> GetSystemSpecAsync(CancellationToken token = default)
        {
            const string key = "systemSpec";

            // All sub-tasks are started before the systemSpec lookup so they run in parallel, each
            // through its own cache entry. They start even when systemSpec is already cached,
            // where they mostly return existing tasks.
            var operatingSystemTask = GetOperatingSystemAsync(CancellationToken.None);
            var computerSystemTask = GetComputerSystemAsync(CancellationToken.None);
            var diskEntriesTask = GetDiskEntriesAsync(CancellationToken.None);
            var diskVolumeEntriesTask = GetDiskVolumeEntriesAsync(CancellationToken.None);
            // Only the GPU read is wrapped, so a failure there produces an empty adapter list in
            // the spec. A fault in any other sub-getter faults the whole systemSpec task.
            var gpuAdaptersTask = Task.Run(async () =>
            {
                try
                {
                    return await GetGpuAdaptersAsync(CancellationToken.None);
                }
                catch (Exception ex)
                {
                    _log.Error($"could not fetch gpu adapters: {ex:full}");
                    return Array.Empty<GpuAdapter>();
                }
            }, CancellationToken.None);
            var motherboardTask = GetMotherboardEntryAsync(CancellationToken.None);
            var biosEntryTask = GetBiosEntryAsync(CancellationToken.None);
            var biosTypeTask = GetBiosTypeAsync(CancellationToken.None);
            var ramSizeMbTask = GetRamSizeMbAsync(CancellationToken.None);
            var isWhpxPresentTask = GetIsWhpxPresentAsync(CancellationToken.None);

            async Task<SystemSpec> RetrieveSystemSpecAsync(CancellationToken ct)
            {
                var os = await operatingSystemTask.ConfigureAwait(false);
                var computerSystem = await computerSystemTask.ConfigureAwait(false);
                // The CPU info is read synchronously inside the retrieval. If it has not been
                // computed yet, the native call runs on whatever thread resumes this method.
                var cpu = GetCpuInfo() ?? new CpuEntry();

                // Drive letters are not cached on their own. They are read when the spec is built
                // and then live inside the cached spec for five minutes.
                var userAppDataFolderDriveLetter = _battlestarEnvironment.UserAppDataFolderDriveLetter;
                var installFolderDriveLetter = _battlestarEnvironment.InstallFolderDriveLetter;

                var diskEntries = await diskEntriesTask.ConfigureAwait(false);
                var diskVolumeEntries = await diskVolumeEntriesTask.ConfigureAwait(false);
                var gpuAdapters = await gpuAdaptersTask.ConfigureAwait(false);

                var motherboard = await motherboardTask.ConfigureAwait(false);
                var bios = await biosEntryTask.ConfigureAwait(false);
                var biosType = await biosTypeTask.ConfigureAwait(false);

                var ramSizeMb = await ramSizeMbTask.ConfigureAwait(false);
                var isWhpxPresent = await isWhpxPresentTask.ConfigureAwait(false);

                // The awaits above happen in a fixed order, but since every task was already
                // started, the total wait is roughly that of the slowest one.
                return Retriever.GetSystemSpec(
                    os,
                    computerSystem,
                    cpu,
                    userAppDataFolderDriveLetter,
                    installFolderDriveLetter,
                    diskEntries,
                    diskVolumeEntries,
                    gpuAdapters,
                    motherboard,
                    bios,
                    biosType,
                    ramSizeMb,
                    isWhpxPresent);
            }

            return GetHardwareInfoTaskAsync(
                key,
                RetrieveSystemSpecAsync,
                _clock.Now + _defaultExpirationTimeSpan,
                token);
        }

        /// <inheritdoc />
        public Task<VulkanGpuIdentifier> GetBestRenderingGpuAsync(CancellationToken token)
        {
            const string key = "bestRenderingGpu";

            Task<VulkanGpuIdentifier> RetrieveBestRenderingGpuAsync(CancellationToken ct)
            {
                // This call is not wrapped in Task.Run, so any synchronous part of the provider
                // runs on the thread that first resolves the Lazy for this key.
                return _vulkanDevicePropertiesProvider.GetBestRenderingGpuAsync(ct);
            }

            return GetHardwareInfoTaskAsync(key, RetrieveBestRenderingGpuAsync,
                _clock.Now + _defaultExpirationTimeSpan, token);
        }

        public Task<IReadOnlyCollection<DiskEntry>> GetDiskEntriesAsync(CancellationToken token)
        {
            const string key = "diskEntries";

            Task<IReadOnlyCollection<DiskEntry>> RetrieveDiskEntriesAsync(CancellationToken ct)
            {
                // Disk entries never expire. Because GetDiskInfoInternal returns an empty array
                // instead of throwing, an empty list can stay cached for the whole process.
                return Task.Run(GetDiskInfoInternal, ct);
            }

            return GetHardwareInfoTaskAsync(key, RetrieveDiskEntriesAsync, ObjectCache.InfiniteAbsoluteExpiration, token);
        }

        public string GetInstallFolderDriveLetter()
        {
            return _battlestarEnvironment.InstallFolderDriveLetter;
        }

        public string GetUserAppDataFolderDriveLetter()
        {
            return _battlestarEnvironment.UserAppDataFolderDriveLetter;
        }

        public Task<MotherboardEntry?> GetMotherboardEntryAsync(CancellationToken token)
        {
            const string key = "motherboardEntry";

            Task<MotherboardEntry?> RetrieveMotherboardEntryAsync(CancellationToken ct)
            {
                return Task.Run(() =>
                {
                    // The success flag is discarded, and whatever the out parameter holds is
                    // cached without expiry, even when the lookup did not succeed.
                    _ = Retriever.TryGetMotherboardEntryFromWmi(out var motherboardEntry);
                    return motherboardEntry;
                }, ct);
            }

            return GetHardwareInfoTaskAsync(key, RetrieveMotherboardEntryAsync,
                ObjectCache.InfiniteAbsoluteExpiration, token);
        }

        public Task<BiosType> GetBiosTypeAsync(CancellationToken token)
        {
            const string key = "biosType";

            Task<BiosType> RetrieveBiosTypeAsync(CancellationToken ct)
            {
                return Task.Run(Retriever.GetBiosType, ct);
            }

            return GetHardwareInfoTaskAsync(key, RetrieveBiosTypeAsync, ObjectCache.InfiniteAbsoluteExpiration, token);
        }

        public Task<BiosEntry?> GetBiosEntryAsync(CancellationToken token)
        {
            const string key = "biosEntry";

            Task<BiosEntry?> RetrieveBiosEntryAsync(CancellationToken ct)
            {
                return Task.Run(Retriever.GetBiosEntryFromWmi, ct);
            }

            return GetHardwareInfoTaskAsync(key, RetrieveBiosEntryAsync, ObjectCache.InfiniteAbsoluteExpiration, token);
        }

        public Task<ComputerSystem?> GetComputerSystemAsync(CancellationToken token)
        {
            // The key is the shared constant so the page-file update can evict this entry; the
            // next call then reads the computer system from WMI again.
            const string key = ComputerSystemKey;

            Task<ComputerSystem?> RetrieveComputerSystemAsync(CancellationToken ct)
            {
                return Task.Run(Retriever.GetComputerSystemEntryFromWmi, ct);
            }

            return GetHardwareInfoTaskAsync(
                key,
                RetrieveComputerSystemAsync,
                ObjectCache.InfiniteAbsoluteExpiration,
                token);
        }

        public Task<IReadOnlyCollection<AudioDeviceEntry>> GetAudioDeviceEntriesAsync(CancellationToken token)
        {
            const string key = "audioDeviceEntries";

            Task<IReadOnlyCollection<AudioDeviceEntry>> RetrieveAudioDeviceEntriesAsync(CancellationToken ct)
            {
                return Task.Run(() => Retriever.GetAudioEntryFromWmi().ToReadOnlyCollection(), ct);
            }

            return GetHardwareInfoTaskAsync(
                key,
                RetrieveAudioDeviceEntriesAsync,
                _clock.Now + _defaultExpirationTimeSpan,
                token);
        }

        public Task<IReadOnlyCollection<PageFileSettingEntry>> GetPageFileSettingEntriesAsync(CancellationToken token)
        {
            // This key is shared with the eviction in SetAutomaticManagedPageFileAsync for the
            // same reason, so it must stay equal to PageFileSettingEntriesKey.
            const string key = PageFileSettingEntriesKey;

            Task<IReadOnlyCollection<PageFileSettingEntry>> RetrievePageFileSettingEntriesAsync(
                CancellationToken ct)
            {
                return Task.Run(() => Retriever.GetPageFileSettingEntriesFromWmi().ToReadOnlyCollection(), ct);
            }

            return GetHardwareInfoTaskAsync(
                key,
                RetrievePageFileSettingEntriesAsync,
                ObjectCache.InfiniteAbsoluteExpiration,
                token);
        }

        public Task<IReadOnlyCollection<DiskVolumeEntry>> GetDiskVolumeEntriesAsync(CancellationToken token)
        {
            const string key = "diskVolumeEntries";

            Task<IReadOnlyCollection<DiskVolumeEntry>> RetrieveDiskVolumeEntriesAsync(CancellationToken ct)
            {
                return Task.Run(() => Retriever.GetDiskVolumeEntriesFromWmi(null).ToReadOnlyCollection(), ct);
            }

            return GetHardwareInfoTaskAsync(
                key,
                RetrieveDiskVolumeEntriesAsync,
                _clock.Now + _defaultExpirationTimeSpan,
                token);
        }

        /// <summary>
        /// The native provider is tried first. Any exception from it is logged, recorded and then
        /// discarded, and the code falls through to WMI instead of returning.
        /// </summary>
        private CpuEntry? GetCpuInfoInternal()
        {
            try
            {
                // The pending event is logged before the call and the success or error event after
                // it, so the recorder shows whether the native call was entered and how it ended.
                _recorderModule.GlobalRecorderLogger.LogInstantEvent(
                    SimpleRecorderEvents.SPD_NATIVE_CALL_PENDING);

                var cppCallResult = _cpuInfoNativeProvider.GetCpuInfo();

                _recorderModule.GlobalRecorderLogger.LogInstantEvent(
                    SimpleRecorderEvents.SPD_NATIVE_CALL_SUCCESS);

                return new CpuEntry
                {
                    // Get the manufacturer string returned by the native code, this is
                    // a string that AMD or Intel has set, since the enumeration value
                    // is limited, this is useful when the CPU vendor is something else
                    CpuManufacturerString = cppCallResult.ManufacturerId ?? "",
                    CpuManufacturer = CpuEntryUtil.ParseCpuManufacturer(cppCallResult.ManufacturerId),
                    CpuVersion = cppCallResult.BrandName ?? "",
                    NumCores = cppCallResult.PhysicalCoreCount,
                    NumLogicalProcessors = cppCallResult.LogicalCoreCount,
                    CurrentClockSpeedMhz = cppCallResult.CurrentClockSpeedMhz,
                    MaxClockSpeedMhz = cppCallResult.MaxClockSpeedMhz,
                    IsVirtualizationEnabled = cppCallResult.IsVirtualizationEnabled ? TriState.Yes : TriState.No,
                    HasSecondLevelAddressTranslation = cppCallResult.HasSecondLevelAddressTranslation ? TriState.Yes : TriState.No,
                    ProcessorId = cppCallResult.Id,
                    ProcessorFamily = cppCallResult.Family,
                    ProcessorModel = cppCallResult.Model
                };
            }
            catch (Exception ex)
            {
                _recorderModule.GlobalRecorderLogger.LogInstantEvent(
                    SimpleRecorderEvents.SPD_NATIVE_CALL_ERROR);

                _log.Error($"Failed to retrieve CPU info from the native source: {ex:full}");

                // After recording the simulated crash, control continues to the WMI fallback
                // below, so the caller still gets a result when WMI works.
                _hardwareInfoDelegates.RecordSimulatedCrash("NativeCpuInfo", ex);
            }

            try
            {
                // Only the first WMI CPU entry is used, and an empty result yields null. This is
                // the same value returned when WMI throws.
                return Retriever.GetCpuEntriesFromWmi().FirstOrDefault();
            }
            catch (Exception ex)
            {
                _log.Error($"Failed to retrieve CPU info from WMI: {ex:full}");
                return null;
            }
        }

        /// <summary>
        /// This follows the same native-then-WMI order as GetCpuInfoInternal, but it ends with an
        /// empty array rather than null, so the diskEntries task never faults from here.
        /// </summary>
        private IReadOnlyCollection<DiskEntry> GetDiskInfoInternal()
        {
            try
            {
                _recorderModule.GlobalRecorderLogger.LogInstantEvent(
                    SimpleRecorderEvents.SPD_NATIVE_DISK_PROVIDER_PENDING);

                // A successful native result is returned as is, with no WMI cross-check, even if
                // it is empty.
                var diskInfo = _diskInfoNativeProvider.GetDiskInfo();

                _recorderModule.GlobalRecorderLogger.LogInstantEvent(
                    SimpleRecorderEvents.SPD_NATIVE_DISK_PROVIDER_SUCCESS);

                return diskInfo;
            }
            catch (Exception ex)
            {
                _recorderModule.GlobalRecorderLogger.LogInstantEvent(
                    SimpleRecorderEvents.SPD_NATIVE_DISK_PROVIDER_ERROR);

                _log.Error($"Failed to retrieve disk info from the native source: {ex:full}");

                // The simulated crash is recorded and then the method falls through to WMI;
                // nothing is rethrown to the caller.
                _hardwareInfoDelegates.RecordSimulatedCrash("NativeDiskInfo", ex);
            }

            try
            {
                return Retriever.GetDiskEntriesFromWmi().ToReadOnlyCollection();
            }
            catch (Exception ex)
            {
                _log.Error($"Failed to retrieve disk info from WMI: {ex:full}");
                return Array.Empty<DiskEntry>();
            }
        }

        /// <summary>
        /// A new Lazy is created on every call, but only the one that wins the cache slot ever runs
        /// its factory. The losing Lazy objects are discarded without starting any retrieval.
        /// </summary>
        private Task<T> GetHardwareInfoTaskAsync<T>(
            string key,
            Func<CancellationToken, Task<T>> retrieveHardwareInfoAsync,
            DateTimeOffset expirationTime,
            CancellationToken token)
        {
            // The shared retrieval runs without any one caller's token, so a caller that cancels
            // stops only its own wait and leaves no cancelled task in the cache.
            return GetHardwareInfoTaskInternalAsync(
                key,
                new Lazy<Task<T>>(() => RetrieveHardwareInfoAsync(key, retrieveHardwareInfoAsync, CancellationToken.None)),
                expirationTime).WaitAsync(token);
        }

        private Task<T> GetHardwareInfoTaskInternalAsync<T>(
            string key,
            Lazy<Task<T>> cacheItemToAdd,
            DateTimeOffset expirationTime)
        {
            // The policy applies only when this call inserts the item. An existing entry keeps the
            // expiration it was added with.
            var policy = new CacheItemPolicy { AbsoluteExpiration = expirationTime };
            // AddOrGetExisting returns null when it inserted our item and the existing item
            // otherwise, so the null-coalescing picks our Lazy. For example, with two concurrent
            // GetRamSizeMbAsync calls, the first inserts and uses its own Lazy, and the second
            // receives that same Lazy. The cast requires that each key is only ever used with one
            // T.
            var value = (Lazy<Task<T>>)_cache.AddOrGetExisting(key, cacheItemToAdd, policy) ?? cacheItemToAdd;
            // Lazy's default thread-safe mode runs the factory once, even under concurrent Value
            // calls, so every caller gets the same task. If that task faults, the fault stays
            // cached until the entry expires or is removed.
            return value.Value;
        }

        /// <summary>
        /// This wraps each shared retrieval with timing and logging. Because of the rethrow, the
        /// cached task faults instead of completing with a default value.
        /// </summary>
        private async Task<T> RetrieveHardwareInfoAsync<T>(
            string key,
            Func<CancellationToken, Task<T>> retrieveHardwareInfoAsync,
            CancellationToken token)
        {
            try
            {
                var start = _clock.Now;
                _log.Debug($"Start to retrieve {key}");
                var result = await retrieveHardwareInfoAsync(token).ConfigureAwait(false);
                // The duration uses the injected clock, so it matches whatever time source the
                // tests or host supply.
                var runtime = _clock.Now - start;
                _log.Debug($"retrieved {key} (took {runtime.TotalMilliseconds} ms)");

                return result;
            }
            catch (Exception ex)
            {
                // This is logged at Fatal level for every key, even optional ones. Callers still
                // see the original exception through the rethrow.
                _log.Fatal($"Unable to retrieve {key}: {ex:full}");
                throw;
            }
        }
    }
}
