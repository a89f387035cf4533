/*
 * Builds a hardware-info module over a sample machine description, loaded from machine.json next
 * to the test binaries and optionally patched with JSON. Construction reloads the description,
 * empties MemoryCache.Default and then wires up the GPU adapter retriever and the module scope. A
 * test can swap in its own CPU, disk or DXGI adapter providers.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Text.Json.Nodes;
using Google.Play.Games.Service.HardwareInfo;
using Google.Play.Games.Service.HardwareInfo.API;
using Google.Play.Games.Service.HardwareInfo.Impl;
using Stubs;
using Xunit;

// The machine description and MemoryCache.Default are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HardwareAssessor.Tests
{
    /// <summary>
    /// The sample machine, changed by a JSON patch, with the module joined as the example joins it.
    /// </summary>
    internal sealed class TestMachine
    {
        /// <summary>
        /// The description is set up first and the cache emptied second, so the module built
        /// afterwards sees this test's machine and no entry left by an earlier test.
        /// </summary>
        public TestMachine(string patch = null, ICpuInfoNativeProvider cpuInfoNativeProvider = null,
            IDiskInfoNativeProvider diskInfoNativeProvider = null,
            IDxgiAdapterInfoProvider dxgiAdapterInfoProvider = null)
        {
            Describe(patch);
            // The entries are copied to a list first, so removal does not happen while the cache
            // is being enumerated.
            foreach (var entry in MemoryCache.Default.ToList())
            {
                MemoryCache.Default.Remove(entry.Key);
            }

            // The same Observer and Recorder instances go to the retriever. The Recorder and this
            // retriever also go to the module, so a test can inspect all of them through the
            // properties.
            GpuAdapterRetriever = new GpuAdapterRetriever(
                dxgiAdapterInfoProvider ?? new DxgiAdapterInfoProvider(),
                new VulkanDevicePropertiesProvider(), new GraphicsDriverCurrentnessStrategy(),
                new GraphicsDriverBlockStrategy(), new VulkanDriverInfoProvider(), Observer, Recorder);
            Module = new HardwareInfoModuleScope(new SystemClock(), new VulkanDevicePropertiesProvider(),
                GpuAdapterRetriever, CrashReporter, Recorder,
                cpuInfoNativeProvider ?? new CpuInfoNativeProvider(),
                diskInfoNativeProvider ?? new DiskInfoNativeProvider(), new BattlestarEnvironment(),
                new PageFileWmiProvider());
        }

        /// <summary>
        /// Property initializers run before the constructor body, so these three objects exist by
        /// the time the constructor passes them on.
        /// </summary>
        public Recorder Recorder { get; } = new Recorder();
        public CrashReporter CrashReporter { get; } = new CrashReporter();
        public GpuDriverObserver Observer { get; } = new GpuDriverObserver();
        public IGpuAdapterRetriever GpuAdapterRetriever { get; }
        public IHardwareInfoModule Module { get; }

        /// <summary>
        /// Loads the sample description and merges the patch into it, object by object.
        /// </summary>
        public static void Describe(string patch = null)
        {
            // Loading again on each call discards any patch merged by an earlier call.
            MachineDescription.Load(Path.Combine(AppContext.BaseDirectory, "machine.json"));
            if (patch != null)
            {
                Merge(MachineDescription.Current, JsonNode.Parse(patch).AsObject());
            }
        }

        /// <summary>
        /// Objects present on both sides are merged key by key. Any other patch value, whether an
        /// array, a scalar or null, replaces the target value whole. For example, {"cpu":
        /// {"isVirtualizationEnabled": false}} changes that one flag and keeps the rest of cpu.
        /// </summary>
        private static void Merge(JsonObject target, JsonObject patch)
        {
            foreach (var (name, value) in patch.ToList())
            {
                if (value is JsonObject inner && target[name] is JsonObject existing)
                {
                    Merge(existing, inner);
                }
                else
                {
                    // A JSON node can belong to only one parent, and this value still belongs to
                    // the patch, so a deep copy is stored instead.
                    target[name] = value?.DeepClone();
                }
            }
        }
    }
}
