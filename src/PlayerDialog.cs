using UnityEngine;

/// <summary>
/// The base of the game's dialogs: CloseDialog hides the dialog and lets it know.
/// </summary>
public abstract class PlayerDialog : MonoBehaviour
{
    public abstract bool resetSize { get; }

    public abstract void OnClose();

    public abstract void LoadData(object data);

    public void CloseDialog()
    {
        gameObject.SetActive(false);
        OnClose();
    }
}
