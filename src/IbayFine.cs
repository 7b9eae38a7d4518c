/// <summary>
/// A fine Ibay gives the player: its sum.
/// </summary>
public class IbayFine
{
    public int sum;
}
