/*
 * Abstract component base for receivers that react to commands sent by string tag or by key code,
 * with an optional per-update hook.
 */
using UnityEngine;

public abstract class CommandReceiver : MonoBehaviour
{
    public IBusy rootBusier;
    public abstract KeyCode[] kcodes { get; }
    public abstract string[] rTag { get; }
    public abstract void OnReceiveCommand(string tag, object source, object arg);
    public abstract void OnReceiveCommand(KeyCode code, object source, object arg);
    public virtual void OnUpdate()
    {
    }
}
