/*
 * A vertical slider driven by left-button presses and drags. The pointer's screen position is
 * converted with the player's camera into a 0 to 1 value. That value sets imag's fill and is
 * broadcast through onChange.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public class FloatingBar:MonoBehaviour,IDragHandler,IPointerDownHandler {
    [SerializeField]
    Image imag;
    [Serializable]public class BarEvent:UnityEngine.Events.UnityEvent<float> { }
    public BarEvent onChange;

    Player pl;

    public float progress { get; private set; }

    RectTransform rect;

    void Awake() {
        pl=Sing<Player>.get;
        rect=(RectTransform)transform;
    }

    public void SetProgress(float prg) {
        progress=prg;
        imag.fillAmount=progress;
        onChange.Invoke(progress);
    }

    void SetPosition(Vector2 mousePosition) {
        Vector2 local;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rect,mousePosition,pl.cam,out local)) return;
        var size=rect.rect;
        // The 0.5 offset shifts coordinates measured from the rect's pivot into the range 0 to 1,
        // and only y is used. For example, with height 200 and local.y 50, the progress is 0.75.
        // The result isn't clamped, so a drag past an edge goes below 0 or above 1.
        local=new Vector2(local.x/size.width+0.5f,local.y/size.height+0.5f);
        SetProgress(local.y);
    }

    public void OnDrag(PointerEventData eventData) {
        if (eventData.button!=PointerEventData.InputButton.Left) return;
        SetPosition(eventData.position);
    }

    public void OnPointerDown(PointerEventData eventData) {
        if (eventData.button!=PointerEventData.InputButton.Left) return;
        SetPosition(eventData.position);
    }
}
