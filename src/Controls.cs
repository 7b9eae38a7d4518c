/*
 * These are the player's interact and walking keys. They are fields, not constants, so they can be
 * rebound while running.
 */
using UnityEngine;

public static class Controls
{
    public static KeyCode Interact = KeyCode.E;
    public static KeyCode MouseHit = KeyCode.Mouse0;
    public static KeyCode Forward = KeyCode.W;
    public static KeyCode Back = KeyCode.S;
    public static KeyCode Left = KeyCode.A;
    public static KeyCode Right = KeyCode.D;
}
