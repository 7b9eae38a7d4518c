/*
 * A Dropdown that fixes the open list's height at 50 and swaps Unity's built-in click-away blocker
 * for a Blocker sized from DropdownSettings.blockerSize. The Blocker's callback destroys the open
 * list. Destroying the list or this component also removes the Blocker.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExDropdown:Dropdown {
    DropdownSettings settings;
    protected override void Start() {
        base.Start();
        settings=GetComponent<DropdownSettings>();
    }
    GameObject dropdown;
    Blocker blocker;
    protected override GameObject CreateDropdownList(GameObject template) {
        dropdown=base.CreateDropdownList(template);
        RectTransform rect=dropdown.GetComponent<RectTransform>();
        rect.sizeDelta=new Vector2(rect.sizeDelta.x,50f);
        blocker=Blocker.CreateBlocker(()=>{
            if (dropdown!=null) DestroyDropdownList(dropdown);
        },dropdown,gameObject,settings.blockerSize);
        return dropdown;
    }
    protected override void DestroyDropdownList(GameObject dropdownList) {
        blocker.DestroyBlocker();
        base.DestroyDropdownList(dropdownList);
    }
    /// <summary>
    /// Returning null suppresses the default blocker, because CreateDropdownList makes the
    /// replacement.
    /// </summary>
    protected override GameObject CreateBlocker(Canvas rootCanvas) {
        return null;
    }
    protected override void OnDestroy() {
        base.OnDestroy();
        if (blocker!=null) blocker.DestroyBlocker();
    }
}
