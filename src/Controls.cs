using UnityEngine;

public static class Controls
{
    public static KeyCode Interact = KeyCode.E;
    public static KeyCode MouseHit = KeyCode.Mouse0;
}
