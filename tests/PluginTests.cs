/*
 * Runs the plug-in in a fresh temporary folder for each test and checks the config file it writes
 * and how spawned Brackens end up. The constructor switches the current folder, each test calls
 * Load to start the plug-in, and Dispose removes the Harmony patches, then restores and deletes
 * the folder. Ranges reads seven cumulative thresholds from configValues, and Host.Describe turns
 * a spawned Bracken into the exact string the theories compare.
 */
using System;
using System.IO;
using System.Linq;
using BrackenRandomizer;
using Example;
using UnityEngine;
using Xunit;

// The plug-in keeps its state in statics, and each test starts it in its own current folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrackenRandomizer.Tests
{
    public class PluginTests : IDisposable
    {
        private const string ConfigPath = "BepInEx/config/BrackenRandomizer.cfg";
        private static readonly string[] Toggles = { "shouldDefaultBrackenSpawn?", "shouldJoshHutchersonSpawn?", "shouldDekuSpawn?", "shouldGokuSpawn?", "shouldMondayLeftMeBrokenSpawn?", "shouldBadToTheBoneSpawn?", "shouldMetalPipeSpawn?" };
        /// <summary>
        /// Field initialisers run before the constructor body, so start still holds the folder the
        /// runner began in, and Dispose returns there.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;
        private readonly string start = Directory.GetCurrentDirectory();
        private Plugin plugin;

        public PluginTests()
        {
            Directory.SetCurrentDirectory(folder);
        }

        public void Dispose()
        {
            // Unpatching by this instance's Id keeps this test's patches off FlowermanAI.Start
            // when the next test starts its own plug-in.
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
            // LoadedBundle is static and outlives a test, so it is cleared first; the assertions
            // on it then speak only for this load.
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

            // The file holds 14 key lines: the seven toggles in Toggles plus seven other keys.
            Assert.Equal(14, File.ReadAllLines(ConfigPath).Count(line => line.Contains(" = ")));
            Assert.Equal(new[] { 25, 45, 60, 75, 85, 95, 100 }, Ranges());
            Assert.NotNull(Plugin.LoadedBundle);
        }

        [Fact]
        public void EditedConfigEmptiesTheRangeOfALookThatIsOffAndUsesAChangedWeight()
        {
            Load("[Variations.Toggles]\nshouldDekuSpawn? = false\n[Variations]\nGokuRarity = 30\n");

            // Deku switched off gives its range no width, 45 to 45. Goku's weight of 30 then takes
            // the next threshold from 45 to 75, the same value as the defaults' 45 + 15 + 15.
            Assert.Equal(new[] { 25, 45, 45, 75, 85, 95, 100 }, Ranges());
            // A key missing from the edited file is written back with its default;
            // Convert.ToString formats the bool true as True.
            Assert.Contains("shouldGokuSpawn? = True", File.ReadAllLines(ConfigPath));
        }

        private const string Stock = "anger voice: stock_anger, neck snap SFX: stock_necksnap, neck snap audio: stock_necksnap, animation event: stock_animation_event, LOD1 renderer: kept, model: stock";

        private static string Only(string toggle)
        {
            // Lists all seven toggles, True for the given key and False for the rest. For example,
            // Only("shouldDekuSpawn?") leaves Deku as the only look that can spawn.
            return "[Variations.Toggles]\n" + string.Concat(Toggles.Select(key => $"{key} = {key == toggle}\n"));
        }

        [Fact]
        public void MissingBundleIsLoggedAsAnErrorAndLeavesASpawnedBrackenAsItIs()
        {
            // The bundle file sits beside the plug-in's assembly. It is moved back in finally, so
            // later tests still find it even if Load throws.
            string bundle = Path.Combine(Path.GetDirectoryName(typeof(Plugin).Assembly.Location), "brackenrandomizer");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            File.Move(bundle, bundle + ".away");
            try
            {
                Console.SetOut(output);
                Load(Only("shouldDekuSpawn?"));
            }
            finally
            {
                Console.SetOut(console);
                File.Move(bundle + ".away", bundle);
            }

            Assert.Null(Plugin.LoadedBundle);
            Assert.Contains("Failed to load BrackenRandomizer AssetBundle!", output.ToString());
            // Even with Deku as the only enabled look, a missing bundle leaves every stock clip,
            // the LOD1 renderer and the model as they were.
            Assert.Equal(Stock, Host.Describe(Host.Spawn()));
        }

        [Theory]
        [InlineData("shouldDekuSpawn?", "anger voice: deku_chase_alt, neck snap SFX: deku_necksnap, neck snap audio: deku_necksnap, animation event: deku_growl, LOD1 renderer: removed, model: Deku(Clone) at (0.00, 1.50, 0.00)")]
        [InlineData("shouldGokuSpawn?", "anger voice: ultra, neck snap SFX: mods, neck snap audio: mods, animation event: stock_animation_event, LOD1 renderer: removed, model: Gok(Clone) at (0.00, 1.50, 0.00)")]
        [InlineData("shouldDefaultBrackenSpawn?", Stock)]
        public void SpawnedBrackenTakesTheOnlyEnabledLook(string toggle, string expected)
        {
            Load(Only(toggle));

            Assert.Equal(expected, Host.Describe(Host.Spawn()));
        }
    }
}
