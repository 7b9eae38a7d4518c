/*
 * Keeps every notification in arrival order and plays clips through the AudioSource on the same
 * object. That source is fetched in Awake, so PlayShot before Awake fails. Notify plays the notify
 * sound only when asked.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's phone: it keeps the apps' notifications and plays their sounds.
/// </summary>
public class Phone : MonoBehaviour
{
    public List<(INotifable app, string text, string sender)> notifications = new List<(INotifable, string, string)>();

    private AudioSource source;

    private void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    public void Notify(INotifable app, string text, string sender, bool sounded)
    {
        // Entries are only ever added here, never removed.
        notifications.Add((app, text, sender));
        if (sounded)
        {
            PlayShot(PhoneSounds.Notify);
        }
    }

    public void PlayShot(AudioClip clip)
    {
        source.PlayOneShot(clip);
    }

    public void PlayShot(AudioClip clip, float volume)
    {
        source.PlayOneShot(clip, volume);
    }
}
