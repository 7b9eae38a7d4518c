using UnityEngine;

/// <summary>
/// The UI animations of an app, run on its owner.
/// </summary>
public class UIAnimer
{
    private MonoBehaviour owner;

    public UIAnimer(MonoBehaviour owner)
    {
        this.owner = owner;
    }
}
