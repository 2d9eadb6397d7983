// Stand-in for BepInEx, the plug-in loader, with only the members the plug-in calls. It does the
// real work: each plug-in gets a config file under BepInEx/config in the folder the host starts
// from, and registered log sources write their messages to the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Version is ignored here, unlike BepInEx, which keeps it as the attribute's Version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }

        public string GUID { get; }
        public string Name { get; }
    }

    public class PluginInfo
    {
        public string Location { get; set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin metadata = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Info = new PluginInfo { Location = GetType().Assembly.Location };
            // The path here is resolved against the current folder, whereas BepInEx puts config
            // files in the config folder under its own root.
            Config = new ConfigFile(Path.GetFullPath(Path.Combine("BepInEx", "config", metadata.GUID + ".cfg")));
            Logger = new ManualLogSource(metadata.Name);
            BepInEx.Logging.Logger.Sources.Add(Logger);
        }

        public PluginInfo Info { get; }
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public ConfigEntry(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Value is read-only in this stub; BepInEx's ConfigEntry lets code set it too.
        /// </summary>
        public T Value { get; }
    }

    /// <summary>
    /// A text file of [section] headers and "key = value" lines. Bind reads a key's value from it,
    /// and writes a key that is missing there with its default, so the user can edit it.
    /// </summary>
    public class ConfigFile
    {
        private class Entry
        {
            public string Section;
            public string Key;
            public string Value;
            public string Description;
        }

        private readonly string path;
        private readonly List<Entry> entries = new List<Entry>();

        public ConfigFile(string path)
        {
            this.path = path;
            if (!File.Exists(path))
            {
                return;
            }
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (!line.StartsWith("#") && equals > 0)
                {
                    entries.Add(new Entry { Section = section, Key = line.Substring(0, equals).Trim(), Value = line.Substring(equals + 1).Trim() });
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description = null)
        {
            Entry entry = entries.LastOrDefault(e => e.Section == section && e.Key == key);
            if (entry == null)
            {
                entry = new Entry { Section = section, Key = key, Value = Convert.ToString(defaultValue, CultureInfo.InvariantCulture), Description = description };
                entries.Add(entry);
                Save();
            }
            entry.Description = description;
            return new ConfigEntry<T>((T)Convert.ChangeType(entry.Value, typeof(T), CultureInfo.InvariantCulture));
        }

        private void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (string section in entries.Select(e => e.Section).Distinct())
            {
                text.AppendLine($"[{section}]").AppendLine();
                foreach (Entry entry in entries.Where(e => e.Section == section))
                {
                    if (entry.Description != null)
                    {
                        text.AppendLine("## " + entry.Description);
                    }
                    text.AppendLine($"{entry.Key} = {entry.Value}").AppendLine();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString());
        }
    }
}

namespace BepInEx.Logging
{
    public static class Logger
    {
        public static readonly ICollection<ManualLogSource> Sources = new List<ManualLogSource>();
    }

    /// <summary>
    /// Writes each message with its level and source name, once the source is in Logger.Sources.
    /// </summary>
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        public void LogInfo(object data)
        {
            Log("Info", data);
        }

        public void LogError(object data)
        {
            Log("Error", data);
        }

        private void Log(string level, object data)
        {
            if (Logger.Sources.Contains(this))
            {
                // Messages go straight to the console here, while BepInEx hands them to its
                // registered log listeners.
                Console.WriteLine($"[{level,-7}:{SourceName,18}] {data}");
            }
        }
    }
}
