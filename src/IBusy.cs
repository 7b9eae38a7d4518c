/// <summary>
/// Marks a holder as busy by flag; Player refuses Take and PutDown while any flag is set.
/// </summary>
public interface IBusy
{
    void Busy(ItemBusy flag);
    void Free(ItemBusy flag);
}
