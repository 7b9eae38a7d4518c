/*
 * Unlike MySounds, these are properties, so each read goes back to Res, which returns the cached
 * clip.
 */
using UnityEngine;

/// <summary>
/// The phone's sounds.
/// </summary>
public static class PhoneSounds
{
    public static AudioClip OpenWindow => Res<AudioClip>.Load("Sounds/openwindow");

    public static AudioClip Notify => Res<AudioClip>.Load("Sounds/notify");

    public static AudioClip No => Res<AudioClip>.Load("Sounds/no");
}
