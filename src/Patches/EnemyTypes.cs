/*
 * Replaces the look and sounds of each newly started FlowermanAI with one of several variants,
 * chosen by a weighted roll. A Harmony postfix runs after the game's own Start, draws a number
 * below the total weight in configValues.value6, and finds which cumulative band the number falls
 * in. The default band, an empty roll range and a missing asset bundle all leave the monster
 * untouched. Any other band sets asset paths, which are then loaded from Plugin.LoadedBundle into
 * the monster's audio fields and a new model.
 */
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace BrackenRandomizer.Patches
{
    [HarmonyPatch]
    class EnemyTypes
    {
        // One log source for every spawn, registered on the first one.
        private static readonly ManualLogSource BrackenLogger = new ManualLogSource("BrackenRandomizer");

        /// <summary>
        /// Runs after FlowermanAI.Start, so the fields replaced below already hold the game's own
        /// values.
        /// </summary>
        [HarmonyPatch(typeof(FlowermanAI), "Start")]
        [HarmonyPostfix]
        public static void SummonRBracken(FlowermanAI __instance)
        {
            // The check keeps the shared source from being added to BepInEx's list twice when more
            // monsters spawn.
            if (!BepInEx.Logging.Logger.Sources.Contains(BrackenLogger))
            {
                BepInEx.Logging.Logger.Sources.Add(BrackenLogger);
            }
            
            // The literal "null" marks "no clip"; only other and prefab are checked against it
            // before use.
            string whistle_full_clip = "null";
            // The short clip goes into both the neck-snap sound field and the neck-snap audio
            // source.
            string whistle_clip = "null";
            // Only the Deku and bone variants set this clip; it replaces the sound on the model's
            // animation event.
            string other = "null";
            string prefab = "null";
            string variation_name = "null";
            int variation_rarity = -1;

            BrackenLogger.LogInfo("Rolling...");
            System.Random rnd = new System.Random();
            // The roll covers 0 up to value6 - 1. With the default weights the bounds are 25, 45,
            // 60, 75, 85, 95 and 100, so a roll of 50 satisfies 45 <= 50 < 60 and picks Deku. A
            // disabled variant has weight 0, so its band is empty and can never match. If every
            // weight is 0, Next(0, 0) returns 0, no band contains it, and the monster stays
            // unchanged.
            int chance = rnd.Next(0, configValues.value6);
            BrackenLogger.LogInfo($"Rolled {chance}!");
            if (chance < configValues.value0 && chance >= 0)
            {
                BrackenLogger.LogInfo($"Summoned Normal Bracken at {configValues.defaultRarity} chance");
                return;
            }
            else if (chance < configValues.value1 && chance >= configValues.value0)
            {
                whistle_full_clip = "assets/hutcherson/whistlefull.mp3";
                whistle_clip = "assets/hutcherson/whistle.mp3";
                prefab = "assets/hutcherson/JoshHutcherson.prefab";
                variation_name = "Josh Hutcherson";
                variation_rarity = configValues.hutchersonRarity;
            }
            else if (chance < configValues.value2 && chance >= configValues.value1)
            {
                whistle_full_clip = "assets/deku/deku_chase_alt.mp3";
                whistle_clip = "assets/deku/deku_necksnap.mp3";
                other = "assets/deku/deku_growl.mp3";
                prefab = "assets/deku/Deku.prefab";
                variation_name = "Deku";
                variation_rarity = configValues.dekuRarity;
            }
            else if (chance < configValues.value3 && chance >= configValues.value2)
            {
                whistle_full_clip = "assets/goku/ultra.mp3";
                whistle_clip = "assets/goku/mods.mp3";
                prefab = "assets/goku/Gok.prefab";
                variation_name = "Goku";
                variation_rarity = configValues.gokuRarity;
            }
            else if (chance < configValues.value4 && chance >= configValues.value3)
            {
                whistle_full_clip = "assets/mond/monday.mp3";
                whistle_clip = "assets/mond/monday.mp3";
                prefab = "assets/mond/Monday.prefab";
                variation_name = "Monday left me Broken";
                variation_rarity = configValues.mondayRarity;
            }
            else if (chance < configValues.value5 && chance >= configValues.value4)
            {
                whistle_full_clip = "assets/bttb/bttb_full.mp3";
                whistle_clip = "assets/bttb/bttb.mp3";
                other = "assets/bttb/bttb.mp3";
                prefab = "assets/bttb/BadToTheBone.prefab";
                variation_name = "Bone to the Bone";
                variation_rarity = configValues.bttbRarity;
            }
            else if (chance < configValues.value6 && chance >= configValues.value5)
            {
                whistle_full_clip = "assets/pipe/pipe_full.mp3";
                whistle_clip = "assets/pipe/pipe.mp3";
                prefab = "assets/pipe//Pipe.prefab";
                variation_name = "Metal Pipe";
                variation_rarity = configValues.pipeRarity;
            }

            // Reached when any look other than the default is picked. When no branch matched, or
            // the bundle failed to load, the monster is left as it is.
            if (prefab == "null" || Plugin.LoadedBundle == null)
            {
                return;
            }
            // The animation event component is fetched here but is only written to when a variant
            // supplies the extra clip.
            PlayAudioAnimationEvent animationEvent = __instance.gameObject.transform.Find("FlowermanModel").Find("AnimContainer").GetComponent<PlayAudioAnimationEvent>();
            // Removing the renderer from the LOD1 mesh hides the stock body, so only the
            // instantiated model is seen.
            UnityEngine.Object.Destroy(__instance.gameObject.transform.Find("FlowermanModel").Find("LOD1").gameObject.GetComponent<SkinnedMeshRenderer>());
            __instance.creatureAngerVoice.clip = Plugin.LoadedBundle.LoadAsset<AudioClip>(whistle_full_clip);
            __instance.crackNeckSFX = Plugin.LoadedBundle.LoadAsset<AudioClip>(whistle_clip);
            __instance.crackNeckAudio.clip = Plugin.LoadedBundle.LoadAsset<AudioClip>(whistle_clip);
            if (other != "null")
            {
                animationEvent.audioClip = Plugin.LoadedBundle.LoadAsset<AudioClip>(other);
            }

            // The model is parented to the monster so it follows its movement, and it is raised
            // 1.5 units in local space.
            GameObject model = UnityEngine.Object.Instantiate(Plugin.LoadedBundle.LoadAsset<GameObject>(prefab), __instance.gameObject.transform);
            model.transform.localPosition = new Vector3(0f, 1.5f, 0f);
            // The logged figure is the variant's weight, which is a percentage only when all
            // weights add up to 100.
            BrackenLogger.LogInfo($"Summoned {variation_name} at {variation_rarity} chance");
        }
    }
}
