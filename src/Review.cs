using UnityEngine;

/// <summary>
/// A review of the player's sales, with its image.
/// </summary>
public class Review
{
    public Sprite image;
}
