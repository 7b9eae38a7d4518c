using System;
using UnityEngine;

/// <summary>
/// What a canister or the fuel nozzle pours into: Open gives the pour function, which takes the
/// litres offered and refuses once full; End closes it again.
/// </summary>
public interface IFillable
{
    FillType fillType { get; }
    bool isClosed { get; }
    float currentLitres { get; }
    float maxLitres { get; }
    Rigidbody rb { get; }
    Funnel funnel { get; }
    Transform transform { get; }
    Func<float, bool> Open(bool supportFunnel = false);
    void End();
    bool Request();
    void Use(float val);
}
