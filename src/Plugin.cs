/*
 * Sets the plugin up at load time. It applies the Harmony patches, reads the per-variant weights
 * and on/off toggles from BepInEx config, and turns them into cumulative roll bounds. It then
 * loads the asset bundle stored next to the plugin. The spawn patch reads all of this state
 * through static fields whenever a monster starts. Because those fields are filled in Awake, only
 * spawns that come after Awake see the configured bounds and the bundle.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System.IO;
using UnityEngine;

namespace BrackenRandomizer
{
    /// <summary>
    /// Static values shared with the spawn patch. The rarity fields hold effective weights, which
    /// are 0 for any disabled variant, and value0 to value6 hold their running sums.
    /// </summary>
    public class configValues
    {
        /// <summary>
        /// Each variant's band runs from the previous bound, inclusive, up to its own bound,
        /// exclusive. value0's band starts at 0.
        /// </summary>
        public static int value0;
        public static int value1;
        public static int value2;
        public static int value3;
        public static int value4;
        public static int value5;
        public static int value6;

        public static int defaultRarity;
        public static int hutchersonRarity;
        public static int dekuRarity;
        public static int gokuRarity;
        public static int mondayRarity;
        public static int bttbRarity;
        public static int pipeRarity;
    }



    [BepInPlugin("BrackenRandomizer", "BrackenRandomizer", "1.2.2")]
    public class Plugin : BaseUnityPlugin
    {
        public Harmony harmonymain;
        /// <summary>
        /// Stays null if loading fails, and the spawn patch treats null as a signal to leave
        /// monsters unchanged.
        /// </summary>
        public static AssetBundle LoadedBundle;


        /// <summary>
        /// These are the weights as configured, kept apart from the toggles.
        /// </summary>
        public static ConfigEntry<int> defaultBrackenRarity;
        public static ConfigEntry<int> joshHutchersonRarity;
        public static ConfigEntry<int> dekuRarity;
        public static ConfigEntry<int> gokuRarity;
        public static ConfigEntry<int> mondayRarity;
        public static ConfigEntry<int> badToTheBoneRarity;
        public static ConfigEntry<int> metalPipeRarity;

        /// <summary>
        /// When a toggle is off, Awake gives that variant a weight of 0 instead of its configured
        /// rarity.
        /// </summary>
        public static ConfigEntry<bool> shouldDefaultBrackenSpawn;
        public static ConfigEntry<bool> shouldJoshHutchersonSpawn;
        public static ConfigEntry<bool> shouldDekuSpawn;
        public static ConfigEntry<bool> shouldGokuSpawn;
        public static ConfigEntry<bool> shouldMondaySpawn;
        public static ConfigEntry<bool> shouldBadToTheBoneSpawn;
        public static ConfigEntry<bool> shouldMetalPipeSpawn;





        private void Awake()
        {
            harmonymain = new Harmony("BrackenRandomizer");
            harmonymain.PatchAll();
            // Bind creates the entry with the given default when it is not yet in the config file,
            // and otherwise returns the stored value.
            shouldDefaultBrackenSpawn = Config.Bind("Variations.Toggles", "shouldDefaultBrackenSpawn?", true);
            shouldJoshHutchersonSpawn = Config.Bind("Variations.Toggles", "shouldJoshHutchersonSpawn?", true);
            shouldDekuSpawn = Config.Bind("Variations.Toggles", "shouldDekuSpawn?", true);
            shouldGokuSpawn = Config.Bind("Variations.Toggles", "shouldGokuSpawn?", true);
            shouldMondaySpawn = Config.Bind("Variations.Toggles", "shouldMondayLeftMeBrokenSpawn?", true);
            shouldBadToTheBoneSpawn = Config.Bind("Variations.Toggles", "shouldBadToTheBoneSpawn?", true);
            shouldMetalPipeSpawn = Config.Bind("Variations.Toggles", "shouldMetalPipeSpawn?", true);



            // The descriptions ask for a total of 100, but nothing enforces it. The roll range
            // equals the sum, so the weights are relative: seven weights of 10 give a total of 70,
            // and each variant then has a 1 in 7 chance.
            defaultBrackenRarity = Config.Bind("Variations", "NormalBrackenRarity", 25, "Standard Bracken Spawnrate, all Variation values should add up to 100");
            joshHutchersonRarity = Config.Bind("Variations", "JoshHutchersonRarity", 20, "Josh Hutcherson Variation Spawnrate, all Variation values should add up to 100");
            dekuRarity = Config.Bind("Variations", "DekuRarity", 15, "Deku Variation Spawnrate (Default 25), all values should add up to 100");
            gokuRarity = Config.Bind("Variations", "GokuRarity", 15, "Goku Variation Spawnrate, all Variation values should add up to 100");
            mondayRarity = Config.Bind("Variations", "MondayLeftMeBrokenRarity", 10, "Monday left me Broken Variation Spawnrate, all Variation values should add up to 100");
            badToTheBoneRarity = Config.Bind("Variations", "BadToTheBoneRarity", 10, "Bad to the Bone Variation Spawnrate, all Variation values should add up to 100");
            metalPipeRarity = Config.Bind("Variations", "MetalPipeRarity", 5, "Metal Pipe Variation Spawnrate, all Variation values should add up to 100");

            // Reset every weight to 0 first, so each disabled variant adds nothing to the running
            // sums below.
            configValues.pipeRarity = 0;
            configValues.bttbRarity = 0;
            configValues.mondayRarity = 0;
            configValues.gokuRarity = 0;
            configValues.dekuRarity = 0;
            configValues.hutchersonRarity = 0;
            configValues.defaultRarity = 0;
            if (shouldDefaultBrackenSpawn.Value)
            {
                configValues.defaultRarity = defaultBrackenRarity.Value;
            }
            if (shouldJoshHutchersonSpawn.Value)
            {
                configValues.hutchersonRarity = joshHutchersonRarity.Value;
            }
            if (shouldDekuSpawn.Value)
            {
                configValues.dekuRarity = dekuRarity.Value;
            }
            if (shouldGokuSpawn.Value)
            {
                configValues.gokuRarity = gokuRarity.Value;
            }
            if (shouldMondaySpawn.Value)
            {
                configValues.mondayRarity = mondayRarity.Value;
            }
            if (shouldBadToTheBoneSpawn.Value)
            {
                configValues.bttbRarity = badToTheBoneRarity.Value;
            }
            if (shouldMetalPipeSpawn.Value)
            {
                configValues.pipeRarity = metalPipeRarity.Value;
            }




            // Running sums of the weights in a fixed order: default, Hutcherson, Deku, Goku,
            // Monday, bone, pipe. The patch's branches must check the bands in this same order.
            configValues.value0 = configValues.defaultRarity;
            configValues.value1 = configValues.value0 + configValues.hutchersonRarity;
            configValues.value2 = configValues.value1 + configValues.dekuRarity;
            configValues.value3 = configValues.value2 + configValues.gokuRarity;
            configValues.value4 = configValues.value3 + configValues.mondayRarity;
            configValues.value5 = configValues.value4 + configValues.bttbRarity;
            // value6 is the total weight and the exclusive upper limit of the spawn roll.
            configValues.value6 = configValues.value5 + configValues.pipeRarity;


            // Info.Location is the path of the plugin's assembly, so the bundle file must sit in
            // the same folder under the name brackenrandomizer.
            string bundlePath = Path.Combine(Path.GetDirectoryName(Info.Location), "brackenrandomizer");
            AssetBundle bundle = AssetBundle.LoadFromFile(bundlePath);
            // LoadFromFile returns null when the bundle cannot be loaded. The early return then
            // skips the remaining log lines, while the patches and bounds set above stay in place.
            if (bundle == null)
            {
                Logger.LogError("Failed to load BrackenRandomizer AssetBundle! (Bundle should be located in the same folder as mod!)");
                return;
            }
            Logger.LogInfo("Successfully loaded BrackenRandomizer AssetBundle!");
            LoadedBundle = bundle;
            
            Logger.LogInfo("BrackenRandomizer loaded.");
            // Logs the configured weights and toggles, not the effective weights. The next line
            // logs the cumulative bounds actually used for the roll.
            Logger.LogInfo($"Config Info: {defaultBrackenRarity.Value}% {shouldDefaultBrackenSpawn.Value}, {joshHutchersonRarity.Value}% {shouldJoshHutchersonSpawn.Value}, {dekuRarity.Value}% {shouldDekuSpawn.Value}, {gokuRarity.Value}% {shouldGokuSpawn.Value}, {mondayRarity.Value}% {shouldMondaySpawn.Value}, {badToTheBoneRarity.Value}% {shouldBadToTheBoneSpawn.Value}, {metalPipeRarity.Value}% {shouldMetalPipeSpawn.Value}");
            Logger.LogInfo($"Config Values: {configValues.value0}, {configValues.value1}, {configValues.value2}, {configValues.value3}, {configValues.value4}, {configValues.value5}, {configValues.value6}");
        }

    }
}
