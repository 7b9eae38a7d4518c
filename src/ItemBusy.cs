/// <summary>
/// The reasons a holder can be busy; Filling is the only one.
/// </summary>
public enum ItemBusy
{
    Filling
}
