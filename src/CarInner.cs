/*
 * Forwards a CarEntrance's enter request to the ICarDriver given through Init, so Init must run
 * before Enter.
 */
using UnityEngine;

public class CarInner : MonoBehaviour
{
    public ICarDriver target;
    public void Init( ICarDriver d )
    {
        target = d;
    }
    public void Enter( CarSalon salon, CarEntrance entrance )
    {
        target.EnterCar( salon, entrance);
    }
}
