/// <summary>
/// The state of a sold item, from not working to as new.
/// </summary>
public enum ItemState
{
    NonWorking,
    Bad,
    Normal,
    Good,
    New
}
