using UnityEngine;

/// <summary>
/// A cap that is a separate object: shown while closed, hidden while open.
/// </summary>
public class Cap : Canister.ICap
{
    public enum Tag
    {
        Item,
        Other
    }

    GameObject capObject;

    public bool isOpen { get; private set; }

    public Cap(MeshFilter filter, int id, Tag tag, GameObject capObject)
    {
        this.capObject = capObject;
    }

    public void OpenTank(bool state)
    {
        isOpen = state;
        capObject.SetActive(!state);
    }
}
