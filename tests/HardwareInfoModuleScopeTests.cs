/*
 * Tests the module's caching of host queries and how changing the page file setting refreshes only
 * the page file data. It also checks that a cancelled first caller leaves shared queries usable,
 * and the fallback from the native CPU and disk queries to WMI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.HardwareInfo;
using Google.Hpe.HardwareInfo.HardwareInfoSourceNative;
using Google.Hpe.Metrics.SysEventCode;
using Google.Play.Games.Service.HardwareInfo;
using Stubs;
using Xunit;

namespace HardwareAssessor.Tests
{
    public class HardwareInfoModuleScopeTests
    {
        [Fact]
        public async Task CachesQueriesAndDropsThePageFileEntriesOnceTheSettingChanges()
        {
            var module = new TestMachine().Module;
            // Repeated calls return the same task, so the query runs once.
            Assert.Same(module.GetGpuAdaptersAsync(), module.GetGpuAdaptersAsync());
            Assert.Equal(16384, await module.GetRamSizeMbAsync());
            Assert.Equal(PageFileState.Custom, await module.GetPageFileStateAsync());
            Assert.Equal(TriState.No, (await module.GetComputerSystemAsync()).AutomaticManagedPageFile);
            Assert.Single(await module.GetPageFileSettingEntriesAsync());

            // With memory and page files gone from the description, the next reads show which
            // results are cached and which are read again.
            MachineDescription.Current.Remove("memory");
            MachineDescription.Current.Remove("pageFiles");
            Assert.True(await module.SetAutomaticManagedPageFileAsync(true));

            // RAM stays 16384 MB from the cache, while the page file state, computer system and
            // page file entries are read again after the setting changed.
            Assert.Equal(16384, await module.GetRamSizeMbAsync());
            Assert.Equal(PageFileState.SystemManaged, await module.GetPageFileStateAsync());
            Assert.Equal(TriState.Yes, (await module.GetComputerSystemAsync()).AutomaticManagedPageFile);
            Assert.Empty(await module.GetPageFileSettingEntriesAsync());
            Assert.Equal(VulkanSupport.Supported, await module.GetVulkanSupportAsync());
            Assert.Equal(70245, (await module.GetBestRenderingGpuAsync()).Luid);

            MachineDescription.Current.Remove("computerSystem");
            // With computerSystem gone, Write finds no part, so the set fails and the cached
            // computer system keeps Yes.
            Assert.False(await module.SetAutomaticManagedPageFileAsync(false));
            Assert.Equal(TriState.Yes, (await module.GetComputerSystemAsync()).AutomaticManagedPageFile);
        }

        [Fact]
        public async Task ACancelledFirstCallerLeavesTheSharedQueriesToLaterCallers()
        {
            var module = new TestMachine().Module;
            var cancelled = new CancellationToken(true);
            // Each call starts with an already cancelled token, and its task is dropped.
            _ = module.GetRamSizeMbAsync(cancelled);
            _ = module.GetSystemSpecAsync(cancelled);
            _ = module.GetVulkanSupportAsync(cancelled);

            Assert.Equal(16384, await module.GetRamSizeMbAsync());
            Assert.Equal(2, (await module.GetSystemSpecAsync()).CardSpecs.Count);
            Assert.Equal(VulkanSupport.Supported, await module.GetVulkanSupportAsync());
        }

        [Fact]
        public async Task FallsBackToWmiWhenTheNativeQueriesFail()
        {
            var native = new TestMachine();
            Assert.True(native.Module.GetCpuInfo().HasProcessorModel);

            // Both native providers throw DllNotFoundException, as a missing native library would.
            var machine = new TestMachine(cpuInfoNativeProvider: new Failing(),
                diskInfoNativeProvider: new Failing());

            var cpu = machine.Module.GetCpuInfo();
            Assert.Equal((8u, CpuManufacturer.Intel), (cpu.NumCores, cpu.CpuManufacturer));
            // The WMI CPU entry has no CPUID family or model, unlike the native one above.
            Assert.False(cpu.HasProcessorFamily || cpu.HasProcessorModel);
            Assert.Equal(2, (await machine.Module.GetDiskEntriesAsync()).Count);
            // Each failure is reported once to the crash reporter; sorting makes the check
            // independent of the queue's order.
            Assert.Equal(new[] { "NativeCpuInfo", "NativeDiskInfo" }, machine.CrashReporter.Crashes.OrderBy(c => c));
            Assert.Contains(machine.Recorder.Events, e => e.Code.Equals(SimpleRecorderEvents.SPD_NATIVE_CALL_ERROR));
            Assert.Contains(machine.Recorder.Events,
                e => e.Code.Equals(SimpleRecorderEvents.SPD_NATIVE_DISK_PROVIDER_ERROR));

            // With the description's CPU null, the native query throws and WMI yields no entry, so
            // GetCpuInfo gives null.
            var noCpu = new TestMachine(@"{""cpu"": null}");
            Assert.Null(noCpu.Module.GetCpuInfo());
        }

        private sealed class Failing : ICpuInfoNativeProvider, IDiskInfoNativeProvider
        {
            public CpuInfoRetrieverCpp.CpuInfo GetCpuInfo() => throw new DllNotFoundException();

            public IReadOnlyCollection<DiskEntry> GetDiskInfo() => throw new DllNotFoundException();
        }
    }
}
