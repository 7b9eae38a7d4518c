/*
 * Take-item clips, loaded once through the Res cache when the class is first used.
 */
using UnityEngine;

public static class MySounds
{
    public static readonly AudioClip[] TakeItem =
    {
        Res<AudioClip>.Load("Sounds/takeitem1"),
        Res<AudioClip>.Load("Sounds/takeitem2")
    };
}
