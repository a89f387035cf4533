/*
 * Carries the outcome of a pre-install check as an immutable snapshot: the checker version, a
 * handshake timestamp, the minimum-requirement failures, spec warnings and the collected system
 * spec, all set once by the constructor.
 */
using System.Collections.Generic;
using Google.Hpe.HardwareInfo;

namespace Google.Play.Games.HardwareAssessor
{
    public class PreInstallCheckerResult
    {
        public PreInstallCheckerResult(
            string preInstallCheckerVersion,
            long collectionServerHandshakeTimestampUtc,
            List<MinimumRequirementFailReason> minReqFailReasons,
            List<SpecWarning> warnings,
            SystemSpec systemSpec)
        {
            PreInstallCheckerVersion = preInstallCheckerVersion;
            CollectionServerHandshakeTimestampUtc = collectionServerHandshakeTimestampUtc;
            // The list reference is stored as given, so later changes the caller makes to that
            // list show through this property.
            MinReqFailReasons = minReqFailReasons;
            Warnings = warnings;
            SystemSpec = systemSpec;
        }

        public string PreInstallCheckerVersion { get; }

        // Timestamp of the handshake with collection server.
        public long CollectionServerHandshakeTimestampUtc { get; }

        public List<MinimumRequirementFailReason> MinReqFailReasons { get; }

        public List<SpecWarning> Warnings { get; }

        public SystemSpec SystemSpec { get; }
    }
}
