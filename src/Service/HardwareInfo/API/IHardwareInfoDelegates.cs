using System;

namespace Google.Play.Games.Service.HardwareInfo.API
{
    /// <summary>
    /// What the hardware info module hands back to its host.
    /// </summary>
    public interface IHardwareInfoDelegates
    {
        /// <summary>
        /// Reports a caught exception to the crash reporter as if it had crashed the program.
        /// </summary>
        void RecordSimulatedCrash(string name, Exception exception);
    }
}
