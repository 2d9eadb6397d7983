using System;
using System.IO;
using System.Linq;
using BrackenRandomizer;
using UnityEngine;
using Xunit;

// The plug-in keeps its state in statics, and each test starts it in its own current folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrackenRandomizer.Tests
{
    public class PluginTests : IDisposable
    {
        private const string ConfigPath = "BepInEx/config/BrackenRandomizer.cfg";
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;
        private readonly string start = Directory.GetCurrentDirectory();
        private Plugin plugin;

        public PluginTests()
        {
            Directory.SetCurrentDirectory(folder);
        }

        public void Dispose()
        {
            plugin?.harmonymain.UnpatchAll(plugin.harmonymain.Id);
            Directory.SetCurrentDirectory(start);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Starts the plug-in as the loader does, after writing the config file when one is given.
        /// </summary>
        internal void Load(string config = null)
        {
            if (config != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
                File.WriteAllText(ConfigPath, config);
            }
            Plugin.LoadedBundle = null;
            plugin = new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        }

        private static int[] Ranges()
        {
            return new[] { configValues.value0, configValues.value1, configValues.value2, configValues.value3, configValues.value4, configValues.value5, configValues.value6 };
        }

        [Fact]
        public void FirstLoadWritesTheConfigWithDefaultsAndLoadsTheBundle()
        {
            Load();

            Assert.Equal(14, File.ReadAllLines(ConfigPath).Count(line => line.Contains(" = ")));
            Assert.Equal(new[] { 25, 45, 60, 75, 85, 95, 100 }, Ranges());
            Assert.NotNull(Plugin.LoadedBundle);
        }

        [Fact]
        public void EditedConfigEmptiesTheRangeOfALookThatIsOffAndUsesAChangedWeight()
        {
            Load("[Variations.Toggles]\nshouldDekuSpawn? = false\n[Variations]\nGokuRarity = 30\n");

            Assert.Equal(new[] { 25, 45, 45, 75, 85, 95, 100 }, Ranges());
            Assert.Contains("shouldGokuSpawn? = True", File.ReadAllLines(ConfigPath));
        }

        [Fact]
        public void MissingBundleIsLoggedAsAnError()
        {
            string bundle = Path.Combine(Path.GetDirectoryName(typeof(Plugin).Assembly.Location), "brackenrandomizer");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            File.Move(bundle, bundle + ".away");
            try
            {
                Console.SetOut(output);
                Load();
            }
            finally
            {
                Console.SetOut(console);
                File.Move(bundle + ".away", bundle);
            }

            Assert.Null(Plugin.LoadedBundle);
            Assert.Contains("Failed to load BrackenRandomizer AssetBundle!", output.ToString());
        }
    }
}
