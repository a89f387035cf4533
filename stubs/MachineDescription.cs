// Stand-in for the host machine itself: the JSON machine description (sample: stubs/machine.json)
// that every other stand-in in stubs/ answers from.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Stubs
{
    public static class MachineDescription
    {
        private static readonly object _lock = new object();

        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            IncludeFields = true,
            Converters = { new JsonStringEnumConverter() }
        };

        private static JsonObject _current = new JsonObject();

        /// <summary>
        /// The machine that the stand-ins describe; reading or changing it takes the lock.
        /// </summary>
        public static JsonObject Current
        {
            get
            {
                lock (_lock)
                {
                    return _current;
                }
            }
            set
            {
                lock (_lock)
                {
                    _current = value;
                }
            }
        }

        public static void Load(string path)
        {
            Current = JsonNode.Parse(File.ReadAllText(path)).AsObject();
        }

        /// <summary>
        /// The named part of the description; the type's default where the part is missing.
        /// </summary>
        public static T Read<T>(string name)
        {
            lock (_lock)
            {
                return _current[name] is JsonNode node ? node.Deserialize<T>(_options) : default;
            }
        }

        /// <summary>
        /// The named list of the description; empty where the list is missing.
        /// </summary>
        public static List<T> ReadList<T>(string name) => Read<List<T>>(name) ?? new List<T>();

        /// <summary>
        /// Sets a value inside the named part; false where the part is missing.
        /// </summary>
        public static bool Write(string name, string property, JsonNode value)
        {
            lock (_lock)
            {
                if (_current[name] is not JsonObject part)
                {
                    return false;
                }

                part[property] = value;
                return true;
            }
        }
    }
}
