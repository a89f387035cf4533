using Google.Hpe.Metrics.SysEventCode;
using Google.Play.Games.Metrics;

namespace Google.Play.Games.Service.Recorder.API
{
    /// <summary>
    /// Sends events to the metrics recorder.
    /// </summary>
    public interface IRecorderLogger
    {
        void LogInstantEvent(BattlestarEventCode eventCode, RecordDetails details = null);

        void LogInstantEvent(SimpleRecorderEvents simpleEvent);
    }
}
