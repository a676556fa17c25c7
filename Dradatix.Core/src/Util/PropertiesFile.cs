namespace Dradatix.Core.Util
{
    using System;
    using System.IO;

    /// <summary>
    /// Reads settings from Dradatix.Core.properties in the application's folder: one
    /// "key=value" a line, lines starting with '#' are comments.
    /// </summary>
    public static class PropertiesFile
    {
        private const string FileName = "Dradatix.Core.properties";

        /// <summary>
        /// Returns defaultValue when the file or the key is absent. The file is read on each call.
        /// </summary>
        public static string GetProperty(string key, string defaultValue)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName);
            if (!System.IO.File.Exists(path))
                return defaultValue;
            foreach (var line in System.IO.File.ReadAllLines(path))
            {
                var separator = line.IndexOf('=');
                if (line.TrimStart().StartsWith("#") || separator < 0)
                    continue;
                if (line.Substring(0, separator).Trim() == key)
                    return line.Substring(separator + 1).Trim();
            }
            return defaultValue;
        }
    }
}
