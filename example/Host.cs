// The start: does the host's part and no more. It creates the plug-in as the loader does, then
// spawns Brackens shaped, as far as the patch looks, like the game's monster, and calls each
// one's Start as the engine does, so that the Harmony patch runs.
using System;
using BrackenRandomizer;
using UnityEngine;

namespace Example
{
    public static class Host
    {
        public static void Main(string[] args)
        {
            // The stub's AddComponent invokes the new component's Awake, so the plug-in starts
            // here, before any Bracken is spawned.
            new GameObject("BepInEx_Manager").AddComponent<Plugin>();
            // The optional first argument is the number of Brackens. int.Parse throws on text that
            // is not a number, and zero or a negative count spawns none.
            int count = args.Length > 0 ? int.Parse(args[0]) : 5;
            for (int i = 0; i < count; i++)
            {
                Console.WriteLine(Describe(Spawn()));
            }
        }

        /// <summary>
        /// Builds just the parts the patch and Describe touch: two audio sources, the neck snap
        /// clip shared by crackNeckSFX and crackNeckAudio, and FlowermanModel with its
        /// AnimContainer and LOD1 children.
        /// </summary>
        public static GameObject Spawn()
        {
            GameObject bracken = new GameObject("Flowerman");
            FlowermanAI ai = bracken.AddComponent<FlowermanAI>();
            ai.creatureAngerVoice = bracken.AddComponent<AudioSource>();
            ai.creatureAngerVoice.clip = new AudioClip { name = "stock_anger" };
            ai.crackNeckSFX = new AudioClip { name = "stock_necksnap" };
            ai.crackNeckAudio = bracken.AddComponent<AudioSource>();
            ai.crackNeckAudio.clip = ai.crackNeckSFX;
            GameObject model = AddChild(bracken, "FlowermanModel");
            AddChild(model, "AnimContainer").AddComponent<PlayAudioAnimationEvent>().audioClip = new AudioClip { name = "stock_animation_event" };
            AddChild(model, "LOD1").AddComponent<SkinnedMeshRenderer>();
            // Start runs by hand, after every field and child is in place, because the stub engine
            // never calls it.
            ai.Start();
            return bracken;
        }

        /// <summary>
        /// Reads back each item Spawn set up. A missing clip shows as none, and a destroyed LOD1
        /// renderer shows as removed; the tests compare this string character for character.
        /// </summary>
        public static string Describe(GameObject bracken)
        {
            FlowermanAI ai = bracken.GetComponent<FlowermanAI>();
            Transform model = bracken.transform.Find("FlowermanModel");
            // After Spawn, FlowermanModel is the root's only child. A model instantiated under the
            // root afterwards, such as Deku(Clone), becomes the last child and is reported with
            // its local position.
            Transform attached = bracken.transform.GetChild(bracken.transform.childCount - 1);
            return $"anger voice: {ClipName(ai.creatureAngerVoice.clip)}, neck snap SFX: {ClipName(ai.crackNeckSFX)}, "
                + $"neck snap audio: {ClipName(ai.crackNeckAudio.clip)}, "
                + $"animation event: {ClipName(model.Find("AnimContainer").GetComponent<PlayAudioAnimationEvent>().audioClip)}, "
                + $"LOD1 renderer: {(model.Find("LOD1").GetComponent<SkinnedMeshRenderer>() != null ? "kept" : "removed")}, "
                + $"model: {(attached == model ? "stock" : attached.gameObject.name + " at " + attached.localPosition)}";
        }

        private static GameObject AddChild(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            // Setting parent adds the child to the parent's child list, which is what Find and
            // GetChild search.
            child.transform.parent = parent.transform;
            return child;
        }

        private static string ClipName(AudioClip clip)
        {
            return clip?.name ?? "none";
        }
    }
}
