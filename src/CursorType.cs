/// <summary>
/// The kinds of cursor an ItemHighlight stores beside its prompt codes.
/// </summary>
public enum CursorType
{
    Default,
    Take,
    Cap,
    Light,
    Ignition
}
