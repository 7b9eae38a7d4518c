/*
 * Marks a type that exposes a Save.Saver through its saver property.
 */
namespace Club.Saves
{
    public interface ISaveable
    {
        Save.Saver saver { get; }
    }
}
