// Stand-in for the metrics recorder service: keeps every event it is given and prints each to
// standard error.
using System;
using System.Collections.Concurrent;
using Google.Hpe.Metrics.SysEventCode;
using Google.Play.Games.Metrics;
using Google.Play.Games.Service.Recorder.API;

namespace Stubs
{
    public sealed class Recorder : IRecorderModule, IRecorderLogger
    {
        public IRecorderLogger GlobalRecorderLogger => this;

        public ConcurrentQueue<(Enum Code, RecordDetails Details)> Events { get; } = new();

        public void LogInstantEvent(BattlestarEventCode eventCode, RecordDetails details = null) =>
            Keep(eventCode, details);

        public void LogInstantEvent(SimpleRecorderEvents simpleEvent) => Keep(simpleEvent, null);

        private void Keep(Enum code, RecordDetails details)
        {
            Events.Enqueue((code, details));
            Console.Error.WriteLine($"recorder: {code} {details}");
        }
    }
}
