/// <summary>
/// Holds the "interact" tag name as one constant string shared by its users.
/// </summary>
public static class Tags
{
    public const string interact = "interact";
}
