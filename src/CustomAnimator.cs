using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs one animation of its owner at a time, keeping the player busy with the given flags; the
/// end action runs when the animation ends or is cut short.
/// </summary>
public class CustomAnimator
{
    public SingleCoroutine coruter;
    Player pl;

    public CustomAnimator(MonoBehaviour owner, Player pl)
    {
        coruter = new SingleCoroutine(owner);
        this.pl = pl;
    }

    public void Animate(IEnumerator routine, Action endAction, ItemBusy[] flags)
    {
        flags.Modify(x => pl.busier.Busy(x));
        coruter.StartCoroutine(routine, endAction);
    }
}
