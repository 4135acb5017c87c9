// Stand-in for the Parse client library: objects of a server class and the query that fetches
// them. The server's rows of class NAME are the JSON array in NAME.json in the data folder.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse
{
    /// <summary>
    /// One row of a server class: its objectId and its other fields.
    /// </summary>
    public class ParseObject
    {
        readonly Dictionary<string, JsonElement> fields;

        internal ParseObject(JsonElement row)
        {
            fields = ParseJson.Fields(row);
            JsonElement id;
            if (fields.Remove("objectId", out id))
            {
                ObjectId = id.GetString();
            }
        }

        public string ObjectId { get; private set; }

        public bool TryGetValue<T>(string key, out T result)
        {
            return ParseJson.TryGetValue(fields, key, out result);
        }

        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>(className);
        }
    }

    /// <summary>
    /// Fetches every row of one class.
    /// </summary>
    public class ParseQuery<T> where T : ParseObject
    {
        readonly string className;

        internal ParseQuery(string className)
        {
            this.className = className;
        }

        /// <summary>
        /// Completes at once. A missing or unreadable file faults the task, as an unreachable
        /// server does.
        /// </summary>
        public Task<IEnumerable<T>> FindAsync()
        {
            try
            {
                List<T> objects = new List<T>();
                foreach (JsonElement row in ParseJson.ReadFile(className + ".json").EnumerateArray())
                {
                    objects.Add((T)new ParseObject(row));
                }
                return Task.FromResult<IEnumerable<T>>(objects);
            }
            catch (Exception e)
            {
                return Task.FromException<IEnumerable<T>>(e);
            }
        }
    }
}
