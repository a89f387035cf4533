// Assesses the machine that a JSON description gives (default stubs/machine.json), joining the
// library's classes as a caller would, and prints what each job returns.
using System;
using Google.Play.Games.HardwareAssessor;
using Google.Play.Games.Service.HardwareInfo.API;
using Google.Play.Games.Service.HardwareInfo.Impl;
using Stubs;

// Loads the description first, because ReadList below reads the allow lists from it.
MachineDescription.Load(args.Length > 0 ? args[0] : "stubs/machine.json");

var recorder = new Recorder();
// One Vulkan device provider is shared by the GPU adapter retriever and the module.
var vulkanDevices = new VulkanDevicePropertiesProvider();
// The retriever and the module get the same recorder, so one event list gathers whatever either
// records.
var gpuAdapterRetriever = new GpuAdapterRetriever(new DxgiAdapterInfoProvider(), vulkanDevices,
    new GraphicsDriverCurrentnessStrategy(), new GraphicsDriverBlockStrategy(),
    new VulkanDriverInfoProvider(), new GpuDriverObserver(), recorder);
IHardwareInfoModule module = new HardwareInfoModuleScope(new SystemClock(), vulkanDevices, gpuAdapterRetriever,
    new CrashReporter(), recorder, new CpuInfoNativeProvider(), new DiskInfoNativeProvider(),
    new BattlestarEnvironment(), new PageFileWmiProvider());

// Awaited before the compatibility check, which takes the tiers as an argument.
var hardwareTiers = await new HardwareTierProvider(module).HardwareTierAssessmentTask;
Console.WriteLine($"Hardware tiers: {hardwareTiers}");

// The allow lists are the caller's; this one keeps them in the description.
var umaBufferAllowList = MachineDescription.ReadList<string>("umaBufferAllowList");
var virtualizationAllowList = MachineDescription.ReadList<Board>("virtualizationAllowList");
// The allow lists go in as delegates; here each is a membership test over a list read from the
// description.
var assessment = SystemCompatibilityAssessor.Assess(
    processor => umaBufferAllowList.Contains(processor),
    (manufacturer, model, biosVersion) =>
        virtualizationAllowList.Contains(new Board(manufacturer, model, biosVersion)),
    hardwareTiers,
    await module.GetSystemSpecAsync(),
    new HardwareCompatibilityLib());
Console.WriteLine($"System compatibility: {assessment}");

var launchBlockers = SystemCompatibilityAssessor.AssessLaunchBlockers(await module.GetGpuAdaptersAsync());
Console.WriteLine($"Launch blockers: {string.Join(",", launchBlockers)}");

var hardwareDetails = await HardwareDetailsRetriever.GetHardwareDetailsAsync(module, assessment);
Console.WriteLine($"Hardware report: {hardwareDetails}");

Console.WriteLine("Recorder events:");
// Each event deconstructs into its code and its details.
foreach (var (code, details) in recorder.Events)
{
    Console.WriteLine($"  {code} {details}");
}

/// <summary>
/// A record, so Contains above matches boards by their three strings rather than by reference.
/// </summary>
record Board(string Manufacturer, string Model, string BiosVersion);
