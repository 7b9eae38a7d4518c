/*
 * A clip paired with the volume to play it at; it is serializable so it can be set in the
 * inspector.
 */
using UnityEngine;

[System.Serializable]
public struct VolumedAudio
{
    public AudioClip clip;
    public float volume;
}
