// Stand-in for the host's crash reporter: keeps each simulated crash and prints it to standard
// error.
using System;
using System.Collections.Concurrent;
using Google.Play.Games.Service.HardwareInfo.API;

namespace Stubs
{
    public sealed class CrashReporter : IHardwareInfoDelegates
    {
        public ConcurrentQueue<string> Crashes { get; } = new();

        public void RecordSimulatedCrash(string name, Exception exception)
        {
            Crashes.Enqueue(name);
            Console.Error.WriteLine($"crash reporter: {name}: {exception.Message}");
        }
    }
}
