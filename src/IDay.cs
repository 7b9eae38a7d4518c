/// <summary>
/// A callback that takes a day number as an int.
/// </summary>
public interface IDay
{
    void DayUpdate(int day);
}
