// Stand-in for the Parse client library: says where the game's server keeps its data. The server
// is a folder of JSON files, one per class (Zone.json) plus config.json.
using System;
using System.IO;

namespace Parse
{
    /// <summary>
    /// Locates the server's data folder.
    /// </summary>
    public static class ParseClient
    {
        /// <summary>
        /// The server's data folder; null means the PARSE_DATA_DIR environment variable, else the
        /// ParseData folder beside the running assembly.
        /// </summary>
        public static string DataFolder { get; set; }

        internal static string PathFor(string fileName)
        {
            string folder = DataFolder;
            if (folder == null)
            {
                folder = Environment.GetEnvironmentVariable("PARSE_DATA_DIR");
            }
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(AppContext.BaseDirectory, "ParseData");
            }
            return Path.Combine(folder, fileName);
        }
    }
}
