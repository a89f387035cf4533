/*
 * Hands out the recorder logger through which events reach the recorder.
 */
namespace Google.Play.Games.Service.Recorder.API
{
    public interface IRecorderModule
    {
        IRecorderLogger GlobalRecorderLogger { get; }
    }
}
