using UnityEngine;

/// <summary>
/// An app that sends notifications to the phone: their image and header.
/// </summary>
public interface INotifable
{
    Sprite notifyImage { get; }

    string header { get; }
}
