/// <summary>
/// The car controller uses this to tell its fuel tank from its oil tank.
/// </summary>
public enum FillType
{
    Fuel,
    Oil
}
