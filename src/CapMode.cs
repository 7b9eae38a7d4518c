/// <summary>
/// Two modes, Batch and Separately, for whatever takes a CapMode.
/// </summary>
public enum CapMode
{
    Batch,
    Separately
}
