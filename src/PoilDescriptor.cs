using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pouring label: the litres left in the canister and those in the target.
/// </summary>
public class PoilDescriptor : MonoBehaviour
{
    public void UpdateLabel(Canister canister, IFillable target)
    {
        GetComponent<Text>().text = $"{canister.litres:0.00} L > {target.currentLitres:0.00} / {target.maxLitres:0.00} L";
    }
}
