using UnityEngine;

/// <summary>
/// Who drives a car: he takes and leaves a salon's seat, and walks in wDirection.
/// </summary>
public interface ICarDriver
{
    Vector3 wDirection { get; }
    void EnterCar(CarSalon salon, CarEntrance entrance);
    void RejectCar(CarSalon salon, CarEntrance entrance);
}
