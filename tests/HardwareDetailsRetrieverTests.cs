/*
 * Tests the hardware details report built from the module's queries. It covers the full report of
 * the sample machine, with and without a compatibility assessment, the conversion of page file
 * sizes, and how driver currentness is split between the rendering GPU and the others.
 */
using System.Linq;
using System.Threading.Tasks;
using Google.Hpe.HardwareInfo;
using Google.Play.Games.HardwareAssessor;
using Google.Play.Games.Metrics;
using Stubs;
using Xunit;

namespace HardwareAssessor.Tests
{
    public class HardwareDetailsRetrieverTests
    {
        [Fact]
        public async Task FillsTheReportOfTheSampleMachine()
        {
            // The patch switches the sample to a system-managed page file, which the report shows
            // as AutomaticManagedPageFile.
            var module = new TestMachine(@"{""computerSystem"": {""automaticManagedPageFile"": ""Yes""}}").Module;
            // The assessment comes from the tier provider and system spec of the same module; both
            // predicates always answer false.
            var assessment = SystemCompatibilityAssessor.Assess(_ => false, (_, _, _) => false,
                await new HardwareTierProvider(module).HardwareTierAssessmentTask,
                await module.GetSystemSpecAsync(), new HardwareCompatibilityLib());

            var details = await HardwareDetailsRetriever.GetHardwareDetailsAsync(module, assessment);

            Assert.Equal("Intel(R) Core(TM) i7-10700 CPU @ 2.90GHz", details.Cpus.Single().CpuVersion);
            Assert.Equal(2, details.Mems.Count);
            Assert.Equal(new[] { HwDetails.Types.Disk.Types.MediaType.Ssd, HwDetails.Types.Disk.Types.MediaType.Hdd },
                details.Disks.Select(disk => disk.MediaType));
            Assert.Equal(new[] { HwDetails.Types.Disk.Types.InterfaceType.Nvme, HwDetails.Types.Disk.Types.InterfaceType.Sata },
                details.Disks.Select(disk => disk.InterfaceType));
            // GPU tiers come from the assessment; without one, every GPU gets UnknownTier, as
            // checked below.
            Assert.Equal(new[] { MachineTier.Diamond, MachineTier.Silver }, details.Gpus.Select(gpu => gpu.GpuTier));
            Assert.Equal(new[] { "NVIDIA", "Intel (UMA)" }, details.Gpus.Select(gpu => gpu.GpuManufacturer));
            Assert.Equal(new[] { DriverCurrentnessStatus.DriverUpToDate, DriverCurrentnessStatus.DriverOutOfDate },
                details.Gpus.Select(gpu => gpu.DefaultDriverCurrentness));
            Assert.Equal("Realtek High Definition Audio", details.AudioDevices.Single().DeviceName);
            Assert.Equal("0K0RRF", details.Motherboard.Product);
            Assert.True(details.System.AutomaticManagedPageFile);
            Assert.Equal(HwDetails.Types.BiosType.Uefi, details.System.BiosType);
            Assert.Equal(new[] { "DELL - 1072009", "2.11.0" }, details.System.BiosVersion);

            var withoutAssessment = await HardwareDetailsRetriever.GetHardwareDetailsAsync(module);
            Assert.All(withoutAssessment.Gpus, gpu => Assert.Equal(MachineTier.UnknownTier, gpu.GpuTier));
        }

        [Fact]
        public async Task ReportsPageFileSizesAndTheSystemManagedOne()
        {
            // Three page files: fixed 4096/8192 MB, both sizes zero, and an initial size with no
            // maximum.
            var module = new TestMachine(@"{""pageFiles"": [{""initialSizeMb"": 4096, ""maximumSizeMb"": 8192},
                {""initialSizeMb"": 0, ""maximumSizeMb"": 0}, {""initialSizeMb"": 2048}]}").Module;

            var pageFiles = (await HardwareDetailsRetriever.GetHardwareDetailsAsync(module)).CustomPageFiles;

            // Only the file with both sizes zero is expected as system managed.
            Assert.Equal(new[] { false, true, false }, pageFiles.Select(file => file.IsSystemManaged));
            // Sizes go from MB to bytes by 1024 * 1024: 4096 MB gives 4294967296 and 2048 MB gives
            // 2147483648; a missing maximum gives 0.
            Assert.Equal(new[] { 4294967296L, 0, 2147483648L }, pageFiles.Select(file => file.InitialSizeBytes));
            Assert.Equal(new[] { 8589934592L, 0, 0 }, pageFiles.Select(file => file.MaxSizeBytes));
        }

        [Fact]
        public void ReportsDriverCurrentnessOfThePrimaryAndSecondaryGpus()
        {
            // Three adapters with out-of-date, up-to-date and unknown drivers; the first is the
            // rendering GPU.
            var adapters = new[]
                {
                    DriverCurrentnessStatus.DriverOutOfDate, DriverCurrentnessStatus.DriverUpToDate,
                    DriverCurrentnessStatus.Unknown
                }
                .Select((status, i) => new GpuAdapter { Name = $"GPU {i}", DriverVersion = "1.0", DriverCurrentness = status })
                .ToList();
            var rendering = adapters[0];

            var gpus = HardwareDetailsRetriever.GetGpusWithDriverCurrentness(rendering, adapters).ToList();

            Assert.Equal(DriverCurrentnessStatus.DriverOutOfDate, gpus[0].PrimaryDriverCurrentness);
            // The rendering GPU gets only a primary status; its secondary one stays Unknown.
            Assert.Equal(GraphicsDriverCurrentness.Unknown, gpus[0].SecondaryDriverCurrentness);
            // The other GPUs map to secondary values, and an Unknown driver there counts as not up
            // to date.
            Assert.Equal(new[] { GraphicsDriverCurrentness.SecondaryGpuUpToDate, GraphicsDriverCurrentness.SecondaryGpuNotUpToDate },
                gpus.Skip(1).Select(gpu => gpu.SecondaryDriverCurrentness));
            // Default currentness is left Unknown for all of them.
            Assert.All(gpus, gpu => Assert.Equal(DriverCurrentnessStatus.Unknown, gpu.DefaultDriverCurrentness));
        }
    }
}
