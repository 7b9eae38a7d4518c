public interface IBusy
{
    void Free(ItemBusy flag);
}
