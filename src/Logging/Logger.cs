using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Google.Hpe.Utils.Timing;

namespace Google.Play.Games.Logging
{
    /// <summary>
    /// Writes each line, with its time, level and source type, to standard error.
    /// </summary>
    public sealed class Logger
    {
        private readonly string _source;
        private readonly IClock _clock;

        private Logger(string source, IClock clock)
        {
            _source = source;
            _clock = clock;
        }

        /// <summary>
        /// A logger named after the type whose code calls this.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Logger ForEnclosingType() => new Logger(CallerTypeName(), null);

        /// <summary>
        /// As <see cref="ForEnclosingType()"/>, with the times read from the clock; a null clock
        /// gives the system time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Logger ForEnclosingType(IClock clock) => new Logger(CallerTypeName(), clock);

        public void Debug(string message) => Write("DEBUG", message);

        public void Info(string message) => Write("INFO", message);

        public void Warn(string message, string detail = null) =>
            Write("WARN", detail == null ? message : $"{message} {detail}");

        public void Error(string message) => Write("ERROR", message);

        public void Fatal(string message) => Write("FATAL", message);

        // Frame 0 is this method, frame 1 a ForEnclosingType overload, frame 2 its caller.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string CallerTypeName() => new StackFrame(2).GetMethod()?.DeclaringType?.Name;

        private void Write(string level, string message)
        {
            var now = _clock?.Now ?? DateTimeOffset.Now;
            Console.Error.WriteLine($"{now:O} {level} {_source}: {message}");
        }
    }
}
