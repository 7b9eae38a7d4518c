using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the labels held as its children on behalf of their owners.
/// </summary>
public class DataShower : MonoBehaviour
{
    Dictionary<object, Component> shown = new Dictionary<object, Component>();

    public T ShowLabel<T>(object owner) where T : Component
    {
        T label = GetComponentInChildren<T>(true);
        label.gameObject.SetActive(true);
        shown[owner] = label;
        return label;
    }

    /// <summary>
    /// Hides the owner's label: whichever it is with index -1, else only if it is the child at index.
    /// </summary>
    public void HideLabel(object owner, int index)
    {
        if (shown.TryGetValue(owner, out Component label) && (index < 0 || transform.GetChild(index) == label.transform))
        {
            label.gameObject.SetActive(false);
            shown.Remove(owner);
        }
    }
}
