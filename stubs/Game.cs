// Plain stand-ins for the game's own classes that the patch uses, with only the members it reads
// and writes. They do none of the game's work.
using System.Runtime.CompilerServices;
using UnityEngine;

public class FlowermanAI : MonoBehaviour
{
    public AudioSource creatureAngerVoice;
    public AudioSource crackNeckAudio;
    public AudioClip crackNeckSFX;

    // Not inlined, so that a caller always reaches the method that Harmony patches.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
    }
}

public class PlayAudioAnimationEvent : MonoBehaviour
{
    public AudioClip audioClip;
}
