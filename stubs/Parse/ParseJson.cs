// Stand-in for the Parse client library: reads the server's JSON answers and converts their
// values to the types the game asks for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Parse
{
    /// <summary>
    /// Shared by ParseObject and ParseConfig, which both hold a set of named JSON fields.
    /// </summary>
    internal static class ParseJson
    {
        /// <summary>
        /// Throws when the file is missing or is not JSON; callers turn that into a faulted task,
        /// as for a server that cannot be reached.
        /// </summary>
        public static JsonElement ReadFile(string fileName)
        {
            return JsonSerializer.Deserialize<JsonElement>(File.ReadAllText(ParseClient.PathFor(fileName)));
        }

        public static Dictionary<string, JsonElement> Fields(JsonElement obj)
        {
            Dictionary<string, JsonElement> fields = new Dictionary<string, JsonElement>();
            foreach (JsonProperty property in obj.EnumerateObject())
            {
                fields[property.Name] = property.Value;
            }
            return fields;
        }

        /// <summary>
        /// Like the real client, false both for an absent key and for a value that does not
        /// convert to T.
        /// </summary>
        public static bool TryGetValue<T>(Dictionary<string, JsonElement> fields, string key, out T result)
        {
            result = default(T);
            JsonElement element;
            if (!fields.TryGetValue(key, out element))
            {
                return false;
            }
            try
            {
                result = (T)ConvertTo(element, typeof(T));
                return true;
            }
            catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is InvalidCastException)
            {
                // JsonElement throws InvalidOperationException for the wrong kind of value and
                // FormatException for a number that does not fit.
                return false;
            }
        }

        static object ConvertTo(JsonElement element, Type type)
        {
            if (type == typeof(int)) return element.GetInt32();
            if (type == typeof(float)) return element.GetSingle();
            if (type == typeof(bool)) return element.GetBoolean();
            if (type == typeof(string)) return element.GetString();
            if (type == typeof(IList<int>)) return IntList(element);
            if (type == typeof(IList<IList<int>>))
            {
                List<IList<int>> rows = new List<IList<int>>();
                foreach (JsonElement row in element.EnumerateArray())
                {
                    rows.Add(IntList(row));
                }
                return rows;
            }
            if (type == typeof(IDictionary<string, int>))
            {
                Dictionary<string, int> values = new Dictionary<string, int>();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    values[property.Name] = property.Value.GetInt32();
                }
                return values;
            }
            throw new InvalidCastException("No conversion from JSON to " + type);
        }

        static List<int> IntList(JsonElement array)
        {
            List<int> values = new List<int>();
            foreach (JsonElement value in array.EnumerateArray())
            {
                values.Add(value.GetInt32());
            }
            return values;
        }
    }
}
