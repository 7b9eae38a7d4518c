/// <summary>
/// A door that the player opens and closes; actuallyClosed is true while it is shut.
/// </summary>
public abstract class Door : Raycast
{
    public abstract bool actuallyClosed { get; }
}
