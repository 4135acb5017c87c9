// Stand-in for the Parse client library: the server's remote config, the JSON object in
// config.json in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse
{
    /// <summary>
    /// A fetched set of config keys.
    /// </summary>
    public class ParseConfig
    {
        readonly Dictionary<string, JsonElement> fields;

        ParseConfig(Dictionary<string, JsonElement> fields)
        {
            this.fields = fields;
        }

        static ParseConfig currentConfig;
        static string currentConfigPath;

        /// <summary>
        /// The config last fetched, kept on the device as the client library does, so that it is
        /// there after a restart; null before any fetch succeeded.
        /// </summary>
        public static ParseConfig CurrentConfig
        {
            get
            {
                if (currentConfigPath != SavedPath())
                {
                    currentConfigPath = SavedPath();
                    currentConfig = File.Exists(currentConfigPath) ? new ParseConfig(ParseJson.Fields(JsonSerializer.Deserialize<JsonElement>(File.ReadAllText(currentConfigPath)))) : null;
                }
                return currentConfig;
            }
        }

        static string SavedPath()
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, "ParseConfig.json");
        }

        /// <summary>
        /// Completes at once. A missing or unreadable file faults the task and keeps
        /// CurrentConfig as it was.
        /// </summary>
        public static Task<ParseConfig> GetAsync()
        {
            try
            {
                JsonElement json = ParseJson.ReadFile("config.json");
                ParseConfig config = new ParseConfig(ParseJson.Fields(json));
                Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
                File.WriteAllText(SavedPath(), json.GetRawText());
                currentConfig = config;
                currentConfigPath = SavedPath();
                return Task.FromResult(config);
            }
            catch (Exception e)
            {
                return Task.FromException<ParseConfig>(e);
            }
        }

        public bool TryGetValue<T>(string key, out T result)
        {
            return ParseJson.TryGetValue(fields, key, out result);
        }
    }
}
