using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A click catcher of a given size around the owner, drawn just behind the open list: a click on
/// it, away from the list, calls onClick.
/// </summary>
public class Blocker : MonoBehaviour, IPointerClickHandler
{
    private Action onClick;

    public static Blocker CreateBlocker(Action onClick, GameObject list, GameObject owner, Vector2 size)
    {
        GameObject go = new GameObject("Blocker", typeof(RectTransform));
        RectTransform rect = (RectTransform)go.transform;
        rect.SetParent(owner.transform.parent, false);
        rect.position = owner.transform.position;
        rect.sizeDelta = size;
        Canvas canvas = go.AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = list.GetComponent<Canvas>().sortingOrder - 1;
        go.AddComponent<GraphicRaycaster>();
        go.AddComponent<Image>().color = Color.clear;
        Blocker blocker = go.AddComponent<Blocker>();
        blocker.onClick = onClick;
        return blocker;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onClick();
    }

    public void DestroyBlocker()
    {
        Destroy(gameObject);
    }
}
