// Stand-in for the audio player of the slot engine: prints the clips it plays.
using UnityEngine;

public class SlotsAudioManager
{
    public static readonly SlotsAudioManager Instance = new SlotsAudioManager();

    public void Play(AudioClip clip)
    {
        Debug.Log("Audio: play " + (clip == null ? "nothing" : clip.name));
    }
}
